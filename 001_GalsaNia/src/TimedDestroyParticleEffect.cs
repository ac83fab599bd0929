/*
 * Counts the inspector-set Time down each frame and destroys the GameObject once it reaches zero.
 */
using UnityEngine;

public class TimedDestroyParticleEffect : MonoBehaviour {

    private float remainingTime;

    public float Time;

    void Start()
    {
        remainingTime = Time;
    }

  // Update is called once per frame
	void Update () {
        // Fully qualified because the Time field hides Unity's Time class.
        remainingTime -= UnityEngine.Time.deltaTime;
        if(remainingTime <= 0)
        {
            
            Destroy(gameObject);
        }
        
	}
}
