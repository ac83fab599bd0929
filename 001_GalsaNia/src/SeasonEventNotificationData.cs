using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

/// <summary>
/// Popup data for a season event. The texts and artwork URLs come from the event's Skin, under
/// images/event/&lt;skin&gt;/.
/// </summary>
public class SeasonEventNotificationData : INotificationData
{
    private const string GeneralPrefix = "season_";
    public readonly List<VOSeasonEventReward> Rewards;
    private readonly string prefix;

    public SeasonEventNotificationData(VOSeasonEvent data)
    {
        this.Event = data;
        this.prefix = data.Skin;
        // This holds the event's own list, so the sort below also reorders data.Rewards.
        this.Rewards = data.Rewards;
        // EndTime is passed through unchanged as the remaining-time delta.
        this.EndTimeDelta = data.EndTime;
        this.CurrencyProgress = data.Progress;
        this.BackgroundUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/background.png";
        this.CurrencyUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/currency.png";
        this.LowerLeftDecoUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/lowerleft.png";
        this.LowerRightDecoUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/lowerright.png";
        this.UpperLeftDecoUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/upperleft.png";
        this.ButtonUrl = Bootstrap.CDNUrl + "images/event/" + this.prefix + "/button.png";

        if (this.Rewards != null)
        {
            // Sort the rewards by the target of the reward
            this.Rewards.Sort(new RewardTargetComparer());
        }
    }

    public string BackgroundUrl { get; private set; }

    /// <summary>
    /// Fixed content, priority, visibility and title. Setters required by INotificationData are
    /// ignored.
    /// </summary>
    public string Content
    {
        get { return string.Empty; }
        set { }
    }

    public int CurrencyProgress { get; set; }
    public string CurrencyUrl { get; private set; }
    public string ButtonUrl { get; private set; }
    public int EndTimeDelta { get; private set; }
    public VOSeasonEvent Event { get; private set; }
    public string LowerLeftDecoUrl { get; private set; }
    public string LowerRightDecoUrl { get; private set; }

    public PopupPriority Priority
    {
        get { return PopupPriority.PRIORITY_USER_INTERACTION; }
        set { }
    }

    public bool ShowInForeignPark
    {
        get { return false; }
        set { }
    }

    public bool Minimizeable { get; set;}

    public bool ShowWhenWindowOpen
    {
        get { return true; }
    }

    public string TextString1
    {
        // Localization keys such as season_<skin>_popuptext1 are built here, not resolved.
        get { return GeneralPrefix + this.prefix + "_popuptext1"; }
    }

    public string TextString2
    {
        get { return GeneralPrefix + this.prefix + "_popuptext2"; }
    }

    public string TextString3
    {
        get { return GeneralPrefix + this.prefix + "_popuptext3"; }
    }

    public string Title
    {
        get { return GeneralPrefix + this.prefix + "_title"; }
        set { }
    }

    public string UpperLeftDecoUrl { get; private set; }

    public int Delay { get; set; }

    /// <summary>
    ///     This comparer compares the target values of the seasonal event rewards.
    ///     We need this to ensure that the rewards are always listed in a ascending order
    /// </summary>
    internal class RewardTargetComparer : IComparer<VOSeasonEventReward>
    {
        /// <summary>
        /// Compares the target value of the reward object with another target object.
        /// This is used for the sorting the seasonal event rewards by their target.
        /// </summary>
        /// <param name="a">First VOSeasonEventReward object</param>
        /// <param name="b">Second VOSeasonEventReward object</param>
        /// <returns>-1 or 1 --> for descending / ascending ordering </returns>
        public int Compare(VOSeasonEventReward a, VOSeasonEventReward b)
        {
            // Null entries sort first. The method never returns 0, so rewards with equal targets
            // come out in no fixed order.
            if (a == null) { return -1; }
            if (b == null) { return 1; } 
            return a.Target > b.Target ? 1 : -1;
        }
    }
}
