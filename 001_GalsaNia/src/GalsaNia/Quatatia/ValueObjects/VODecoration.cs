/*
 * Holds a park decoration's JSON data and wraps it in small adapters. WaterData reads and writes
 * the decoration's water level through the INeedData shape, while StubData forwards position, flip
 * and id from the wrapped park object.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

// try to keep this class as data only, logic should go into a ValueObjectManager class

namespace GalsaNia.Quatatia.ValueObjects
{
	public class WaterData : StubData, INeedData, IVOParkObject
	{
		VODecoration _deco;

		public WaterData(VODecoration deco) : base(deco) 
		{
			_deco = deco;
		}

		public float CurrentNeed
		{
			// A missing water value reads as 0.
			get { return _deco.current_water == null ? 0 : (float)_deco.current_water; }
			set { _deco.current_water = value; }
		}
	}

	/// <summary>
	/// Each property reads through to the wrapped object on every call, so later changes show up.
	/// </summary>
	public class StubData : IVOParkObject
	{
		IVOParkObject _deco;

		public StubData(IVOParkObject deco)
		{
			_deco = deco;
		}

		public int cell_x { get { return _deco.cell_x; } }
		public int cell_y { get { return _deco.cell_y; } }
		public bool flipped{ get { return _deco.flipped; } }
		public int id { get { return _deco.id; } }
		public int TemplateId { get { return _deco.TemplateId; } }
	}

	public class VODecoration: VOParkObject
	{
		public INeedData WaterData;

		public VODecoration():base()
		{
			// Each decoration wraps itself, so need updates write straight into current_water.
			WaterData = new WaterData(this);
		}

		[JsonProperty("decoration_id")]
		public int decoration_id { get; set; }

		[JsonProperty("current_water")]
		public float? current_water { get; set; }

		[JsonProperty("current_food")]
		public float current_food { get; set; }

		/// <summary>
		/// The template id comes from decoration_id.
		/// </summary>
		public override int TemplateId
		{
			get { return decoration_id; }
		}
		
		public DeltaTime charge_completion_delta {get;set;}
		public DeltaTime cooldown_expires_delta {get;set;}
	}
}
