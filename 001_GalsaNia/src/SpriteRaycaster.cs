/*
 * Decides which registered sprite lies under a pointer and hands its GameObject to the event
 * system. Targets register themselves. Raycast casts a ray from the main camera through the
 * pointer and keeps the targets whose bounds the ray crosses; for the Objects priority only, the
 * ray must also hit sprite pixels. It then sets pointerEnter to the winner.
 */
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using Logger = GalsaNia.Core.Utils.Logger;

public class SpriteRaycaster : MonoBehaviour
{
    public static SpriteRaycaster Instance;
    private HashSet<ISpriteRaycasterTarget> _raycastTargets;

    private void Awake()
    {
        _raycastTargets = new HashSet<ISpriteRaycasterTarget>();
        // The first instance to wake becomes the shared one; any later instance only logs a
        // warning and keeps its own empty set.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Logger.Log("more than one SpriteRaycaster in scene", LogLevel.Warning);
        }
    }

    public void AddRaycastTarget(ISpriteRaycasterTarget target)
    {
        _raycastTargets.Add(target);
    }

    public void RemoveRaycastTarget(ISpriteRaycasterTarget target)
    {
        _raycastTargets.Remove(target);
    }

    public void Raycast(PointerEventData eventData)
    {
        if (_raycastTargets == null || _raycastTargets.Count == 0)
        {
            return;
        }

        var ray = Camera.main.ScreenPointToRay(eventData.position);


        ISpriteRaycasterTarget closest = null;

        foreach (var allRaycastTarget in _raycastTargets)
        {
            if (allRaycastTarget.RaycasterBounds.IntersectRay(ray))
            {
                if (allRaycastTarget.ClickPriority != SpriteRaycasterTarget.Priority.Objects ||
                    allRaycastTarget.SpriteHit((ray)))
                {
                    var closestPrio = closest != null ? (int) closest.ClickPriority : (int) SpriteRaycasterTarget.Priority.Grounds;
                    var currentPrio = (int) allRaycastTarget.ClickPriority;

                    // The higher priority value wins, and ties go to the higher sortingOrder. Pins
                    // (-100) beats Objects (-200), and two Pins at orders 3 and 5 resolve to 5.
                    // When orders are equal, the target that came first in set order is kept.
                    if (closest == null || (closestPrio < currentPrio || closestPrio == currentPrio &&
                                            closest.SpriteRenderer.sortingOrder < allRaycastTarget.SpriteRenderer.sortingOrder))
                    {
                        closest = allRaycastTarget;
                    }
                }
            }
        }

        if (closest != null)
        {
            eventData.pointerEnter = closest.GameObject;
        }
    }
}
