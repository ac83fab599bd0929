/*
 * Shows the running level challenge as a notification: start and target level labels, one mark per
 * level in between laid along a progress bar, a reward image loaded from the CDN, a countdown, and
 * a bar fill that follows XP. ProcessData rebuilds all of this each time data arrives, destroying
 * the old marks first, and subscribes to XP changes so the fill is refreshed. Update refreshes the
 * timer every frame and closes the popup once time or remaining XP runs out. SetXp and Update use
 * the manager fields that ProcessData sets.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelChallengePopup : AbstractNotification<StandardNotificationData>
{
	public Text BubbleTextLabel;
	public Transform LevelMarkPrefab;

	public ProgressBar ProgressBar;
	public Image ProgressBarBackground;

	public Text StartLevelLabel;
	public Text EyecatcherText;
	public Text TargetLevelLabel;
	public Text TimerLabel;
	public Image RewardImage;

	/// <summary>
	/// Marks created by the last ProcessData call, kept so the next call can destroy them.
	/// </summary>
	private List<Transform> levelMarks;

	private LevelChallengeManager manager;
	private IUserManager userManager;

	public void OnClose()
	{
		this.Close();
	}

	protected override void ProcessData(StandardNotificationData data)
	{
		// Null data closes the popup before any field is set up.
		if (data == null)
		{
			this.Close();
			return;
		}
		ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<XpChanged>(new System.Action<XpChanged>(this.OnXpChanged));
		if (this.levelMarks == null)
		{
			this.levelMarks = new List<Transform>();
		}
		for (int i = 0; i < this.levelMarks.Count; i++)
		{
			UnityEngine.Object.Destroy(this.levelMarks[i].gameObject);
		}
		this.levelMarks.Clear();
		this.manager = ServiceLocator.Instance.GetService<LevelChallengeManager>();
		this.userManager = ServiceLocator.Instance.GetService<IUserManager>();
		this.BubbleTextLabel.text = Loca.Get("level_challenge_bubble_text").Replace("[level]", this.manager.CurrentLevelChallenge.TargetLevel.ToString());
		this.StartLevelLabel.text = this.manager.CurrentLevelChallenge.StartLevel.ToString();
		this.TargetLevelLabel.text = this.manager.CurrentLevelChallenge.TargetLevel.ToString();
		float ratio = (float)Const.Get("time_challenge_value") / 250f;
		// The constant divided by 250, times the payment exchange factor, floored. Example: 500 /
		// 250 = 2, and 2 × 1.5 = 3.
		int eyecatcherValue = Mathf.FloorToInt((float)Const.Get("time_challenge_value") / 250f * PaymentController.Instance.GetBaseExchangeFactor());
		this.EyecatcherText.text = Loca.Get("popup_levelchallenge_eyecatcher").Replace("[value]", eyecatcherValue.ToString()).Replace("[currency]", PaymentController.Instance.GetCurrency());
		// One mark per level strictly between start and target. Example: start 5 and target 9 give
		// 3 marks, for levels 6, 7 and 8.
		int markCount = this.manager.CurrentLevelChallenge.TargetLevel - this.manager.CurrentLevelChallenge.StartLevel - 1;
		int level = ServiceLocator.Instance.GetService<IUserManager>().Level.Level;
		for (int j = 0; j < markCount; j++)
		{
			Transform transform = UnityEngine.Object.Instantiate<Transform>(this.LevelMarkPrefab);
			int markLevel = this.manager.CurrentLevelChallenge.StartLevel + j + 1;
			// A mark is checked once the player's current level has reached it.
			transform.GetComponent<LevelChallengeProgressMark>().SetLevel(markLevel, markLevel <= level);
			this.levelMarks.Add(transform);
			// Reparenting can change the local scale to keep world size, so the scale is set back
			// to 1 afterwards.
			transform.SetParent(this.ProgressBar.transform);
			transform.localScale = new Vector3(1f, 1f, 1f);
			// Spaces the marks evenly over the background width minus 100 on each side, centred on
			// 0. Example: a width of 800 with 3 marks gives -300 + 150 × (j + 1), so -150, 0 and
			// 150.
			int markX = (int)(-(this.ProgressBarBackground.rectTransform.rect.width / 2f - 100f) + (this.ProgressBarBackground.rectTransform.rect.width - 200f) / (markCount + 1) * (float)(j + 1));
			(transform.transform as RectTransform).anchoredPosition3D = new Vector3(markX, 0f, 0f);
		}
		// The reward image is named by the challenge Id.
		string url = Bootstrap.CDNUrl + "images/levelchallenge/" + this.manager.CurrentLevelChallenge.Id + ".png";
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, new System.Action<Texture2D>(this.LoadRewardImageCallback));
		this.SetXp();
	}

	private void LoadRewardImageCallback(Texture2D image)
	{
		this.RewardImage.sprite = ImageLoader.TextureToSprite(image);
	}

	/// <summary>
	/// Any exception from SetXp is swallowed, so an XP change never breaks the message bus
	/// callback.
	/// </summary>
	private void OnXpChanged(XpChanged obj)
	{
		try
		{
			this.SetXp();
		}
		catch (System.Exception)
		{
		}
	}

	private void SetXp()
	{
		// The bar has markCount + 1 equal segments: whole levels gained fill segments, and
		// progress inside the current level fills part of the next one. Example: start 5 and
		// target 9 give segments of 0.25; at level 6, halfway through, the fill is 0.25 + 0.125 =
		// 0.375.
		int markCount = this.manager.CurrentLevelChallenge.TargetLevel - this.manager.CurrentLevelChallenge.StartLevel - 1;
		float segment = 1f / (markCount + 1);
		float levelFraction = (this.userManager.Level.Xp - this.userManager.Level.CurrentLevelXp) / (float)(this.userManager.Level.NextLevelXp - this.userManager.Level.CurrentLevelXp);
		int levelsGained = this.userManager.Level.Level - this.manager.CurrentLevelChallenge.StartLevel;
		this.ProgressBar.Foreground.fillAmount = Mathf.Clamp01(levelsGained * segment + segment * levelFraction);
	}

	private void Update()
	{
		if (this.manager.CurrentLevelChallenge != null)
		{
			this.TimerLabel.text = DateUtils.timeString(this.manager.CurrentLevelChallenge.RemainingTime);
			if (this.manager.CurrentLevelChallenge.RemainingTime <= 0 || this.manager.CurrentLevelChallenge.RemainingXp <= 0)
			{
				this.Close();
			}
		}
	}
}
