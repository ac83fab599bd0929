/*
 * Carries notification data together with a set of employees and a set of employee cards; every
 * property is a plain settable value with no logic behind it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeSelectionData : INotificationData
	{
		public EmployeeSelectionData()
        {
		}

		public string Title { get; set; }
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get; set; }
		public IEnumerable<IEmployee> Employees { get; set; }
		public IEnumerable<ICard> FreeEmployees { get; set; }
		public bool Minimizeable { get; set; }
	}
}
