/*
 * Gives a component a public method that destroys the game object it is attached to.
 */
using UnityEngine;

public class AutoDestroyEffect : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
