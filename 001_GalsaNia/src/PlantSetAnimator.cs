/*
 * Replaces the per-frame OnUpdate with nothing; UpdateNow runs CheckSprite on request.
 */
using UnityEngine;

public class PlantSetAnimator : SetAnimator 
{
    protected override void OnUpdate()
    {
    }

    public void UpdateNow()
    {
        CheckSprite();
    }
}
