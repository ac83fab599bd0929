using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
    /// <summary>
    /// Plays one animation on the spot, facing a cell, and calls its action once the animation has
    /// ended. A looped animation ends only when another one replaces it.
    /// </summary>
    public class SpecialAnimationJob : IBehaviourJob
    {
        private readonly string _animationName;
        private readonly Cell _direction;
        private readonly Action _onDone;
        private readonly bool _loop;
        private bool _done;

        public SpecialAnimationJob(string animationName, Cell direction, Action onDone, bool loop = false)
        {
            _animationName = animationName;
            _direction = direction;
            _onDone = onDone;
            _loop = loop;
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            if (animator == null)
            {
                return;
            }
            if (_direction != null)
            {
                animator.Direction = new Vector3(_direction.X - entity.Spatial.X, 0, entity.Spatial.Y - _direction.Y);
            }
            animator.Play(_animationName, _loop);
        }

        /// <summary>
        /// Without an animator there is nothing to wait for.
        /// </summary>
        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            if (!_done && (animator == null || !animator.IsPlaying(_animationName)))
            {
                _done = true;
                if (_onDone != null)
                {
                    _onDone();
                }
            }
            return _done;
        }

        public void Update(GameEntity entity, IAnimator animator, float dtime)
        {
        }

        public Cell GetJobDirection()
        {
            return _direction;
        }
    }
}
