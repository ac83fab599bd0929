using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using UnityEngine;

/// <summary>
/// Asks for arrows over entities: green over those that can host, red over those that cannot.
/// Sent with no entities, it takes all arrows away.
/// </summary>
public class ShowEntityHighlightArrowsMessage : MessageBase
{
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> canHost = null, IEnumerable<GameEntity> cantHost = null, IEnumerable<GameEntity> cantHostForShowingArrows = null, bool animated = false)
        : this(sender, canHost, cantHost, cantHostForShowingArrows, Vector3.zero, animated)
    {
    }

    /// <summary>
    /// The offset moves each arrow away from its entity.
    /// </summary>
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> canHost, IEnumerable<GameEntity> cantHost, IEnumerable<GameEntity> cantHostForShowingArrows, Vector3 offset, bool animated)
        : base(sender)
    {
        CanHost = canHost;
        CantHost = cantHost;
        CantHostForShowingArrows = cantHostForShowingArrows;
        Offset = offset;
        Animated = animated;
    }

    public IEnumerable<GameEntity> CanHost { get; private set; }

    public IEnumerable<GameEntity> CantHost { get; private set; }

    public IEnumerable<GameEntity> CantHostForShowingArrows { get; private set; }

    public Vector3 Offset { get; private set; }

    public bool Animated { get; private set; }
}
