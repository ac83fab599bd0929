/*
 * Drives the main menu's level bar and its conditional buttons from message-bus events.
 * registerServices caches the managers from the service locator, and the handlers subscribed in
 * Init read those cached fields. The starter package, first-payment item and treasure chest
 * buttons are shown or hidden from the player level, PlayerPrefs flags, the premium setting and
 * game constants whenever a park completes, the level rises, settings change or a payment
 * succeeds. Click handlers publish Navigate or ShowPopupMessage messages on the bus instead of
 * opening windows themselves.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Scripts;
using GalsaNia.Quatatia.Payment;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class MainMenu : ViewModelBehavior
{
	public LevelBar LevelBar;
	public Button WorkerButton;
	public Button StarterPackageButton;
	public Button FirstPaymentItemButton;
	public Button TreasureChestButton;
	public AdvisorViewModel AdvisorText;

	private int _selectedCardViewModelIdx;
	private IRewardManager _rewardManager;
	private IEmployeeManager _employeeManager;
	private ISoundManager _soundManager;
	private ICardManager _cardManager;
	private IUserLevelProvider _levelProvider;
	private ICard _adminCard;
    private ITutorialManager _tutorialManager;

	/// <summary>
	/// Runs the base setup first, then subscribes each handler; the handlers use the managers
	/// cached in registerServices.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		_bus.Subscribe<XpChanged>(OnXpChanged);
		_bus.Subscribe<LevelUp>(OnLevelUp);
		_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
		_bus.Subscribe<ParkMessage>(OnParkMessage);
		_bus.Subscribe<CompleteParkHandledMessage>(OnCompleteParkHandled);
		_bus.Subscribe<UpdateStarterPackageButton>(OnUpdateStarterPackageButton);
		_bus.Subscribe<UpdateTreasureChestButtonMessage>(OnUpdateTreasureChestButton);
		_bus.Subscribe<PremiumPaymentSucceededMessage>(OnPremiumPaymentSucceeded);
		_bus.Subscribe<SettingsChangedMessage>(OnSettingsChanged);
	}

	/// <summary>
	/// Resolves each manager once and keeps it in a field, so the handlers do not look them up
	/// again.
	/// </summary>
	protected override void registerServices()
	{
		base.registerServices();

		_rewardManager = _serviceLocator.GetService<IRewardManager>();
		_employeeManager = _serviceLocator.GetService<IEmployeeManager>();
		_soundManager = _serviceLocator.GetService<ISoundManager>();
		_cardManager = _serviceLocator.GetService<ICardManager>();
		_levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
		_tutorialManager = _serviceLocator.GetService<ITutorialManager>();
	}

	/// <summary>
	/// Makes three separate visibility decisions. The starter button is only ever switched on here,
	/// never off. The first-payment button is shown at level 5 or above without premium and hidden
	/// otherwise. The treasure chest needs the level to equal the rounded constant exactly: a value
	/// of 7.4 rounds to 7, so only level 7 passes.
	/// </summary>
	private void OnCompleteParkHandled(CompleteParkHandledMessage msg){
		if(!PlayerPrefs.HasKey("StarterPackagePurchased") && _levelProvider.Level.Level >= 6){
			StarterPackageButton.gameObject.SetActive(true);
		}

		FirstPaymentItemButton.gameObject.SetActive(_levelProvider.Level.Level >= 5 && !ServiceLocator.Instance.GetService<ISettingsManager>().Settings.HasPaidPremium);

		IGameConstants consts = ServiceLocator.Instance.GetService<IGameConstants>();
		if(consts.HasKey("treasure_chest_min_level") && _levelProvider.Level.Level == Mathf.RoundToInt(consts.GetNumber("treasure_chest_min_level")) && !PlayerPrefs.HasKey("TreasureChestRetrieved")){
			// The chest shows only if the user owns no card with Id 5115 and a "treasure_chest"
			// condition reward exists; every other path hides it.
			if(!_cardManager.GetUserCards().Where(each => each.Id == 5115).Any() && _cardManager.HasConditionRewardWithName("treasure_chest")){
				TreasureChestButton.gameObject.SetActive(true);	
			} else {
				TreasureChestButton.gameObject.SetActive(false);	
			}
		} else {
			TreasureChestButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the whole menu while a park that is not the player's own is shown.
	/// </summary>
	private void OnParkSwitched(ParkSwitchedMessage obj) {
		base.gameObject.SetActive(obj.IsOwn);
	}

	private void OnParkMessage(ParkMessage msg) {
	}

	/// <summary>
	/// Hides the first-payment button only when a last purchase config is known and it is not a
	/// package. A null config or a package purchase shows it, whatever the level or premium state.
	/// </summary>
	private void OnPremiumPaymentSucceeded(PremiumPaymentSucceededMessage changedBalance)
	{
		if(PaymentController.Instance.LastPurchaseConfig != null && !PaymentController.Instance.LastPurchaseConfig.isProductPackage){
			FirstPaymentItemButton.gameObject.SetActive(false);	
		} else {
			FirstPaymentItemButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Applies the same rule as on park completion, but reads the premium flag from the message's
	/// settings instead of asking the settings manager.
	/// </summary>
	private void OnSettingsChanged(SettingsChangedMessage settingsMsg){
		FirstPaymentItemButton.gameObject.SetActive(_levelProvider.Level.Level >= 5 && !settingsMsg.Settings.HasPaidPremium);
	}

	/// <summary>
	/// A missing building counts as not built, so this returns false rather than failing.
	/// </summary>
	private bool IsAdminBuildingBuilt()
	{
		var building = _employeeManager.GetEmployeeBuilding();
		return building != null && building.Data.Completed;
	}

	/// <summary>
	/// Reads ManuallyUnlocked by reflection on the card's runtime type, which must expose that bool
	/// property or the chained call throws. Otherwise the card counts as available when it has a
	/// price whose MinLevel is at most the current level, for example MinLevel 4 at level 4. A null
	/// price makes it unavailable unless it was manually unlocked.
	/// </summary>
	private bool IsAdminBuildingAvailable()
	{
		bool unlocked = (bool)_adminCard.GetType().GetProperty("ManuallyUnlocked").GetGetMethod().Invoke(_adminCard, null);
		return unlocked || !(_adminCard.Price == null || _adminCard.Price.MinLevel > _levelProvider.Level.Level);
	}

	private void OnXpChanged(XpChanged message)
	{
		if (LevelBar != null)
		{
			LevelBar.UpdateLevel(message.LevelInfo);
		}
	}

	/// <summary>
	/// The level-up sound plays only when a LevelBar is assigned, but the button updates below run
	/// either way.
	/// </summary>
	private void OnLevelUp(LevelUp message)
	{
		if (LevelBar != null)
		{
			_soundManager.PlaySound("levelup");
			LevelBar.UpdateLevel(message.NewLevel);
		}
		WorkerButton.gameObject.SetActive(IsAdminBuildingBuilt());
		// Reaching level 6 clears the purchase flag, so the starter button and its notification
		// are offered again even after an earlier purchase.
		if(message.NewLevel.Level == 6){
			if(PlayerPrefs.HasKey("StarterPackagePurchased")){
				PlayerPrefs.DeleteKey("StarterPackagePurchased");
			}
			StarterPackageButton.gameObject.SetActive(true);
			ShowStarterPackageNotification();
		}

		if(message.NewLevel.Level == 5 && !ServiceLocator.Instance.GetService<ISettingsManager>().Settings.HasPaidPremium){
			FirstPaymentItemButton.gameObject.SetActive(true);
		}

		IGameConstants consts = ServiceLocator.Instance.GetService<IGameConstants>();
		// Unlike the park-completion check, this does not look at the TreasureChestRetrieved flag
		// and never hides the button.
		if(consts.HasKey("treasure_chest_min_level") && message.NewLevel.Level == Mathf.RoundToInt(consts.GetNumber("treasure_chest_min_level"))){
			if(!_cardManager.GetUserCards().Where(each => each.Id == 5115).Any() && _cardManager.HasConditionRewardWithName("treasure_chest")){
				TreasureChestButton.gameObject.SetActive(true);	
			}
		}
	}

	public void OnLevelBarClicked()
	{
		_rewardManager.ShowLevelUpPreview();
	}

	public void CountUp()
	{
		_selectedCardViewModelIdx++;
	}


	/// <summary>
	/// Visibility depends only on the purchase flag; the player level is not checked here.
	/// </summary>
	private void OnUpdateStarterPackageButton(UpdateStarterPackageButton message)
	{
		StarterPackageButton.gameObject.SetActive(!PlayerPrefs.HasKey("StarterPackagePurchased"));
	}

	private void OnUpdateTreasureChestButton(UpdateTreasureChestButtonMessage message)
	{
		TreasureChestButton.gameObject.SetActive(!PlayerPrefs.HasKey("TreasureChestRetrieved"));
	}

	public void OnInfoClicked()
	{
		NotificationConfig info = new NotificationConfig(typeof(InfoPopupNotification), new NotificationButton[0], new StandardNotificationData
		{
			Title = Loca.Get("page/link/imprint")
		});
		_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, info));
	}

	public void OnAdvisorClicked()
	{
		_bus.Publish<Navigate>(new Navigate(this, typeof(StoryTaskWindow), NavigateAction.Show, WindowMode.FullyModal, null, true));
	}

	public void OnTipClicked()
	{
		_bus.Publish<Navigate>(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.FullyModal, null, true));
	}

	/// <summary>
	/// With the admin building completed, publishes a FocusMessage for the first employee that is
	/// not working. If every employee is busy, or there are none, it opens the employee window.
	/// Without the building, it opens the shop filtered to the admin card's type and category with
	/// that card preselected, in RessourcesUsable mode.
	/// </summary>
	public void OnWorkerButtonClicked()
	{
		if (IsAdminBuildingBuilt())
		{
			IEmployee employee = _employeeManager.GetEmployees().Where(each => !each.IsWorking).FirstOrDefault();

			if (employee != null)
			{
				_bus.Publish(new FocusMessage(employee.Entity.Owner.Spatial.Cell, this));
			}
			else
			{
				_bus.Publish<Navigate>(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Show, WindowMode.FullyModal, null, true));
			}
		}
		else
		{
			ShopWindowAction shopWindowAction = new ShopWindowAction
			{
				Filter = new CardFilter(_adminCard.type, _adminCard.category),
				CardId = _adminCard.Id
			};
			
			_bus.Publish<Navigate>(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, shopWindowAction, true));
		}
	}

	public void OnStarterPackageButtonClicked()
	{
		ShowStarterPackageNotification();
	}

	/// <summary>
	/// The popup is not shown in a foreign park and uses user-interaction priority.
	/// </summary>
	public void OnFirstPaymentItemButtonClicked(){
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(FirstPaymentItemNotification), null, new FirstPaymentItemNotificationData(){ShowInForeignPark = false, Priority = PopupPriority.PRIORITY_USER_INTERACTION})));
	}

	public void OnTreasureChestButtonClicked()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(TreasureTeaserPopup), null, new StandardNotificationData())));
	}

	private void OnRetrieveTreasureChest(INotification not){
		_cardManager.PickupConditionReward(2);
	}

	/// <summary>
	/// Returns without any popup unless the payment controller is ready, has data and has a store
	/// controller. The starter button stays visible in that case, so a click or a level-6 level-up
	/// can show nothing.
	/// </summary>
	public void ShowStarterPackageNotification()
	{
		if (!PaymentController.Instance.Ready || !PaymentController.Instance.HasData || PaymentController.Instance.StoreController == null)
		{
			return;
		}
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StarterPackageNotification), null, new StarterPackageNotificationData{Price = 110, ShowInForeignPark = false, Priority = PopupPriority.PRIORITY_USER_INTERACTION})));
	}
}
