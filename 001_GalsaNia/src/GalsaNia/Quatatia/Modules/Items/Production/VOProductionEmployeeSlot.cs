/*
 * Employee slot of a production building, with a type and an unlock state fixed at construction.
 * The first constructor makes an unlocked slot. The other two make a locked slot that needs a
 * minimum level and, for one of them, an unlock price. BonusFactor reads a game constant chosen by
 * whether the assigned employee is of expert quality.
 */
using System;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class VOProductionEmployeeSlot
    {
	    public enum SlotType
	    {
		    Normal,
		    Premium,
		    Upgrade
	    }

	    public VOProductionEmployeeSlot(SlotType type)
		{
		    Type = type;
			Unlocked = true;
		}

	    public VOProductionEmployeeSlot(SlotType type, IPrice unlockPrice, int minLevel)
		{
		    Type = type;
			Unlocked = false;
			UnlockPrice = unlockPrice;
		    MinLevel = minLevel;
		}

	    public VOProductionEmployeeSlot(SlotType type, int minLevel)
		{
		    Type = type;
			Unlocked = false;
		    MinLevel = minLevel;
		}

	    public SlotType Type { get; private set; }

	    public bool Unlocked { get; private set; }

		public IPrice UnlockPrice { get; private set; }

		public int MinLevel { get; private set; }

		public IEmployee AssignedEmployee { get; set; }

		public float BonusFactor
		{
		    get
		    {
				if (AssignedEmployee == null) return 0f;
				return Const.Get("production_worker_factor_" + (AssignedEmployee.Template.Quality == EmployeeQuality.QUALITY_EXPERT ? "premium" : "normal"));
		    }
		}
	}
}
