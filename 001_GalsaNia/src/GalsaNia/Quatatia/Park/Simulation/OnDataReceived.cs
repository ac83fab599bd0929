using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Components.Renderer;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.WebServices.Connection;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Game.Components.Animator.State;
using GalsaNia.Core.Game.Components;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities.Components.Mouse;
using GalsaNia.Core.Game.Entities.Components.Animator;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Mouse;

namespace GalsaNia.Quatatia.Park.Simulation
{
    /// <summary>
    /// A parameterless callback.
    /// </summary>
    public delegate void OnDataReceived();
}
