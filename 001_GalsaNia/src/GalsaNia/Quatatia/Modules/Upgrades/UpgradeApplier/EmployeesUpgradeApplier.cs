/*
 * Applies Employees upgrades by adding the template's Upgrade_Amount of employee space through the
 * EmployeeManager, resolved once at construction. ApplyUpgrade returns true.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class EmployeesUpgradeApplier : BaseUpgradeApplier
	{
		private EmployeeManager _employees;

		public EmployeesUpgradeApplier()
			:base(VOUpgradeTemplate.UpgradeType.Employees)
		{
			_employees = ServiceLocator.Instance.GetService<IEmployeeManager>() as EmployeeManager;
		}

		public override bool ApplyUpgrade(VOUpgrade toApply)
		{
			_employees.AddSpace(toApply.Template.Upgrade_Amount);
			return true;
		}
	}
}
