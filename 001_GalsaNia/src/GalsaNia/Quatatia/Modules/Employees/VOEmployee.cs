/*
 * Employee record read from server JSON, plus runtime links to its template, its game entity and
 * its worker assignment. The derived workplace properties check the building id, then the
 * enclosure id, then the plant id, taking the first present. Name and GetSprite read Template, so
 * it must be set before they are used. EmployeeTypes holds job kind strings.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeTypes {
		public const string TYPE_KEEPER = "care";
		public const string TYPE_DUSTMAN = "trash";
		public const string TYPE_GARDENER = "plant";
		public const string TYPE_CASHIER = "cashier";
	}

	public class VOEmployee : IEmployee {
        public VOEmployee() { }

        public int Id { get; set; }

        [JsonProperty("employee_id")]
        public int BaseEmployeeId { get; set; }

		[JsonProperty("employee_expires_delta")]
		public DeltaTime ExpirationTime {get; set;}

        [JsonProperty("building_instance_id")]
        public int? BuildingInstanceId { get; set; }

        [JsonProperty("enclosure_instance_id")]
        public int? EnclosureInstanceId { get; set; }

        [JsonProperty("plant_instance_id")]
        public int? PlantInstanceId { get; set; }

        public EmployeeGender Gender { get; set; }

        /// <summary>
        /// True when any one of the three instance ids is present. EmployeeWindow uses this to sort
        /// idle employees to the top.
        /// </summary>
        public bool IsWorking {
            get {
                return (this.BuildingInstanceId.HasValue || this.EnclosureInstanceId.HasValue || this.PlantInstanceId.HasValue);
            }
        }

        /// <summary>
        /// Returns -1 when no id is set. Example: building null, enclosure 12, plant 7 gives 12.
        /// </summary>
        public int WorkingPlaceId {
            get {
				return BuildingInstanceId.HasValue ? BuildingInstanceId.Value : EnclosureInstanceId.HasValue ? EnclosureInstanceId.Value : PlantInstanceId.HasValue ? PlantInstanceId.Value : -1;
            }
        }

        public IEmployeeTemplate Template { get; set; }

        public EmployeeDataProvider Entity { get; set; }

        public IWorkerAssignmentModule Assignment { get; set; }

        /// <summary>
        /// Null when the employee has no workplace id.
        /// </summary>
        public GameEntityType WorkingEntityType {
            get {
                return BuildingInstanceId.HasValue ? GameEntityTypeZoo.BUILDINGS :
                    EnclosureInstanceId.HasValue ? GameEntityTypeZoo.ENCLOSURES :
                    PlantInstanceId.HasValue ? GameEntityTypeZoo.PLANTS : null;
            }
        }

        public Sprite GetSprite() {
            // Builds the path from the lower-cased gender name and the quality. Expert maps to
            // journeyman and every other quality to apprentice.
            return Resources.Load<Sprite>("Sprites/Icons/servant_" + this.Gender.ToString().ToLower() + "_" + (this.Template.Quality == EmployeeQuality.QUALITY_EXPERT ? "journeyman" : "apprentice"));
        }

        public string Name {
            get {
                // Localized quality label, not a personal name. Every non-expert quality reads as
                // normal.
                return this.Template.Quality == EmployeeQuality.QUALITY_EXPERT ? Loca.Get("employee_quality_expert"): Loca.Get("employee_quality_normal");
            }
        }

		public bool IsNew { get; set; }
    }
}
