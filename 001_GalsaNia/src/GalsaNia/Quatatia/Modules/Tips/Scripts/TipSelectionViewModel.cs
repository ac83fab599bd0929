/*
 * One row of the tip list: assigning Tip redraws it, showing the active state with the localized
 * tip name, or for a null tip the empty state with a blank title. When the row's toggle turns on
 * it sends OnTipSelected up the hierarchy with itself as argument, so an ancestor such as the tip
 * window can react; turning off sends nothing.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipSelectionViewModel : ViewModelBehavior
    {
        public Text TipTitle;
        public GameObject ActiveState;
        public GameObject EmptyState;
        public Toggle Toggle;

        private ITip _tip;
        public ITip Tip
        {
            set
            {
                _tip = value;
                // Refresh uses _loca for a non-null tip, so the localization service must already
                // be registered.
                Refresh();
            }

            get
            {
                return _tip;
            }

        }

        private ILocalization _loca;

        public bool Selected
        {
            set
            {
                // Unity's Toggle raises onValueChanged only when isOn actually changes.
                Toggle.isOn = value;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            Refresh();
        }

        public void ToggleValueChanged(bool active)
        {
            if (active)
            {
                gameObject.SendMessageUpwards("OnTipSelected", this);
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        private void Refresh()
        {
            if (Tip == null)
            {
                if (TipTitle != null)
                {
                    TipTitle.text = string.Empty;
                }

                ActiveState.SetActive(false);
                EmptyState.SetActive(true);
            }
            else
            {
                ActiveState.SetActive(true);
                EmptyState.SetActive(false);

                TipTitle.text = _loca.GetString(Tip.GetName());
            }
        }
    }
}
