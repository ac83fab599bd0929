using GalsaNia.Core.Messages;
using UnityEngine;

/// <summary>
/// Carries the world position the camera jumps to at once.
/// </summary>
public class FocusTransformMessage : MessageBase
{
    private readonly Vector3 _target;

    public FocusTransformMessage(Vector3 target, object sender) : base(sender)
    {
        this._target = target;
    }

    public Vector3 Target
    {
        get { return this._target; }
    }
}
