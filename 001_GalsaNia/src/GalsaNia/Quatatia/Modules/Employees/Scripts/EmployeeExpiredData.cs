/*
 * Backend notification payload holding one employee, a sequence of base employees, and a sequence
 * of cards under the name FreeEmployees.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeExpiredData : BackendNotificationData
    {
        public IEmployee Employee;
        public IEnumerable<IEmployee> BaseEmployees;
        public IEnumerable<GalsaNia.Quatatia.Modules.Cards.ICard> FreeEmployees;
    }
}
