/*
 * Shows a backend news item with a background image, a headline, a body, optional card art and an
 * OK or payment button. ProcessData stores the data and the NewsManager. LateInit then runs
 * BuildContent, which sets the background, texts and card view and repositions the body after a
 * few frames. Close reports the notification id as fetched before closing, and both OnClose and
 * OnOkay go through it. CloseInstant and the CloseCurrentPopupMessage path close without reporting
 * the id.
 */
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;

public class NewsPopup : AbstractNotification<NewsNotificationData>
{
	/// <summary>
	/// Title and body are wrapped in this tag pair so they render as black rich text.
	/// </summary>
	private const string CloseColorTag = "</color>";
	private const string DefaultColorTag = "<color=black>";

	public SetAnimatorUI Animator;
	public CardImage CardImage;
	public GameObject Background;
	public Image BackgroundTexture;
	public Text BodyText;
	public Text ButtonText;
	public GameObject CloseButton;
	/// <summary>
	/// Used when the data has no background path or when the download fails.
	/// </summary>
	public Texture2D DefaultBackground;
	public Text HeadlineText;
	public GameObject PreviewGameObject;

	#region Fields

	private NewsManager manager;

	private NewsNotificationData notificationData;

	#endregion

	public override void Close(){
		//inform server stats that popup has been closed
		this.manager.MessageFetched(notificationData.NotificationId);
		base.Close ();
	}

	#region Event handler

	public void CloseInstant()
	{
		// Closes without reporting the id as fetched.
		if (_onClose != null) {
			_onClose (this);
		}

		Manager.CloseCurrentPopup ();

		Background.SetActive (false);
	}

	public void OnClose()
	{
		Close();
	}

	public	void OnOkay(){
		// The popup closes first; the payment screen then opens if the news had a payment_url.
		Close();
		if(notificationData.OpenPayment)
		{
			PaymentController.Instance.Open();
		}
	}

	/// <summary>
	/// Left empty so the buttons from the config are not built. OnOkay and OnClose handle the
	/// actions.
	/// </summary>
	protected override void AddButton (NotificationButton buttonInfo)
	{
		//just to override the default behaviour when adding the button
	}

	protected override void OnCloseMessage(CloseCurrentPopupMessage msg)
	{
		Manager.CloseCurrentPopup();
		Background.SetActive(false);
	}

	#endregion

	protected override void ProcessData (NewsNotificationData data)
	{
		manager = ServiceLocator.Instance.GetService<NewsManager>();
		notificationData = data;
	}
	
	protected override void LateInit ()
	{
		base.LateInit ();
		
		StartCoroutine(BuildContent());
	}
	
	private IEnumerator BuildContent()
	{
		if(!string.IsNullOrEmpty(notificationData.BackgroundUrl))
		{
			// Only starts the download and waits one frame. The background appears when
			// LoadBackgroundCallback runs.
			yield return StartCoroutine(LoadBackground());
		}
		else
		{
			BackgroundTexture.sprite = Sprite.Create(DefaultBackground, new Rect (0, 0, (float)DefaultBackground.width, (float)DefaultBackground.height), new Vector2 (0.5f, 0.5f));
			Background.SetActive(true);
		}
		
		if(notificationData.ShowCloseButton) {
			CloseButton.SetActive(true);
		} else {
			CloseButton.SetActive(false);
		}
		
		HeadlineText.text = DefaultColorTag + notificationData.Title + CloseColorTag;
		BodyText.text = DefaultColorTag + notificationData.Content + CloseColorTag;

		if (notificationData.OpenPayment) {
			ButtonText.text = Loca.Get ("alert_button_payment"); 
		} else {
			ButtonText.text = Loca.Get("alert_button_ok");
		}

		// Three end-of-frame waits come before the body rect's height is read, so the layout has
		// updated for the text set above.
		for(int i = 0; i < 3; i++)
			yield return new WaitForEndOfFrame();

		RectTransform rct = (RectTransform)BodyText.gameObject.transform;
		// Moves the body down by half its height: a height of 200 puts its y at -100. x and z are
		// unchanged.
		rct.anchoredPosition3D = new Vector3 (rct.anchoredPosition3D.x, -rct.rect.height / 2, rct.anchoredPosition3D.z);

		// A positive CardId shows the card. Animals and NPCs use the animated view, and every
		// other type uses the static image; with no card both views are hidden.
		if(notificationData.CardId > 0) {
			ICard card = _serviceLocator.GetService<ICardManager>().GetCard(notificationData.CardId);
			if(card.type == CardType.Animal || card.type == CardType.Npc)
			{
				Animator.gameObject.SetActive(true);
				CardImage.gameObject.SetActive(false);
				
				Animator.Card = card;
			}
			else
			{
				Animator.gameObject.SetActive(false);
				CardImage.gameObject.SetActive(true);
				
				CardImage.Card = card;
			}
		}
		else {
			Animator.gameObject.SetActive(false);
			CardImage.gameObject.SetActive(false);
		}

	}

	private IEnumerator LoadBackground()
	{
		// No %lang% replacement is applied to this path.
		string url = Bootstrap.CDNUrl + notificationData.BackgroundUrl;
		
		GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, LoadBackgroundCallback);

		yield return null;	
	}
	
	private void LoadBackgroundCallback(Texture2D callbackTexture) {

		// A null texture falls back to DefaultBackground, and the background is shown in either
		// case.
		if (callbackTexture != null) {
			BackgroundTexture.sprite = Sprite.Create(callbackTexture, new Rect (0, 0, (float)callbackTexture.width, (float)callbackTexture.height), new Vector2 (0.5f, 0.5f));
		} else {
			BackgroundTexture.sprite = Sprite.Create(DefaultBackground, new Rect (0, 0, (float)DefaultBackground.width, (float)DefaultBackground.height), new Vector2 (0.5f, 0.5f));
		}

		Background.SetActive(true);
	}
}
