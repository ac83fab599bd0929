/*
 * Shows the level-challenge button only while the manager holds a challenge with time and XP
 * remaining, and refreshes its timer each frame. A click opens the challenge popup.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Messages;

public class LevelChallengeButton : MonoBehaviour {

	public GameObject ButtonGameObject;
	public Text TimerLabel;

	LevelChallengeManager manager;

	public void OnClick()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(
			typeof(LevelChallengePopup),
			new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null) },
			new StandardNotificationData()
		  )));
	}

	// Use this for initialization
	void Start () {
		// The button starts hidden, because no challenge is known until the manager's request
		// completes.
		ButtonGameObject.SetActive(false);
		manager = ServiceLocator.Instance.GetService<LevelChallengeManager>();
	}

	void Update() {

		// The button hides as soon as the challenge runs out of time or needs no more XP, and also
		// while the manager has cleared the challenge for a fresh request.
		if(manager.CurrentLevelChallenge != null && manager.CurrentLevelChallenge.RemainingTime > 0 && manager.CurrentLevelChallenge.RemainingXp > 0)
		{
			// The activeInHierarchy checks avoid calling SetActive every frame.
			if(!ButtonGameObject.activeInHierarchy)
			{
				ButtonGameObject.SetActive(true);
			}
			TimerLabel.text = DateUtils.timeString(manager.CurrentLevelChallenge.RemainingTime);
		}
		else
		{
			if(ButtonGameObject.activeInHierarchy)
			{
				ButtonGameObject.SetActive(false);
			}
		}
	}
}
