/*
 * Declares a parameterless void OnDataReceived delegate in the simulation namespace, so any method
 * with no arguments and no result can be passed where one is expected.
 */
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public delegate void OnDataReceived();
}
