/*
 * Holds a list of components that can be switched on or off together. Each call logs, then sets
 * enabled on every listed Behaviour.
 */
using GalsaNia.Core.Utils;
using System.Collections.Generic;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class ExcludeFromTutorial : MonoBehaviour
    {
        /// <summary>
        /// Public so Unity serializes it and it can be set in the inspector.
        /// </summary>
        public List<Behaviour> ExcludedComponents;

        public void ActivateComponents()
        {
            Logger.Log("[ExcludeFromTutorial] ActivateComponents", LogLevel.Info);
            foreach (Behaviour comp in ExcludedComponents)
            {
                comp.enabled = true;
            }
        }

        public void DeactivateComponents()
        {
            Logger.Log("[ExcludeFromTutorial] DeactivateComponents", LogLevel.Info);
            foreach (Behaviour comp in ExcludedComponents)
            {
                comp.enabled = false;
            }
        }
    }
}
