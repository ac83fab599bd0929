/*
 * Notification for a finished level challenge: the data's Content is used as the challenge id in
 * the CDN image path, and the loaded texture becomes the reward sprite.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class LevelChallengeSuccessPopup : AbstractNotification<StandardNotificationData>
{
	public Image RewardTexture;

	protected override void ProcessData(StandardNotificationData data)
	{
		string url = Bootstrap.CDNUrl + "images/levelchallenge/" + data.Content + ".png";
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, new System.Action<Texture2D>(this.LoadRewardImageCallback));
	}

	private void LoadRewardImageCallback(Texture2D image)
	{
		this.RewardTexture.sprite = ImageLoader.TextureToSprite(image);
	}
}
