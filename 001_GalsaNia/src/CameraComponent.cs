/*
 * Zooms a camera every frame, from the mouse wheel when not on a mobile platform (or in the
 * editor) and from a two-finger pinch, while no object in ZoomBlockingObjects is active in the
 * hierarchy. Both inputs pass a signed delta to ZoomCamera, where a positive delta zooms out. For
 * an orthographic camera the size grows by the delta times orthoZoomSpeed and is clamped to 4..14
 * unless ignoreZoomResctriction is set. For a perspective camera the field of view uses
 * perspectiveZoomSpeed and is always clamped. Awake resets an orthographic camera to size 8.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CameraComponent : MonoBehaviour
{
    public const float MinOrthographicSize = 4f;
    public const float MaxOrthographicSize = 14f;
    public const float StartOrthographicSize = 8f;
    /// <summary>
    /// Negative so that scrolling up, a positive axis value, shrinks the size and zooms in: an axis
    /// value of 0.1 gives -10 before orthoZoomSpeed is applied.
    /// </summary>
    const float MouseWheelModificator = -100f;

    public Camera mainCamera;
    public float orthoZoomSpeed;
    public float perspectiveZoomSpeed;
    public bool ignoreZoomResctriction;
    public List<GameObject> ZoomBlockingObjects;

    void Awake()
    {
        if (mainCamera.orthographic)
        {
            mainCamera.orthographicSize = StartOrthographicSize;
        }
    }

    public float Zoom
    {
        get
        {
            // Grows as the size shrinks: the start size 8 gives 1.25, size 4 gives 2.5 and size 14
            // gives about 0.71.
            return 10f /  mainCamera.orthographicSize;
        }
    }

    void Update()
    {
        updateCamera();
    }

    void updateCamera()
    {
        if (!Application.isMobilePlatform || Application.isEditor)
        {
            if (!ZoomBlockingObjects.Any(g => g.activeInHierarchy))
            {
                ZoomCamera(Input.GetAxis("Mouse ScrollWheel") * MouseWheelModificator);
            }
        }

        if (Input.touchCount > 0)
        {
            Touch firstTouch = Input.GetTouch(0);
            // Only exactly two touches pinch; one touch or three or more touches do not zoom.
            if (Input.touchCount == 2)
            {
                if (!ZoomBlockingObjects.Any(g => g.activeInHierarchy))
                {
                    Touch secondTouch = Input.GetTouch(1);
                    Vector2 firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
                    Vector2 secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;
                    // Despite its name, this is the finger distance in the previous frame.
                    float curMagnitude = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
                    float magnitude = (firstTouch.position - secondTouch.position).magnitude;
                    // Previous distance minus current distance, so spreading the fingers gives a
                    // negative value and zooms in: 200 then 250 gives -50.
                    float deltaMagnitudeDiff = curMagnitude - magnitude;
                    ZoomCamera(deltaMagnitudeDiff);
                }
            }
        }

    }

    void ZoomCamera(float deltaMagnitudeDiff)
    {
        if (mainCamera.orthographic)
        {
            mainCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
            if (!ignoreZoomResctriction)
                mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize, MinOrthographicSize, MaxOrthographicSize);
        }
        else
        {
            mainCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
            // The perspective field of view is clamped even when ignoreZoomResctriction is set.
            mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, 0.1f, 179.9f);
        }
    }
}
