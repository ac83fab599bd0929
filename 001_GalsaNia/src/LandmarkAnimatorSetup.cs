/*
 * Makes each SetAnimator re-check its sprite on Start, on re-enable after Start, and then on a
 * frame counter. A random starting offset spreads these refreshes. For example, with
 * targetFrameRate 30 the counter runs from 0 to 30, so a refresh happens every 31 frames.
 */
using UnityEngine;

public class LandmarkAnimatorSetup : MonoBehaviour {

	public SetAnimator[] Animators;

	private int _currentFrame;
	private bool _started;

	public void Start()
	{
		_currentFrame = Random.Range(0, Application.targetFrameRate);
		_started = true;

		UpdateAnimators();
	}

	public void OnEnable()
	{
		if (!_started)
			return;
		UpdateAnimators();
		_currentFrame = Random.Range(0, Application.targetFrameRate);
	}

	// Update is called once per frame
	public void Update () {
		if(_currentFrame >= Application.targetFrameRate) {

			UpdateAnimators();

			_currentFrame = 0;
		}
		else {
			++_currentFrame;
		}
	}

	void UpdateAnimators()
	{
		foreach(var animator in Animators) {
			animator.CheckSprite();
		}
	}


}
