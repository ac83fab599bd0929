using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// Button that opens the upgrade view of the building given to Init; DeInit detaches it again.
    /// </summary>
    public class UpgradeButton : MonoBehaviour
    {
        public Button Button;

        private BuildingDataProvider _building;

        public void Init(BuildingDataProvider building)
        {
            _building = building;
            Button.onClick.RemoveListener(OpenUpgrades);
            Button.onClick.AddListener(OpenUpgrades);
            // Without a building there is nothing to upgrade.
            Button.interactable = _building != null;
        }

        public void DeInit()
        {
            Button.onClick.RemoveListener(OpenUpgrades);
            _building = null;
        }

        private void OpenUpgrades()
        {
            if (_building == null)
            {
                return;
            }

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(_building, BaseWindow.WindowState.Upgrade), true));
        }
    }
}
