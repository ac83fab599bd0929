using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
    /// <summary>
    /// Walks the entity in a straight line to a position, at a speed in cells per second, playing
    /// the walk animation (or its variation) on the way.
    /// </summary>
    public class MoveToJob : IBehaviourJob
    {
        public const string WalkAnimation = "walk";
        public const string WalkVariationAnimation = "walk_variation";

        private readonly Vector2 _target;
        private readonly float _speed;
        private readonly bool _walkVariation;

        public MoveToJob(Vector2 target, float speed, bool walkVariation)
        {
            _target = target;
            _speed = speed;
            _walkVariation = walkVariation;
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            if (animator == null)
            {
                return;
            }
            // The world's z axis runs against the park's y axis.
            animator.Direction = new Vector3(_target.x - entity.Spatial.X, 0, entity.Spatial.Y - _target.y);
            animator.Play(_walkVariation ? WalkVariationAnimation : WalkAnimation);
        }

        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            return entity.Spatial.X == _target.x && entity.Spatial.Y == _target.y;
        }

        /// <summary>
        /// A step longer than the rest of the way ends on the target.
        /// </summary>
        public void Update(GameEntity entity, IAnimator animator, float dtime)
        {
            var dx = _target.x - entity.Spatial.X;
            var dy = _target.y - entity.Spatial.Y;
            var distance = (float)Math.Sqrt(dx * dx + dy * dy);
            var step = _speed * dtime;
            if (step >= distance)
            {
                entity.Spatial.MoveTo(_target.x, _target.y);
            }
            else
            {
                entity.Spatial.MoveTo(entity.Spatial.X + dx / distance * step, entity.Spatial.Y + dy / distance * step);
            }
        }

        public Cell GetJobDirection()
        {
            return Cell.GetCell((int)Math.Round(_target.x), (int)Math.Round(_target.y));
        }
    }
}
