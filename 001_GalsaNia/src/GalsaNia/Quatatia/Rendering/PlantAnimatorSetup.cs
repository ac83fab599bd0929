/*
 * Refreshes a set of plant animators once every targetFrameRate + 1 frames instead of every frame.
 * A random starting phase spreads the refreshes of different instances over different frames, and
 * re-enabling refreshes at once.
 */
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Rendering
{
    public class PlantAnimatorSetup : MonoBehaviour
    {
        public PlantSetAnimator[] Animators;

        int _currentFrame;
        bool _started;

        public void Start()
        {
            _currentFrame = UnityEngine.Random.Range(0, Application.targetFrameRate);
            _started = true;

            UpdateAnimators();
        }

        public void OnEnable()
        {
            // OnEnable also runs before the first Start; the flag skips that call because Start
            // does its own refresh.
            if (!_started)
                return;

            UpdateAnimators();
            _currentFrame = UnityEngine.Random.Range(0, Application.targetFrameRate);
        }

        public void Update()
        {
            // With targetFrameRate 60 the counter climbs from 0 to 60, so a refresh happens every
            // 61 frames.
            if (_currentFrame >= Application.targetFrameRate)
            {
                UpdateAnimators();
                _currentFrame = 0;
            }
            else
            {
                _currentFrame++;
            }
        }

        void UpdateAnimators()
        {
            foreach (var animator in Animators)
            {
                animator.UpdateNow();
            }
        }
    }
}
