/*
 * Holds one merchant task slot as read from JSON through Newtonsoft attributes: an id, two
 * DeltaTime timers, an occupied flag and a task list. Two helpers fold a per-task check over that
 * list.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace Galsania.Quatatia.Modules.Merchant.ValueObjects
{
    public class VOMerchantTaskSlot : IMerchantTaskSlot
    {
        public VOMerchantTaskSlot()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("cooldown_expires_delta")]
        public DeltaTime CooldownExpiresDelta { get; set; }

        [JsonProperty("expires_delta")]
        public DeltaTime ExpiresDelta { get; set; }

        [JsonProperty("occupied")]
        public bool Occupied { get; set; }

        [JsonProperty("tasks")]
        public List<VOMerchantTask> Tasks { get; set; }

        public bool GenerateRequestStarted { get; set; }

        /// <summary>
        /// True only if every task may be fulfilled, so an empty list gives true. `&amp;=` does not
        /// short-circuit, so every task is asked. A null Tasks list throws in the foreach.
        /// </summary>
        public bool MayFulfill()
        {
            var may = true;
            foreach (var task in Tasks)
            {
                may &= task.MayFulfill();
            }
            return may;
        }

        /// <summary>
        /// True if any task has some products, so an empty list gives false. Like MayFulfill, every
        /// task is checked.
        /// </summary>
        public bool HasSomeProducts()
        {
            var may = false;
            foreach (var task in Tasks)
            {
                may |= task.HasSomeProducts();
            }
            return may;
        }
    }
}
