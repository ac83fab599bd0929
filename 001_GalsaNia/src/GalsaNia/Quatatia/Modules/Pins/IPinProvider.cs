/*
 * Supplies pin data for a GameEntity: its Cell and x/y offsets, the visible PinConfigs and the one
 * to show, and clicks by type string.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Pins {
public interface IPinProvider {
    void PinClicked(string type);
    float GetOffsetX();
    float GetOffsetY();
    Cell GetPinCell();

    GameEntity Entity { get; }
    IEnumerable<PinConfig> VisiblePins { get; }
    PinConfig PinToShow { get; }
}
}
