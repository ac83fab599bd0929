/*
 * Extends Unity's ToggleGroup so listeners learn of on/off changes without hooking each toggle:
 * once per frame, LateUpdate compares the toggles that are on now with those seen on the previous
 * frame and raises OnToggleValueChanged for each difference. BindChildren and UnbindChildren join
 * or release the toggles found under this object. The remembered list lives only between frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A toggle group that reports each toggle of the group that turns on or off, can bind the
    /// toggles under it, and turns AutoSelection on whenever no toggle is on.
    /// </summary>
    public class ToggleGroupExpanded : ToggleGroup
    {
        public Toggle AutoSelection;

        public event Action<Toggle, GameObject> OnToggleValueChanged;

        private List<Toggle> _lastActive = new List<Toggle>();

        public Toggle ActiveToggle
        {
            // Null when no toggle of the group is on.
            get { return ActiveToggles().FirstOrDefault(); }
        }

        public void BindChildren()
        {
            // Passing true also finds toggles on inactive children, and GetComponentsInChildren
            // includes a toggle on this same GameObject.
            foreach (Toggle toggle in GetComponentsInChildren<Toggle>(true))
            {
                toggle.group = this;
            }
        }

        public void UnbindChildren()
        {
            foreach (Toggle toggle in GetComponentsInChildren<Toggle>(true))
            {
                // Toggles that belong to another group are left as they are.
                if (toggle.group == this)
                {
                    toggle.group = null;
                }
            }
        }

        private void LateUpdate()
        {
            // This runs before the snapshot below, so a forced selection is reported in the same
            // frame.
            if (AutoSelection != null && !AnyTogglesOn())
            {
                AutoSelection.isOn = true;
            }

            List<Toggle> active = ActiveToggles().ToList();
            // Symmetric difference. Example: last frame {A}, now {B}, gives [A, B]. The event does
            // not say which way a toggle went, so listeners read isOn.
            List<Toggle> changed = _lastActive.Except(active).Concat(active.Except(_lastActive)).ToList();
            _lastActive = active;

            foreach (Toggle toggle in changed)
            {
                // Skips toggles destroyed since the last frame, which Unity compares equal to
                // null.
                if (OnToggleValueChanged != null && toggle != null)
                {
                    OnToggleValueChanged(toggle, toggle.gameObject);
                }
            }
        }
    }
}
