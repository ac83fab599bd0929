/*
 * Groups the employee templates, the employees and a Space count from one employee data response.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class GetEmployeeDataResponse
	{
        public GetEmployeeDataResponse()
        {
        }

        public List<VOEmployeeTemplate> Templates { get; set; }
		public List<VOEmployee> Employees { get; set; }
		public int Space { get; set; }
	}
}
