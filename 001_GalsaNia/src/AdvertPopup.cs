/*
 * Shows an advert popup whose background and button images are downloaded from the CDN.
 * ProcessData stores the data and the NewsManager. LateInit then starts BuildContent, which
 * requests both images and sets the tint color and whether the close button shows. OnClose, OnOkay
 * and Close each report the notification id as fetched through NewsManager before closing.
 * CloseInstant is the shared teardown and runs at most once per data set.
 */
using System.Collections;
using GalsaNia.Core.Service;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using System;
using UnityEngine.UI;

public class AdvertPopup : AbstractNotification<NewsNotificationData>
{
	public GameObject Background;
	public Image BackgroundColorSprite;
	public Image BackgroundTexture;
	public Image ButtonTexture;
	public GameObject CloseButton;

	#region Fields

	private NewsManager manager;
	private NewsNotificationData notificationData;
	/// <summary>
	/// Makes CloseInstant run the close callback and CloseCurrentPopup only once. ProcessData
	/// resets it to false when new data arrives.
	/// </summary>
	private bool closedInstant;

	#endregion

	#region Event handler

	public void CloseInstant()
	{
		if (closedInstant) {
			return;
		}
		closedInstant = true;

		if (_onClose != null) {
			_onClose (this);
		}

		// Closes through the popup manager and hides the background. This path does not itself
		// report the id as fetched; callers that need that do it first.
		Manager.CloseCurrentPopup ();

		Background.SetActive (false);
	}

	public void OnClose()
	{
		manager.MessageFetched(notificationData.NotificationId);
		CloseInstant ();
	}

	public	void OnOkay(){
		manager.MessageFetched(notificationData.NotificationId);
		// Reports the id, then follows the advert's TargetWindow through
		// NewsManager.OpenAdvertPopup, then tears the popup down.
		NewsManager newsManager = ServiceLocator.Instance.GetService<NewsManager>();
		newsManager.OpenAdvertPopup(notificationData.TargetWindow);
		CloseInstant();
	}

	/// <summary>
	/// Left empty so the buttons from the config are not built. The popup acts through its own
	/// OnOkay and OnClose.
	/// </summary>
	protected override void AddButton (NotificationButton buttonInfo)
	{
		//just to override the default behaviour when adding the button
	}

	/// <summary>
	/// Closes on a CloseCurrentPopupMessage without calling _onClose and without reporting the id
	/// as fetched.
	/// </summary>
	protected override void OnCloseMessage(CloseCurrentPopupMessage msg)
	{
		Manager.CloseCurrentPopup();
		Background.SetActive(false);
	}

	#endregion

	public override void Close(){
		//inform server stats that popup has been closed
		this.manager.MessageFetched(notificationData.NotificationId);
		base.Close ();
	}

	protected override void ProcessData (NewsNotificationData data)
	{
		// The NewsManager is looked up for each data set and used by every path that reports the
		// id.
		manager = ServiceLocator.Instance.GetService<NewsManager>();
		notificationData = data;
		closedInstant = false;
	}

	protected override void LateInit ()
	{
		base.LateInit ();

		StartCoroutine(BuildContent());
	}

	private IEnumerator BuildContent()
	{
		// Both image paths are needed. If either is null or empty, the popup closes at once,
		// though the color and close button below are still set.
		if(!string.IsNullOrEmpty(notificationData.BackgroundUrl) && !string.IsNullOrEmpty(notificationData.ButtonUrl))
		{
			yield return StartCoroutine(LoadBackground());
			yield return StartCoroutine(LoadButton());
		} else {
			CloseInstant();
		}

		Color color;

		// Uppercases the color string and parses it as an HTML color. The boolean result of the
		// parse is not checked.
		ColorUtility.TryParseHtmlString(notificationData.ColorValue.ToUpper(), out color);

		BackgroundColorSprite.color = color;

		if(notificationData.ShowCloseButton) {
			CloseButton.SetActive(true);
		} else {
			CloseButton.SetActive(false);
		}
	}

	private IEnumerator LoadBackground()
	{
		// Builds the full URL from the CDN base plus the relative path. It replaces %lang% with
		// the system language enum name, such as English.
		string url = (Bootstrap.CDNUrl + notificationData.BackgroundUrl).Replace("%lang%", Application.systemLanguage.ToString());

		GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, LoadBackgroundCallback);

		// Waits only one frame after starting the request. The texture arrives later through
		// LoadBackgroundCallback.
		yield return null;	
	}
	
	private void LoadBackgroundCallback(Texture2D callbackTexture) {

		// The background becomes visible only once its texture has loaded. A null texture closes
		// the popup. The sprite covers the whole texture and has a centered pivot.
		if (callbackTexture != null) {
			BackgroundTexture.sprite = Sprite.Create(callbackTexture, new Rect (0, 0, (float)callbackTexture.width, (float)callbackTexture.height), new Vector2 (0.5f, 0.5f));
			Background.SetActive(true);
		} else {
            CloseInstant();
		}
	}

	private IEnumerator LoadButton()
	{
		string url = (Bootstrap.CDNUrl + notificationData.ButtonUrl).Replace("%lang%", Application.systemLanguage.ToString());
		
		GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, LoadButtonCallback);
		
		yield return null;	
	}
	
	private void LoadButtonCallback(Texture2D callbackTexture) {
		// Works like the background callback, but a loaded button image does not change whether
		// Background is visible.
		if (callbackTexture != null) {
			ButtonTexture.sprite = Sprite.Create(callbackTexture, new Rect (0, 0, (float)callbackTexture.width, (float)callbackTexture.height), new Vector2 (0.5f, 0.5f));
		} else {
			CloseInstant();
		}
	}
}
