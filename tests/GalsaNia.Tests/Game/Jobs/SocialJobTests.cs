/*
 * Visits a friend's park through IFriendsManager and checks IInstanceManager's switch between the
 * own park and the friend's. Friends subscribes to FriendsChangedMessage before asking for a
 * refresh and returns the list the message carries, so callers can pick a friend by name. The
 * visit test compares entity counts of each park; the jobs test raises the friend's open jobs to
 * ten, taps one open job pin at a time, and checks the visit's and the friend's job counts and the
 * xp gained.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class SocialJobTests {
    /// <summary>
    /// The friends the friends window lists.
    /// </summary>
    internal static IEnumerable<IFriend> Friends(GameRun game) {
      IEnumerable<IFriend> friends = null;
      // The subscription comes before RefreshFriends so a message published during that call is
      // not missed.
      game.Bus.Subscribe<FriendsChangedMessage>(m => friends = m.Friends);
      game.Service<IFriendsManager>().RefreshFriends();
      Assert.True(game.RunUntil(() => friends != null));
      return friends;
    }

    [Fact]
    public void VisitingAFriendShowsTheirParkAndGoingBackShowsTheOwnAgain() {
      using (var game = GameRun.Started(new GameRun())) {
        var instances = game.Service<IInstanceManager>();
        var friends = game.Service<IFriendsManager>();
        var anna = Friends(game).Single(each => each.Name == "Anna");

        friends.VisitFriend(anna);

        // Switching must be over too, so the friend's park is fully in place before its entities
        // are counted.
        Assert.True(game.RunUntil(() => !instances.IsOwn && !instances.Switching));
        Assert.Equal(1, instances.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Count());
        Assert.Same(anna, friends.GetVisitingFriend().Friend);

        friends.GetVisitingFriend().GoBack();

        // Friend must be null again, not just IsOwn true, before the own park's animals are
        // counted.
        Assert.True(game.RunUntil(() => instances.IsOwn && instances.Friend == null));
        Assert.Equal(2, instances.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).Count());
      }
    }

    [Fact]
    public void TheTenthJobDoneInAFriendsParkIsBookedWithTheFriendForXp() {
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"jobs_open\": 3", "\"jobs_open\": 10")))) {
        var instances = game.Service<IInstanceManager>();
        var friends = game.Service<IFriendsManager>();
        var anna = Friends(game).Single(each => each.Name == "Anna");
        friends.VisitFriend(anna);
        Assert.True(game.RunUntil(() => !instances.IsOwn && !instances.Switching));

        // The player taps the job pins shown in the friend's park until none is left.
        for (var tapped = 0; tapped < 10; tapped++) {
          var pins = instances.Friend.EntityManager.GetEntities().Select(each => each.GetModule<PinModule>()).Where(each => each != null);
          // Each pass takes the first visible pin whose entity still has an unfinished FriendTask;
          // First throws when none is left, so ten taps need ten open jobs, hence jobs_open raised
          // to 10.
          var pin = pins.SelectMany(each => each.VisiblePins.Select(p => new { Module = each, p.PinType })).First(each => each.Module.Owner.GetModules<FriendTask>().Any(t => !t.Done));
          pin.Module.PinClicked(pin.PinType);
        }

        Assert.Equal(10, friends.GetVisitingFriend().JobsDone);
        Assert.True(game.RunUntil(() => anna.JobsDone == 10));
        Assert.Equal(0, anna.JobsOpen);
        // Each job brings 5 xp: from 1050, ten jobs make 1100.
        Assert.Equal(1050 + 10 * 5, game.Service<IUserLevelProvider>().Level.Xp);
      }
    }
  }
}
