/*
 * Holds the client-side view of the park simulation. Assigning a server response to ParkStateData
 * copies its counts, modifiers and coverages into local fields, adds to the pending trash under a
 * cap, and then fires onDataReceived. The query methods read either those copied fields or the
 * stored response, so they reflect the last assignment, and the ones that read the response need
 * one to have been assigned. WasteCount and bestEnclosureRating are never written here and must be
 * kept current by callers.
 */
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public class ParkState
    {
        /// <summary>
        /// Feature names accepted by HasFeature; any other string returns false.
        /// </summary>
        public const string PARK_FEATURE_ADMINISTRATION = "administration";
        public const string PARK_FEATURE_TRANSPORT = "transport";
        public const string PARK_FEATURE_BREEDING = "breeding";

        // fields to show the previous state values until the new ones can be visualized
        public int TargetVisitorCount;
        public int TargetCustomerCount;
        public float TrashToSpawn;

        /// <summary>
        /// Invoked at the end of each ParkStateData assignment, after every field has been updated.
        /// </summary>
        public OnDataReceived onDataReceived;
        
        public List<Newtonsoft.Json.Linq.JToken> GeneratedCustomerTasks;

        public ParkState()
        {
        }

        /// <summary>
        /// Unhappy visitor counts per need; ApplyNeedCounts fills only Food and Enclosures.
        /// </summary>
        Dictionary<JobType, int> _array = new Dictionary<JobType, int>();

        Dictionary<JobType, float> _coverages = new Dictionary<JobType, float>();

        GetParkSimulationResponse _data;
        public GetParkSimulationResponse ParkStateData {
            set
            {
                _data = value;
                // Angry visitors are left out of the visitor target.
                TargetVisitorCount = _data.visitors - _data.AngryCount;
                TargetCustomerCount = _data.customers;

                ApplyNeedCounts();

                ApplyHappynessCounts();

                IncomeModifier = _data.income_modifier;
                ParkIncome = _data.park_income;
                AnimalNeedModifier = _data.animal_need_modifier;
                PlantDecay = _data.plant_decay;
                // Added to rather than replaced, so trash not yet spawned carries over between
                // responses.
                TrashToSpawn += _data.trash_in_park;
                TrimnessFactor = _data.trimness_factor;
                SoldProductsPerMarketShelf = _data.sold_products_per_market_shelf;
                GeneratedCustomerTasks = _data.GeneratedCustomerTasks;


                // Caps existing plus pending trash at a tenth of the visitor target plus 10. For
                // example, a target of 200 gives a cap of 30, so with WasteCount 25 and 8 pending,
                // TrashToSpawn drops to 5.
                if (WasteCount + TrashToSpawn > TargetVisitorCount * 0.1d + 10)
                {
                    TrashToSpawn = (int)(TargetVisitorCount * 0.1f + 10) - WasteCount;
                }

                TrashFillModifier = _data.trash_fill_modifier;

                if (onDataReceived != null)
                {
                    onDataReceived();
                }
            }
            
            get { return _data; }
        }

		private void ApplyHappynessCounts ()
		{
			VeryHappyCount = _data.VeryHappyCount;
			HappyCount = _data.HappyCount;
			NeutralCount = _data.NeutralCount;
			SadCount = _data.SadCount;
			AngryCount = _data.AngryCount;
			TotalVisitorCount = _data.total_visitors;
			AlltimeMaxVisitorCount = _data.alltime_max_visitors;
		}

		/// <summary>
		/// Weighted mean of visitor moods, from 1 for very happy down to 0.25 for sad, shifted down
		/// by 0.25, so results run from 0 to 0.75. Angry visitors are not counted, and with no
		/// counted visitors it returns 1. Two very happy and two sad visitors give (2 + 0.5) / 4 -
		/// 0.25 = 0.375.
		/// </summary>
		public float CalcHappynessLevel()
		{
			var countedVisitors = HappyCount + NeutralCount + SadCount + VeryHappyCount;

			if (countedVisitors == 0) return 1;

			float level = 0;
			level += VeryHappyCount * 1.0f;
			level += HappyCount * 0.75f;
			level += NeutralCount * 0.5f;
			level += SadCount * 0.25f;
			
			level = level / countedVisitors;
			level -= 0.25f;
			return level;
		}

		private void ApplyNeedCounts()
		{
			_array[JobType.Food] = _data.unhappy_visitors_food;
			_array[JobType.Enclosures] = _data.unhappy_visitors_animal;

			_coverages[JobType.Food] = _data.coverage_food;
			_coverages[JobType.Enclosures] = _data.coverage_animal;
		}

        public bool HasFeature(string feature)
        {
            switch (feature)
            {
                case PARK_FEATURE_ADMINISTRATION:
                    return _data.coverage_administration > 0;

                case PARK_FEATURE_BREEDING:
                    return _data.coverage_breeding > 0;

                case PARK_FEATURE_TRANSPORT:
                    return _data.coverage_transport > 0;
            }

            return false;
        }

		/// <summary>
		/// Splits half of visualVisitorCount across needs in proportion to their unhappy counts,
		/// rounding up, then caps the result by that need's actual count and by visualVisitorCount.
		/// For example, Food 30, Enclosures 10 and 20 visual visitors give ceil(30 * 10 / 40) = 8
		/// for Food. need must be Food or Enclosures after data has arrived, or the dictionary
		/// lookup throws; with no unhappy visitors the result is 0.
		/// </summary>
		public int GetNormalizedNeedCount(JobType need, int visualVisitorCount)
		{
			int sum = 0;
			foreach (JobType j in _array.Keys)
			{
				sum += _array[j];
			}

			float multiplier = visualVisitorCount * 0.5f;
			int count = 0;
			if (sum != 0)
			{
				count = (int)Math.Ceiling((_array[need] * multiplier) / sum);
			}
			// determine number of need customers that will be displayed:
			// use that share of generated needs in relation to the entire number of retarded visitors,
			// but no more than that exact number of visitors
			return Math.Min(Math.Min(count, _array[need]), visualVisitorCount);
		}

		/// <summary>
		/// Maps the building type string to the matching coverage in the stored response; unmatched
		/// types get 0.
		/// </summary>
		public float GetBuildingCoverage(BuildingType buildingType)
		{
			if (buildingType.TypeString == BuildingType.TRASH)
			{
				return ParkStateData.coverage_trash;
			}
			if (buildingType.TypeString == BuildingType.FOOD)
			{
				return ParkStateData.coverage_food;
			}
			if (buildingType.TypeString == BuildingType.SOUVENIR)
			{
				return ParkStateData.coverage_souvenir;
			}
			if (buildingType.TypeString == BuildingType.TOILET)
			{
				return ParkStateData.coverage_toilet;
			}
            if (buildingType.TypeString == BuildingType.ADMINISTRATION)
            {
                return ParkStateData.coverage_administration;
            }
            if (buildingType.TypeString == BuildingType.BREEDING)
            {
                return ParkStateData.coverage_breeding;
            }
            if (buildingType.TypeString == BuildingType.TRANSPORT)
            {
                return ParkStateData.coverage_transport;
            }
            return 0;
		}
		/// <summary>
		/// Same sum as in CalcHappynessLevel, so angry visitors are excluded.
		/// </summary>
		public int CountVisitors()
		{
			return HappyCount + NeutralCount + SadCount + VeryHappyCount;
		}

		public int AlltimeMaxVisitorCount { get; set; }

		public int TotalVisitorCount { get; set; }

		public int AngryCount { get; set; }

		public int SadCount { get; set; }

		public int NeutralCount { get; set; }

		public int HappyCount { get; set; }

		public int VeryHappyCount { get; set; }

        public float ParkIncome { get; set; }

        public float IncomeModifier { get; set; }

        public float AnimalNeedModifier { get; set; }

        public float PlantDecay { get; set; }

        public float TrimnessFactor { get; set; }

        public int WasteCount { get; set; }

        public float TrashFillModifier { get; set; }

        public float bestEnclosureRating;


        /// <summary>
        /// Only the ParkStateData setter writes this value.
        /// </summary>
        public float SoldProductsPerMarketShelf { get; private set; }
    }
}
