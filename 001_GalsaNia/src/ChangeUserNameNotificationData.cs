/*
 * Unity MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class ChangeUserNameNotificationData : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
