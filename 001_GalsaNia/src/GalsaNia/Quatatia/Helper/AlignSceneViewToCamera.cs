/*
 * Holds Inspector-set references to a game camera and a UI camera, plus three key codes, and has
 * no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park;
namespace GalsaNia.Quatatia.Helper
{
    public class AlignSceneViewToCamera : MonoBehaviour
    {
        public Camera GameCamera;
        public Camera UICamera;
        public KeyCode GameKey;
        public KeyCode UIKey;
        public KeyCode JobProviderKey;
    }
}
