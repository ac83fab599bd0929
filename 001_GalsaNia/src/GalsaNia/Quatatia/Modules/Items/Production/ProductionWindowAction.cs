/*
 * Carries the building and the state the production window should open in; StartState defaults to
 * WindowState.Production.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Tutorial;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionWindowAction : BaseWindowAction
    {
        public ProductionWindowAction(Park.BuildingDataProvider buildingData, BaseWindow.WindowState startState = BaseWindow.WindowState.Production)
        {
            BuildingData = buildingData;
            StartState = startState;
        }

        /// <summary>
        /// Both properties are set only by the constructor.
        /// </summary>
        public Park.BuildingDataProvider BuildingData { get; private set; }

        public BaseWindow.WindowState StartState { get; private set; }

    }
}
