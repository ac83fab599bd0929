/*
 * Asks the player for a store rating after level-ups. Each LevelUp above the rating_min_level
 * constant calls Show, which publishes the rating popup unless a PlayerPrefs flag blocks it. Rate
 * opens the store page for four or five stars and sets that flag; any lower rating opens the
 * localized feedback address instead.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

public class RatingManager : InitializableService
{
    private const string PlayerPrefsKey = "FaMo_Rating_hide";

    public RatingManager(IMessageBus messageBus) : base(messageBus)
    {
        
    }

    private void OnLevelUp(LevelUp obj)
    {
        // With rating_min_level 5, level 5 shows nothing and level 6 shows the popup; without that
        // constant a level-up never shows it.
        if (!Const.Has("rating_min_level") || obj.NewLevel.Level <= Const.Get("rating_min_level"))
        {
            return;
        }
        Show();
    }

    public override InitPriority Priority
    {
        get { return InitPriority.VeryHigh; }
    }

    public override int PriorityNum
    {
        get { return 4; }
    }

    protected override void InitializeSelf()
    {
        AddSubscribtionForCleanup(_bus.Subscribe<LevelUp>(OnLevelUp));
    }

    protected override void DeInitializeSelf()
    {}

    public void Rate(int rating = 0)
    {
        // The default 0 and ratings 1 to 3 go to feedback and keep the popup allowed.
        if (rating > 3)
        {
            DontShowAgain();
            Application.OpenURL("market://details?id=com.alvario.famo");    
        }
        else
        {
            Application.OpenURL(Loca.Get("feedback_url").Trim());
        }
    }

    public void DontShowAgain()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey, 1);
    }

    public void Show()
    {
        // Only the stored value 1 suppresses the popup; a missing key or any other value still
        // shows it.
        if (PlayerPrefs.HasKey(PlayerPrefsKey) && PlayerPrefs.GetInt(PlayerPrefsKey) == 1)
        {
            return;
        }

        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(RatingPopup), new []
        {
            new NotificationButton(Loca.Get("alert_button_ok"), null, true, null, string.Empty),
        }, new RatingNotificationData())));
    }
}

/// <summary>
/// Fixed popup settings; the setters of the fixed properties discard their values.
/// </summary>
public class RatingNotificationData : INotificationData
{
    public string Title { get { return string.Empty; } set { } }
    public string Content { get { return string.Empty; } set { } }
    public PopupPriority Priority { get { return PopupPriority.PRIORITY_USER_INTERACTION; } set { } }
    public bool ShowInForeignPark { get { return true; } set { } }
    public bool Minimizeable { get; set; }
    public bool ShowWhenWindowOpen
    {
        get { return false; }
    }
    public int Delay { get; set; }
}
