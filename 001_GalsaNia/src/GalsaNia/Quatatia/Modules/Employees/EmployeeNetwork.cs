using GalsaNia.Core.Service;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// This class represents the order of all employees / slots in a GreenHouse.
    /// </summary>
    public class EmployeeNetwork
    {

        /// <summary>
        /// Creates a new instance of the <see cref="EmployeeNetwork"/> class. 
        /// </summary>
        /// <param name="employees">A <see cref="List"/> with assigned <see cref="VOEmployee"/> ids.</param>
        /// <param name="network">A <see cref="List"/> with <see cref="NetworkEntry"/> instances.</param>
        public EmployeeNetwork(List<int> employees, List<NetworkEntry> network, int plantId)
        {
            // Only the slot ids are kept, in the same order. Cell coordinates are dropped, and a
            // null network stays null.
            if (network != null)
            {
                this.Network = new List<int>();
                for (int i = 0; i < network.Count; i++)
                {
                    this.Network.Add(network[i].Id);
                }
            }
            else
            {
                this.Network = null;
            }

            // The employees list is stored by reference, not copied.
            this.Employees = employees;
            this.PlantId = plantId;
        }

        /// <summary>
        /// Gets or sets the employees property. It contains the order of employees in a GreenHouse.
        /// </summary>
        /// <value>
        /// The employees <see cref="List"/> of <see cref="VOEmployee"/> ids.
        /// </value>
        [JsonProperty("employees")]
        public List<int> Employees { get; set; }

        /// <summary>
        /// Gets or sets the network property. This contains an <see cref="int"/> representative of every slot in the order.
        /// Note: The slots are ordered by row starting from the top of the GreenHouse representation.
        /// This property is optional and can be null. The <see cref="int"/> values are not parseable.
        /// </summary>
        /// <value>
        /// The network <see cref="List"/> of ints for every slot in the GreenHouse.
        /// </value>
        [JsonProperty("network")]
        public List<int> Network { get; set; }

        /// <summary>
        /// Serialized with the employee order of the GreenHouse under the key plantId.
        /// </summary>
        [JsonProperty("plantId")]
        public int PlantId { get; set; }
    }
}
