/*
 * Holds string constants naming the icon for each kind of task; being compile-time constants,
 * their values are copied into calling code, so changing one means rebuilding the callers.
 */
namespace Galsania.Quatatia.Modules.Tasks
{
	public static class TaskIcons
	{
		public const string DecorationCategoryTask = "icon_category_decoration";
		public const string DecorationCategoryFlowerTask = "icon_category_deco_plants";
		public const string ExpandPark = "icon_zoo_expand";
		public const string ExpandEnclosure = "icon_enclosure_expand";
		public const string PlayedInRow = "icon_time";
		public const string MoneyTask = "icon_currency_normal";
		public const string StarTask = "icon_star";
		public const string WorkerTask = "icon_administration";
		public const string BreedingTask = "heart";
		public const string CareTask = "care";
		public const string FeedTask = "feed";
		public const string VisitorTask = "visitor_icon";
		/// <summary>
		/// Unlike the other values here, this one carries a folder prefix before the icon name.
		/// </summary>
		public const string FriendTask = "minitasks/icon_minitask_friends";
	}
}
