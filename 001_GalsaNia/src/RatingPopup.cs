/*
 * Rating popup: ProcessData fetches the RatingManager and fills the labels, and the star handlers
 * record a choice. The close and okay handlers report back to the manager before closing.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;


public class RatingPopup : AbstractNotification<RatingNotificationData>
{
    public UnityEngine.UI.Toggle Toggle;
    public UnityEngine.UI.Text TitleLabel;
    public UnityEngine.UI.Text TextLabel;
    public UnityEngine.UI.Text ToggleLabel;
    public UnityEngine.UI.Text ButtonlLabel;
    public GameObject[]	StarSprites;

    public UnityEngine.UI.Button Button;
    public Sprite ActiveImage;
    public Sprite InavtiveImage;

    private int ratingValue;
    private RatingManager ratingManager;

    public void OnClose()
    {
        // A ticked toggle stores the do-not-show flag before closing.
        if (Toggle.isOn)
        {
            ratingManager.DontShowAgain();
        }

        Close();
        Manager.CloseCurrentPopup();
    }

    public void OnOkay()
    {
        ratingManager.Rate(ratingValue);
        Close();
        Manager.CloseCurrentPopup();
    }

    /// <summary>
    /// Adds nothing for any button passed in.
    /// </summary>
    protected override void AddButton(NotificationButton buttonInfo)
    {
    }

    public void RateOne() { SetRating(1); }
    public void RateTwo() { SetRating(2); }
    public void RateThree() { SetRating(3); }
    public void RateFour() { SetRating(4); }
    public void RateFive() { SetRating(5); }

    void SetRating(int rating)
    {
        ratingValue = rating;

        for (int i = 0; i < 5; ++i)
        {
            // Star i lights when i is below the rating: rating 3 lights stars 0 to 2 and dims 3
            // and 4. StarSprites needs at least five entries.
            StarSprites[i].GetComponent<UnityEngine.UI.Image>().sprite = i <= rating - 1 ? ActiveImage : InavtiveImage;
        }

        Button.interactable = true;
    }

    protected override void ProcessData(RatingNotificationData data)
    {
        
        ratingManager = ServiceLocator.Instance.GetService<RatingManager>();
        TitleLabel.text = Loca.Get("label_ratingtitle");
        TextLabel.text = Loca.Get("label_ratingtext2");
        ToggleLabel.text = Loca.Get("label_ratingtoggle");
        ButtonlLabel.text = Loca.Get("button_rating");

        // Button stays disabled until SetRating enables it once a star is picked.
        Button.interactable = false;
    }
}
