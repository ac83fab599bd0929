/*
 * Moves two background layers sideways by a fraction of the main camera's horizontal movement each
 * frame, giving a parallax effect. Start records the camera's local position. Each Update takes
 * the difference from the last recorded position, stores the new one, then moves Layer2 by one
 * fifth and Layer3 by two fifths of the x difference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Assets.Quatatia.Modules.Parallax {
  public class ParallaxController : MonoBehaviour {

    private Vector3 deltaCamPos;
    public bool DisableUpdate;

    public GameObject Layer2;

    public GameObject Layer3;

    public Camera MainCamera;
    private Vector3 oldCamPos;
    private readonly float Layer2Smoothness = 5f;
    private readonly float Layer3Smoothness = 2.5f;

    private void Start() {
      oldCamPos = MainCamera.transform.localPosition;
      deltaCamPos = new Vector3();
    }

    private void Update() {
      if (DisableUpdate || Layer2Smoothness == 0 || Layer3Smoothness == 0) {
        // The position is still recorded while disabled, so re-enabling does not apply all the
        // camera movement made in the meantime as one jump.
        oldCamPos = MainCamera.transform.localPosition;
        return;
      }
      deltaCamPos = MainCamera.transform.localPosition - oldCamPos;
      oldCamPos = MainCamera.transform.localPosition;
      if (!(Math.Abs(deltaCamPos.x) > 0)) {
        return;
      }
      Layer2.transform.Translate(new Vector3(deltaCamPos.x / Layer2Smoothness, 0, 0), Space.Self);
      Layer3.transform.Translate(new Vector3(deltaCamPos.x / Layer3Smoothness, 0, 0), Space.Self);
    }
  }

}
