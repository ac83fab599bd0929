/*
 * Runs the season event reward choice dialog. ProcessData stores the notification data, replaces
 * its CurrencyProgress with the event's current progress and starts SetupContent, which fills the
 * texts, requests three decoration images and spawns one entry per reward. Clicking an entry calls
 * OnChooseReward, which records the choice, updates every entry's overlay and the lower text, and
 * enables redeeming. OnRedeemReward then either redeems through SeasonEventManager and closes, or
 * shows a warning popup whose close reopens the event popup.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventChooseRewardPopup : AbstractNotification <SeasonEventNotificationData>
{
	public List<Sprite> BoosterImageTextures;

    /// <summary>
    /// Set only by OnChooseReward; OnRedeemReward reads its Target, which is why the redeem button
    /// stays disabled until a choice is made.
    /// </summary>
    private VOSeasonEventReward choosenReward;
    private List<GameObject> contentList;
    public GridLayoutGroup ContentParent;
    public Image LowerLeftDecoImageTexture;
    protected Texture2D lowerLeftDecoTexture;
    public Image LowerRightDecoImageTexture;
    protected Texture2D lowerRightDecoTexture;
    public Text LowerTextLabel;

    private SeasonEventNotificationData notificationData;
    public Button RedeemButton;
    public GameObject RewardPrefab;
    public Text TitleLabel;
    public Image UpperLeftDecoImageTexture;
    private Texture2D upperLeftDecoTexture;
    public Text UpperTextLabel;

    protected override void ProcessData(SeasonEventNotificationData data)
    {
        notificationData = data;
        // Entries colour their targets and the redeem check compares against this refreshed value,
        // not the one that came with the notification.
        notificationData.CurrencyProgress = ServiceLocator.Instance.GetService<SeasonEventManager>().GetEvent.Progress;
        StartCoroutine(SetupContent());
    }

    private IEnumerator SetupContent()
    {
        RedeemButton.interactable = false;
        var title = Loca.Get(notificationData.Title);
        TitleLabel.text = title;
        TitleLabel.text = title;
        UpperTextLabel.text = Loca.Get("label_seasonalevent_choose_upper").Replace("%%amount%%", notificationData.CurrencyProgress.ToString()).Replace("%%currency%%", Loca.Get(notificationData.Event.Currency));
        LowerTextLabel.text = Loca.Get("label_seasonalevent_choose_lower").Replace("%%amount%%", notificationData.CurrencyProgress.ToString()).Replace("%%currency%%", Loca.Get(notificationData.Event.Currency));
        LoadLowerLeftDeco();
        LoadLowerRightDeco();
        LoadUpperLeftDeco();

        // Entries from an earlier ProcessData call are destroyed so reopening the popup does not
        // duplicate rewards.
        if (contentList == null)
        {
            contentList = new List<GameObject>();
        }
        for (int i = 0; i < contentList.Count; i++)
        {
            Destroy(contentList[i]);
        }
        contentList.Clear();

        // The texts and image requests above take effect at once, while the entries are created
        // only after three end-of-frame yields.
        for (int i = 0; i < 3; i++) { yield return new WaitForEndOfFrame(); }
        for (int i = 0; i < notificationData.Rewards.Count; i++)
        {
	        GameObject reward = Instantiate(RewardPrefab);
            contentList.Add(reward);

            // SetParent keeps the world pose by default, so local position and scale are reset
            // afterwards to let the grid layout place the entry at unit scale.
            reward.transform.SetParent(ContentParent.transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
            reward.GetComponent<SeasonEventChooseRewardEntry>().Setup(notificationData.Rewards[i], this, notificationData);
        }
    }

    public void OnRedeemReward()
    {
        // With progress 40 and target 50 the redeem fails and the warning reports 10 missing.
        if (notificationData.CurrencyProgress >= choosenReward.Target)
        {
            ServiceLocator.Instance.GetService<SeasonEventManager>().RedeemReward(choosenReward);
            OnClose();
        }
        else
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton(Loca.Get("alert_button_ok"), OnCloseWarning, true, null, string.Empty) }, new StandardNotificationData
            {
                Content = Loca.Get("label_seasonalevent_choose_not_enough_currency").Replace("%%currency%%", Loca.Get(notificationData.Event.Currency)).Replace("%%missing%%", Mathf.Abs(choosenReward.Target - notificationData.CurrencyProgress).ToString()),
                Icon = "error",
                OnClose = OnCloseWarning
            })));
            // The warning replaces this popup; OnCloseWarning reopens the event popup once the
            // warning is dismissed.
            Manager.CloseCurrentPopup();
        }
    }

    private void OnCloseWarning (INotification notification)
    {
        _serviceLocator.GetService<SeasonEventManager>().OpenPopup();
    }

    /// <summary>
    /// Every entry gets the same reward so only the entry holding that instance shows its overlay.
    /// </summary>
    public void OnChooseReward(VOSeasonEventReward reward)
    {
        choosenReward = reward;

        for (int i = 0; i < contentList.Count; i++)
        {
            contentList[i].GetComponent<SeasonEventChooseRewardEntry>().SetAsChoosen(reward);
        }

        // When affordable, the lower text shows what would remain, e.g. progress 120 and target 50
        // gives 70; otherwise it shows the shortfall.
        if (choosenReward == null || choosenReward.Target <= notificationData.CurrencyProgress)
        {
            LowerTextLabel.text = Loca.Get("label_seasonalevent_choose_lower").Replace("%%amount%%", (notificationData.CurrencyProgress - choosenReward.Target).ToString()).Replace("%%currency%%", Loca.Get(notificationData.Event.Currency));
        }
        else
        {
            LowerTextLabel.text = Loca.Get("label_seasonalevent_choose_lower_not_enough").Replace("%%currency%%", Loca.Get(notificationData.Event.Currency)).Replace("%%missing%%", Mathf.Abs(choosenReward.Target - notificationData.CurrencyProgress).ToString());
        }
        RedeemButton.interactable = true;
    }

    /// <summary>
    /// Closes this dialog, asks SeasonEventManager to open its event popup, then closes the current
    /// popup through the manager.
    /// </summary>
    public void OnClose()
    {
        Close();
        _serviceLocator.GetService<SeasonEventManager>().OpenPopup();
        Manager.CloseCurrentPopup();
    }


    /// <summary>
    /// The first call requests the image through ImageLoader; the callback caches the texture, so
    /// later SetupContent runs build the sprite directly without loading again. The other two
    /// decoration loaders follow the same pattern.
    /// </summary>
    protected void LoadLowerLeftDeco()
    {
        if (lowerLeftDecoTexture == null)
        {
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.LowerLeftDecoUrl, LoadLowerLeftDecoCallback);
        }
        else
        {
            LowerLeftDecoImageTexture.sprite = Sprite.Create(lowerLeftDecoTexture, new Rect(0f, 0f, lowerLeftDecoTexture.width, lowerLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
        }
    }

    protected void LoadLowerLeftDecoCallback(Texture2D callbackTexture)
    {
        lowerLeftDecoTexture = callbackTexture;
        LowerLeftDecoImageTexture.sprite = Sprite.Create(lowerLeftDecoTexture, new Rect(0f, 0f, lowerLeftDecoTexture.width, lowerLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
    }

    protected void LoadLowerRightDeco()
    {
        if (lowerRightDecoTexture == null)
        {
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.LowerRightDecoUrl, LoadLowerRightDecoCallback);
        }
        else
        {
            LowerRightDecoImageTexture.sprite = Sprite.Create(lowerRightDecoTexture, new Rect(0f, 0f, lowerRightDecoTexture.width, lowerRightDecoTexture.height), new Vector2(0.5f, 0.5f));
        }
    }

    protected void LoadLowerRightDecoCallback(Texture2D callbackTexture)
    {
        lowerRightDecoTexture = callbackTexture;
        LowerRightDecoImageTexture.sprite = Sprite.Create(lowerRightDecoTexture, new Rect(0f, 0f, lowerRightDecoTexture.width, lowerRightDecoTexture.height), new Vector2(0.5f, 0.5f));
    }

    protected void LoadUpperLeftDeco()
    {
        if (upperLeftDecoTexture == null)
        {
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.UpperLeftDecoUrl, LoadUpperLeftCallback);
        }
        else
        {
            UpperLeftDecoImageTexture.sprite = Sprite.Create(upperLeftDecoTexture, new Rect(0f, 0f, upperLeftDecoTexture.width, upperLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
        }
    }

    protected void LoadUpperLeftCallback(Texture2D callbackTexture)
    {
        upperLeftDecoTexture = callbackTexture;
        UpperLeftDecoImageTexture.sprite = Sprite.Create(upperLeftDecoTexture, new Rect(0f, 0f, upperLeftDecoTexture.width, upperLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
    }
}
