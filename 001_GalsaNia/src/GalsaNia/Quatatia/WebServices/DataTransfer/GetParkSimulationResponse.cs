/*
 * Holds the park simulation reply: visitor and customer counts, unhappiness and coverage figures
 * per need, income and decay modifiers, generated customer tasks and employee networks. The
 * happiness object is unpacked in its setter into five separate count fields, so those fields are
 * filled only by deserialization through that property.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
	public class GetParkSimulationResponse
	{
		public float sold_products_per_market_shelf { get; set; }
		public float absent_minutes                 { get; set; }

		public int visitors  { get; set; }

		public int customers { get; set; }

		public int unhappy_visitors_food       { get; set; }
		public int unhappy_visitors_trash      { get; set; }
		public int unhappy_visitors_toilet     { get; set; }
		public int unhappy_visitors_souvenir   { get; set; }
		public int unhappy_visitors_decoration { get; set; }
		public int unhappy_visitors_animal     { get; set; }
		public int alltime_max_visitors        { get; set; }
		public int total_visitors              { get; set; }
		public int new_visitors                { get; set; }
		public int coverage_food               { get; set; }
		public int coverage_trash              { get; set; }
		public int coverage_toilet             { get; set; }
		public int coverage_souvenir           { get; set; }
		public int coverage_decoration         { get; set; }
		public int coverage_animal             { get; set; }
		public int coverage_administration     { get; set; }
		public int coverage_transport          { get; set; }
		public int coverage_breeding           { get; set; }

		/// <summary>
		/// Filled only by the happiness setter below.
		/// </summary>
		public int VeryHappyCount;
		public int HappyCount;
		public int NeutralCount;
		public int SadCount;
		public int AngryCount;

		[JsonProperty("generated_customer_tasks")]
		public List<JToken> GeneratedCustomerTasks;

		/// <summary>
		/// The getter always returns a token for 0, not the stored counts. The setter needs every
		/// key present with an integer; a missing key fails the int cast. Example:
		/// {"veryhappy":3,"happy":5,"neutral":1,"sad":0,"angry":2} sets VeryHappyCount 3 and
		/// AngryCount 2.
		/// </summary>
		public JToken happiness { get {return 0;} set {
				VeryHappyCount = (int)(value["veryhappy"]);
				HappyCount = (int)(value["happy"]);
				NeutralCount = (int)(value["neutral"]);
				SadCount = (int)(value["sad"]);
				AngryCount = (int)(value["angry"]);
			} }

		public float income_modifier   { get; set; }
		public float park_income       { get; set; }
		public float animal_need_modifier        { get; set; }
		public float plant_decay       { get; set; }
		public float trash_in_park     { get; set; }
		public float trash_fill_modifier         { get; set; }
		public float trimness_factor   { get; set; }

		[JsonProperty("employee_network")]
		public List<EmployeeNetworkResponse> EmployeeNetwork { get; set; }
	}
}
