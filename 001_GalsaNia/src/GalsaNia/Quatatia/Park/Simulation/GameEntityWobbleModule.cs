/*
 * Gives an entity a pulse effect: Play tweens its GameObject's scale linearly up by Magnitude over
 * Duration, then back to the original scale over the same time. A static counter tracks live
 * instances; the constructor increments it and the finalizer decrements it.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Simulation
{
	public class GameEntityWobbleModule : IGameEntityModule
	{
	    private GameEntity _owner;

        public Vector3 Magnitude { get; set; }
        public float Duration { get; set; }
        public GameObject GameObject { get; set; }
        public GameEntity Owner { get { return _owner; } set { _owner = value; } }
        public static int InstanceCount = 0;
        private Vector3 _originalScale;

        ~GameEntityWobbleModule()
        {
            GameEntityWobbleModule.InstanceCount--;
        }

		public GameEntityWobbleModule(Vector3 magnitude, float duration)
		{
			Magnitude = magnitude;
			Duration = duration;
		    GameEntityWobbleModule.InstanceCount++;
		}

		public void Play()
		{
		    // The base scale is captured on the first Play only, so a replay mid-tween does not
		    // take a scaled value as the original. A zero vector means "not yet captured".
		    if (_originalScale == Vector3.zero)
		    {
		        _originalScale = GameObject.transform.localScale;
		    }

		    var target = _originalScale + Magnitude;

		    LeanTween.scale(GameObject, target, Duration).setEase(LeanTweenType.linear);
		    // Delaying by Duration starts the shrink exactly when the grow ends.
		    LeanTween.scale(GameObject, _originalScale, Duration).setEase(LeanTweenType.linear).setDelay(Duration);
		}
	}
}
