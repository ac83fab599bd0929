/*
 * Unity component that holds eight StatisticSlot references for visitor-related figures. Refresh
 * takes the park state, localization and the visitor manager, and leaves the slots unchanged.
 */
using UnityEngine;
using GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Statistics.Scripts{
    public class VisitorStatistics : MonoBehaviour {
        public StatisticSlot Buildings;
        public StatisticSlot Animals;
        public StatisticSlot Decorations;

        public StatisticSlot Markets;
        public StatisticSlot Workers;
        public StatisticSlot Customers;
        public StatisticSlot Friends;
        public StatisticSlot StarsCollected;


        public void Refresh(ParkState state, ILocalization loca, VisitorManager visitors) { 


        }

    }
}
