namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// The backend's notification types for news and adverts (the other types stand as constants
    /// beside their handlers). Each value is unused by those constants.
    /// </summary>
    public enum NotificationType
    {
        News = 300,
        NewsFr = 301,
        Advert = 310,
    }
}
