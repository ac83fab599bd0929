/*
 * String constants used as keys into the statistics dictionary kept by Statistics, and as the
 * field names of a single-statistic request. Statistics matches them by exact string comparison.
 * Changing a value therefore disconnects it from the stored number, and from every task type
 * mapped to it in InitTaskStats. Several constant names differ from their values, for example
 * PLANTS_FERTILIZED, which maps to plants_instantly_finished. Go by the value when matching
 * against stored data.
 */
namespace GalsaNia.Quatatia.Modules.Statistics {

	/// <summary>
	/// Constants resembling the statistics fields used on the backend
	/// </summary>
  public class StatisticTypes {

    public const string UNKNOWN = "unknown";
		public const string SPECIES = "species";

		public const string ZOO_EXTENSIONS = "zoo_extensions";

		public const string VISITORS_TOTAL = "visitors";
		public const string VISITORS_AT_ONCE = "visitors_at_once";
		public const string BREED = "breed";
		public const string TRADED = "trades";
		public const string PLAYED_IN_ROW = "played_in_row";

		public const string FRIEND_INVITES = "friend_invites";
		public const string FRIEND_STARS_GATHERED = "friend_stars";

		public const string ANIMALS_FED = "animals_fed";
    public const string TRASH_PICKED = "trash_picked";
		public const string ANIMALS_CLEANED = "animals_cleaned";
		public const string ANIMALS_ENTERTAINED = "animals_entertained";
		public const string ANIMALS_SOLD = "animals_sold";
    
		public const string PLANTS_WATERED = "plants_watered";
    public const string PLANTS_HARVESTED = "plants_harvested";

		public const string COLLECTED_MONEY = "collected_money";
		public const string COLLECTED_MONEY_PARK = "collected_money_park";

		public const string ACCELERATED_BUILDINGS = "buildings_accelerated";
		public const string EMPTIED_TRASHCANS = "trashcans_emptied";
		public const string ENCLOSURE_EXTENSIONS = "enclosure_extensions";

		public const string HIRED_APPRENTICE = "employees_apprentice_hired";
		public const string HIRED_EXPERT = "employees_expert_hired";

		public const string PRODUCTIONS_COLLECTED = "productions_collected";
		public const string BOOSTERS_OPENED = "boosters_opened";

		public const string UPGRADES_USED = "upgrades_used";

		public const string CHARGED_CARE = "charged_care";
		public const string CHARGED_FOOD = "charged_food";

		public const string PLANTS_FERTILIZED = "plants_instantly_finished";
		public const string ANIMALS_INSTANTLY_FINISHED = "animals_instantly_finished";

    public const string CUSTOMER_TASKS_FULFILLED = "customer_tasks_fullfilled";
  }
}
