/*
 * Unity component holding a button id and a runtime Active flag; it has no behaviour of its own.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialAlwaysActiveButton : MonoBehaviour
    {
        public string Id;

        public bool Active { get; set; }
    }
}
