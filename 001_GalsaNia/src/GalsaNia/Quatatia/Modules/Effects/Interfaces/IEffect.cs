/*
 * Declares startable effects that report completion through a callback. Visual effects can also be
 * attached under a Transform.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Interfaces
{
    public interface IEffect
    {
        void Start();
        void SetOnDoneCallback(OnEffectDone onDone);
    }

    public interface IVisualEffect : IEffect
    {
        void SetParent(Transform parent);
    }

    public delegate void OnEffectDone();
}
