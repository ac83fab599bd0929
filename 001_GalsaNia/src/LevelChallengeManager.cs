/*
 * Keeps the current level challenge in sync with the backend and grants its rewards. After
 * initialization it requests the challenge on startup, on every level-up and on game resume, but
 * only once the user reaches the level_challenge_min_level constant. The response is stored in
 * CurrentLevelChallenge, which LevelChallengeButton polls. A backend notification handler grants
 * the rewards, refreshes cards and balance, and returns the success popup config.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

public class LevelChallengeManager : InitializableService
{
	public override int PriorityNum { get { return 4; } }
		
	private readonly IBackendNotificationManager notificationManager;
	private readonly UserService userService;
	private bool openPopup = false;

	public LevelChallengeManager(IMessageBus messageBus) : base(messageBus)
	{
	    this.userService = ServiceLocator.Instance.GetService<UserService>();
		this.notificationManager = ServiceLocator.Instance.GetService<IBackendNotificationManager>();
		// The handler is registered in the constructor, not in InitializeSelf, so it is not undone
		// by DeInitializeSelf.
		this.notificationManager.AddNotificationHandler(440, HandleSuccess);
	}

	public VOLevelChallenge CurrentLevelChallenge { get; private set; }
		
	public override InitPriority Priority
	{
		get { return InitPriority.UserDependent; }
	}

	/// <summary>
	/// Detaching can throw if the services are already gone during shutdown, and that is ignored.
	/// </summary>
	protected override void DeInitializeSelf()
	{
		try {
			this.userService.getLevelChallenge.OnComplete -= GetLevelChallengeOnComplete;
			Bootstrap.Instance.OnResumeGame -= OnResumeGame;
		} catch(System.Exception) {
		}
	}

	protected override void InitializeSelf()
	{
		Bootstrap.Instance.OnResumeGame += OnResumeGame;
		this.userService.getLevelChallenge.OnComplete += GetLevelChallengeOnComplete;
		base.AddSubscribtionForCleanup( this._bus.Subscribe<LevelUp>( OnLevelUp ));
		GetLevelChallenge();
	}

	void OnResumeGame(object sender, System.EventArgs eventArgs) {
		GetLevelChallenge();
	}

	void OnLevelUp(LevelUp obj)
	{
		GetLevelChallenge();
	}

	/// <summary>
	/// Nothing is requested if the constant is missing or the user's level is below it. Otherwise
	/// the old challenge is cleared first, so the button hides until the response arrives.
	/// </summary>
	void GetLevelChallenge() 
	{
		IGameConstants gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
		if(gameConstants.HasKey("level_challenge_min_level") 
		   && gameConstants.GetNumber("level_challenge_min_level") <= ServiceLocator.Instance.GetService<IUserManager>().Level.Level){

			CurrentLevelChallenge = null;
		    userService.GetLevelChallenge();
		}
	}

	/// <summary>
	/// When openPopup is set, the popup is shown once for this response and the flag is reset.
	/// </summary>
	void GetLevelChallengeOnComplete(VOLevelChallenge response){
        CurrentLevelChallenge = response;
        if (openPopup) {
            openPopup = false;
	        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(
		        typeof (LevelChallengePopup),
		        new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null) },
		        new StandardNotificationData()
	        )));
        }
	}

	/// <summary>
	/// Marks the notification as fetched before granting rewards from its "rewards" parameter. The
	/// success popup receives the challengeId parameter as its content.
	/// </summary>
	NotificationConfig HandleSuccess(VOBackendNotification notification)
	{
		ServiceLocator.Instance.GetService<IBackendNotificationManager>().SetNotificationFetched(notification.Id);

		JToken responseData = notification.Params["rewards"];

		IRewardManager rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
		rewardManager.GrantRewardsFromJson(responseData);

		this._bus.Publish( new UserCardsUpdateRequired( this ) );
		ServiceLocator.Instance.GetService<IPaymentManager>().RefreshBalance();

		NotificationConfig c = new NotificationConfig(typeof (LevelChallengeSuccessPopup),
			new[] { new NotificationButton(Loca.Get("alert_button_ok"), null) },
			new StandardNotificationData
			{
				Content = notification.Params["challengeId"].ToString()
			});

		return c;
	}

}
