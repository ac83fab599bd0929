/*
 * Plays the required ParticleSystem on Start and destroys the GameObject once the system's
 * configured duration has passed.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemAutoDestroy : MonoBehaviour
    {
        public Vector3 ParticlePosition {
			get;
			set;
		}
        
        private void Start()
        {
            Destroy(gameObject, GetComponent<ParticleSystem>().duration);
            GetComponent<ParticleSystem>().Play();
        }
    }
}
