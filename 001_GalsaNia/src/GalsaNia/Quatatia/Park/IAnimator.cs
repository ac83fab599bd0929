/*
 * Plays named animations, which by default loop and start at frame 0, and holds a Vector3
 * direction.
 */
using UnityEngine;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Park {
    public interface IAnimator {
        bool IsPlaying(string animationName);
        void Play(string animationName, bool loop = true, int startFrame = 0);

        Vector3 Direction {get; set;}
    }
}
