/*
 * Mirrors this object horizontally to match the entity's Flipped flag, and writes the scale only
 * when the flag changes.
 */
using UnityEngine;
using GalsaNia.Quatatia.Park;

public class VisualObjectFlipBehaviour : MonoBehaviour
{
    VisualGameEntityBinding _gameEntityBinding;
    private bool _lastFlipped;

    public void Start()
    {
        _gameEntityBinding = GetComponentInParent<VisualGameEntityBinding>();
    }

    public void Update()
    {
        if (_gameEntityBinding == null || _gameEntityBinding.Entity == null || _gameEntityBinding.Entity.Spatial == null)
        {
            return;
        }

        // The left side reads the old value before the assignment stores the new one, so equality
        // means nothing changed.
        if (_lastFlipped == (_lastFlipped = _gameEntityBinding.Entity.Spatial.Flipped))
        {
            return;
        }

        transform.localScale = _lastFlipped ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);
    }
}
