/*
 * Exercises friend features: visiting a friend's park from the friends list star, doing and buying
 * its jobs, inviting, mass mail, ignoring users and picking a card from a star's notice. Views are
 * built in code with Scene.Build, wired field by field and then driven by calling their click
 * handlers. Popups are collected from the bus and clicked by button index. A visit switches the
 * instance manager to the friend's park. Results are checked against the server's friend list from
 * SocialJobTests.Friends, the player's XP and the premium balance.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Assets.Quatatia.Modules.Friends.Messages;
using Galsania.Quatatia.Modules.Friends.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class FriendJobTests {
    /// <summary>
    /// Opens the friends window (its list of friend slots) and taps the named friend's star.
    /// </summary>
    private static IFriend VisitFromTheStar(GameRun game, string name) {
      // The window, its list and a friend slot prefab with its star are wired together; once the
      // window is active, the loop below waits until a slot for the named friend appears.
      var window = Scene.Build<FriendsWindow>();
      window.FriendList = Scene.Build<ListConfig>(window.transform);
      var slot = Scene.Build<FriendViewModel>();
      slot.VmStar = Scene.Build<FriendStarViewModel>(slot.transform);
      window.FriendList.ItemPrefab = slot.gameObject;
      window.gameObject.SetActive(true);
      FriendViewModel friend = null;
      Assert.True(game.RunUntil(() => (friend = window.GetComponentsInChildren<FriendViewModel>().FirstOrDefault(each => each.Friend.Name == name)) != null));

      friend.OnStarButtonClicked();

      var instances = game.Service<IInstanceManager>();
      // The visit has started once the instance manager is neither in the own park nor still
      // switching.
      Assert.True(game.RunUntil(() => !instances.IsOwn && !instances.Switching));
      // The same instance: the friend shown in the slot is the one the friends manager is
      // visiting.
      Assert.Same(friend.Friend, game.Service<IFriendsManager>().GetVisitingFriend().Friend);
      return friend.Friend;
    }

    /// <summary>
    /// Taps job pins shown in the friend's park.
    /// </summary>
    private static void DoJobs(GameRun game, int count) {
      for (var tapped = 0; tapped < count; tapped++) {
        var pins = game.Service<IInstanceManager>().Friend.EntityManager.GetEntities().Select(each => each.GetModule<PinModule>()).Where(each => each != null);
        // Takes the first visible pin of any entity that still has an unfinished friend task;
        // First throws when none is left, so count must not exceed the open jobs.
        var pin = pins.SelectMany(each => each.VisiblePins.Select(p => new { Module = each, p.PinType })).First(each => each.Module.Owner.GetModules<FriendTask>().Any(t => !t.Done));
        pin.Module.PinClicked(pin.PinType);
      }
    }

    /// <summary>
    /// The friend park's bar (FriendVisitUi), made before the visit so that it takes the visit on.
    /// </summary>
    private static Component VisitBar() {
      // FriendVisitUi is looked up by name in FriendsManager's assembly; GetType returns null if
      // no type has exactly that full name.
      var bar = Scene.Build(typeof(FriendsManager).Assembly.GetType("FriendVisitUi"));
      bar.gameObject.SetActive(true);
      return bar;
    }

    [Fact]
    public void JobsDoneInAFriendsParkVisitedFromTheStarAreBookedWhenGoingHome() {
      using (var game = GameRun.Started(new GameRun())) {
        VisitFromTheStar(game, "Anna");
        DoJobs(game, 3);

        // Going back books the jobs, so XP and the server's counts are checked only once the own
        // park is active again.
        game.Service<IFriendsManager>().GetVisitingFriend().GoBack();

        var instances = game.Service<IInstanceManager>();
        // 1050 XP at the start plus 5 per job: 3 jobs give 1065.
        Assert.True(game.RunUntil(() => instances.IsOwn && game.Service<IUserLevelProvider>().Level.Xp == 1050 + 3 * 5));
        var anna = SocialJobTests.Friends(game).Single(each => each.Name == "Anna");
        // Anna has 10 jobs, so 3 done leave 7 open.
        Assert.Equal(3, anna.JobsDone);
        Assert.Equal(7, anna.JobsOpen);
      }
    }

    [Fact]
    public void AllOfAJustAcceptedFriendsJobsAreCompletedForTheBuyOptionsPremium() {
      // Ben's invite (friend 3) comes as the server's invite notice (100).
      using (var game = new GameRun()) {
        var popups = new List<ShowPopupMessage>();
        game.Start();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        // Waits for the invite popup and accepts it with button 0; Ben has to be an accepted
        // friend before his star can be used.
        Assert.True(game.RunUntil(() => popups.Any(each => each.Data is FriendInviteNotificationData)));
        Popup.Click(popups.Single(each => each.Data is FriendInviteNotificationData), 0);
        Assert.True(game.RunUntil(() => SocialJobTests.Friends(game).Single(each => each.Name == "Ben").State == FriendState.Accepted));
        var bar = VisitBar();
        var ben = VisitFromTheStar(game, "Ben");
        DoJobs(game, 2);

        // CompleteAllJobs is invoked by reflection on the bar; its confirmation is the last popup,
        // and button 0 buys.
        bar.GetType().GetMethod("CompleteAllJobs").Invoke(bar, null);
        Popup.Click(popups.Last(), 0);

        var balance = game.Service<IBalanceProvider>();
        Assert.True(game.RunUntil(() => ben.JobsDone == 10));
        // 5 premium buys all of Ben's open jobs: 100 less 5 is 95.
        Assert.Equal(100 - 5, balance.Balance.GetBalance(Currency.Premium));
        Assert.Equal(10, game.Service<IFriendsManager>().GetVisitingFriend().JobsDone);
        // The star's popup takes the player home.
        Popup.Click(popups.Last(), 0);
        var instances = game.Service<IInstanceManager>();
        Assert.True(game.RunUntil(() => instances.IsOwn && instances.Friend == null));
        // One more second lets the bookings made on going home reach the server before it is read.
        game.RunUntil(() => false, 1);
        var server = SocialJobTests.Friends(game).Single(each => each.Name == "Ben");
        Assert.Equal(10, server.JobsDone);
        Assert.Equal(0, server.JobsOpen);
        // All 10 jobs earn XP, the 8 bought as well as the 2 done by hand: 1050 + 10 × 5 = 1100.
        Assert.Equal(1050 + 10 * 5, game.Service<IUserLevelProvider>().Level.Xp);
        balance.RefreshBalance();
        // After a refresh from the server, premium must stay at 95 for 2 seconds; RunUntil
        // returning false means the condition never held.
        Assert.False(game.RunUntil(() => balance.Balance.GetBalance(Currency.Premium) != 95, 2));
      }
    }

    [Fact]
    public void JobsCompletedForPremiumLeaveNoJobPinsInTheFriendsPark() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var bar = VisitBar();
        VisitFromTheStar(game, "Anna");
        var visit = game.Service<IFriendsManager>().GetVisitingFriend();

        bar.GetType().GetMethod("CompleteAllJobs").Invoke(bar, null);
        Popup.Click(popups.Last(), 0);

        // Waits until every job of the visit is done; after that, no entity with friend tasks may
        // show any pin.
        Assert.True(game.RunUntil(() => visit.JobsDone == visit.TotalJobs));
        var entities = game.Service<IInstanceManager>().Friend.EntityManager.GetEntities().Where(each => each.GetModules<FriendTask>().Any());
        Assert.Empty(entities.SelectMany(each => each.GetModule<PinModule>().VisiblePins));
      }
    }

    [Fact]
    public void TooLittlePremiumCompletesNoJobs() {
      // Premium is cut to 4, below the 5 that the buy option costs.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 4")))) {
        var popups = new List<ShowPopupMessage>();
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<PaymentFailMessage<CompleteFriendJobsResponse>>(m => failed = true);
        var bar = VisitBar();
        var anna = VisitFromTheStar(game, "Anna");

        bar.GetType().GetMethod("CompleteAllJobs").Invoke(bar, null);
        Popup.Click(popups.Last(), 0);

        Assert.True(game.RunUntil(() => failed));
        // The failure leaves Anna and the visit at 0 jobs done, and all 10 jobs stay open on the
        // server.
        Assert.Equal(0, anna.JobsDone);
        Assert.Equal(0, game.Service<IFriendsManager>().GetVisitingFriend().JobsDone);
        Assert.Equal(10, SocialJobTests.Friends(game).Single(each => each.Name == "Anna").JobsOpen);
        Assert.Equal(4, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
      }
    }

    [Fact]
    public void APlayerNamedInTheInvitePopupIsInvited() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        // The invite popup, closed by its animation.
        var invite = Scene.Build<FriendInviteNotification>();
        invite.gameObject.AddComponent<Animator>();
        invite.gameObject.SetActive(true);
        // The name in the input label is what the invite is sent for when the close button is
        // clicked.
        invite.InputLabel.text = "Carla";

        invite.OnInviteClosedClicked();

        // The invitation's popup, not the unknown user's.
        Assert.True(game.RunUntil(() => popups.Any(each => ((StandardNotificationData)each.Data).Icon == "icon_friend")));
        // Carla now appears in the server's friend list in the invite state, not yet accepted.
        Assert.Equal(FriendState.Invite, SocialJobTests.Friends(game).Single(each => each.Name == "Carla").State);
      }
    }

    [Fact]
    public void MailToSeveralFriendsGoesToEachOfThem() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        IEnumerable<IFriendMessage> outbox = null;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<FriendMessagesChangedMessage>(m => { if (m.Type == MessageBoxType.Outbox) outbox = m.Messages; });
        var mail = Scene.Build<FriendMessages>();
        mail.MassMailSelection = Scene.Build<FriendsMassMail>(mail.transform);
        mail.MailList = Scene.Build<PagedListConfig>(mail.transform);
        // Each of the three write fields gets a placeholder built under it, so the placeholder can
        // be switched off below as typing would do.
        foreach (var field in new[] { mail.WriteRecipient, mail.WriteSubject, mail.WriteContent }) field.placeholder = Scene.Build<Text>(field.transform);
        mail.gameObject.SetActive(true);
        mail.OnWriteMessageClicked();
        // The mass mail panel's pick: every friend in the list.
        mail.SetRecipients(SocialJobTests.Friends(game).ToList());
        mail.WriteSubject.text = "Party";
        mail.WriteContent.text = "At my farm tonight";
        // Typed in, the fields hide their placeholders.
        mail.WriteSubject.placeholder.enabled = mail.WriteContent.placeholder.enabled = false;

        mail.OnSendMessageClicked();

        // Waits for both the checkmark popup and an outbox update.
        Assert.True(game.RunUntil(() => popups.Any(each => ((StandardNotificationData)each.Data).Icon == "icon_checkmark") && outbox != null));
        // Outbox entries titled Party are compared by correspondent after sorting, so one mail
        // each to Anna and Ben passes in any order.
        Assert.Equal(new[] { "Anna", "Ben" }, outbox.Where(each => each.Title == "Party").Select(each => each.Correspondent).OrderBy(each => each));
      }
    }

    [Fact]
    public void AnIgnoredUsersReasonShowsInTheIgnoreList() {
      using (var game = GameRun.Started(new GameRun())) {
        var ignores = game.Service<IgnoreManager>();
        IgnoredUserAddedMessage added = null;
        IEnumerable<IFriend> ignored = null;
        game.Bus.Subscribe<IgnoredUserAddedMessage>(m => added = m);
        game.Bus.Subscribe<IgnoredUserChangedMessage>(m => ignored = m.Users);

        // Takes the user name and the reason; the added message reports whether the ignore worked.
        ignores.createIgnoreByUsername("Carla", "sends spam");
        Assert.True(game.RunUntil(() => added != null));
        Assert.True(added.Success);
        // The refresh sends the changed message with the ignored users, and Carla must be its only
        // entry.
        ignores.RefreshIgnores();

        Assert.True(game.RunUntil(() => ignored != null));
        var row = Scene.Build<IgnoredUserViewModel>();
        // Setting IgnoredUser fills the row's name and reason texts, as the asserts read them
        // straight afterwards.
        row.IgnoredUser = ignored.Single();
        Assert.Equal("Carla", row.Name.text);
        Assert.Equal("sends spam", row.Reason.text);
      }
    }

    [Fact]
    public void TheCardPickedForAFriendsStarIsKeptAfterANewStart() {
      // The server's notice of a star's card pick (103): three cards, the first is the player's.
      var game = new GameRun(data => data.Replace("\"notifications\": [", "\"notifications\": [\n  {\"Id\": 2, \"Type\": 103, \"Params\": {\"cards\": [109, 103, 107]}},"));
      // Created outside a using block so that the same GameRun can be disposed and started again
      // within the test; finally disposes it at the end.
      try {
        ShowPopupMessage pick = null;
        game.Start();
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Data is FriendCardSelectNotificationData) pick = m; });
        Assert.True(game.RunUntil(() => pick != null));
        var popup = Scene.Build<FriendCardSelectNotification>();
        popup.SelectedCard = Scene.Build<BoosterCardViewModel>(popup.transform);
        popup.SecondCard = Scene.Build<BoosterCardViewModel>(popup.transform);
        popup.ThirdCard = Scene.Build<BoosterCardViewModel>(popup.transform);
        popup.gameObject.SetActive(true);
        // SetData fills the three card views from the notice's data.
        popup.SetData(pick.Data);

        // The click picks the third view, yet the player gets card 109, the notice's first card,
        // which raises its count from 2 to 3.
        popup.BoosterCardClicked(popup.ThirdCard);

        Assert.True(game.RunUntil(() => game.Service<ICardManager>().GetCard(109).Count == 3));
        // Disposing and starting the same GameRun again reloads everything, so a count of 3
        // afterwards shows the pick was stored and not only held by the client.
        game.Dispose();
        GameRun.Started(game);
        Assert.Equal(3, game.Service<ICardManager>().GetCard(109).Count);
      } finally {
        game.Dispose();
      }
    }
  }
}
