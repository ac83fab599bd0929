/*
 * Window action that keeps the building data provider passed to its constructor.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Market {
    public class MarketWindowAction : BaseWindowAction {
        public MarketWindowAction(BuildingDataProvider building){
            Building = building;
        }

        /// <summary>
        /// The setter is private, so outside code can read this but not replace it.
        /// </summary>
        public BuildingDataProvider Building { get; private set; }
    }
}
