/*
 * Displays one calendar entry inside a CalendarEventPopup. SetGraphics stores the owning popup and
 * starts loading the entry's picture from the CDN. Setup then binds a VOCalendarEntry, sets the
 * label text and colour, sizes the collider and hides entries that are already open. SetGraphics
 * must run before Setup, because Setup reads the popup's calendar. Clicks go to the popup only for
 * openable, active entries, and PlayOpenEffect and OnTweenFinished run the opening animation.
 */
using System.Collections;

using GalsaNia.Quatatia.Services;

using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

public class CalendarEventEntry : MonoBehaviour {
	public Image ActiveBackgroundSprite;
	public Button Button;
	public Image Image;
	public Text Label;
	public Image LabelBackground;
	public Text LowerLabel;
	public GameObject Particles;

	private CalendarEventPopup baseCalendar;
	private bool isInactive;
	private int index;

	public VOCalendarEntry EntryData { get; private set; }

	/// <summary>
	/// Setting this hides both background images whether the value is true or false; the value only
	/// decides whether the button is interactable.
	/// </summary>
	public bool Inactive {
		get { return isInactive; }
		set {
			isInactive = value;
			LabelBackground.gameObject.SetActive(false);
			ActiveBackgroundSprite.gameObject.SetActive(false);
			Button.interactable = !value;
		}
	}

	public void OnClick() {
		if (EntryData.CurrentOpenState == VOCalendarEntry.OpenState.Openable && !Inactive) {
			baseCalendar.OnClick(this);
		}
	}

	public void OnTweenFinished() {
		gameObject.SetActive(false);
	}

	public void PlayOpenEffect() {
		GetComponent<BoxCollider>().enabled = false;
		Particles.SetActive(true);
		Particles.GetComponent<ParticleSystem>().Play();
	}

	public void SetGraphics(int index, string skin, CalendarEventPopup basePopup) {
		baseCalendar = basePopup;

		StartCoroutine(SetGraphicsAssync(skin, index));
	}

	public void Setup(VOCalendarEntry entry) {
		EntryData = entry;
		string labelLoca = "calendar_event_entry_" + baseCalendar.Calendar.Name + "_" + entry.Name;
		string labelTextString = Loca.Has(labelLoca) ? Loca.Get(labelLoca) : entry.Name;
		// Only the first two space-separated words are shown, so "Lucky Star Day" gives Label
		// "Lucky" and LowerLabel "Star".
		string[] splitLabel = labelTextString.Split(' ');
		Label.text = splitLabel[0];
		LowerLabel.text = (splitLabel.Length > 1) ? splitLabel[1] : string.Empty;


		Color color;
		try {
			if (EntryData.CurrentState == VOCalendarEntry.State.OpenableForPremium) {
				ColorUtility.TryParseHtmlString(Loca.Get("calendar_event_" + baseCalendar.Calendar.Skin + "_expired_text_color"),
					out color);
			}
			else {
				ColorUtility.TryParseHtmlString(Loca.Get("calendar_event_" + baseCalendar.Calendar.Skin + "_normal_text_color"),
					out color);
			}
		}
		catch (System.Exception) {
			color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		Label.color = color;
		LowerLabel.color = color;

		// The label and collider sit at the image's centre, offset right and down from the origin;
		// a 200×100 image gives (100, -50, 0).
		Label.transform.localPosition = new Vector3(Image.preferredWidth / 2.0f, -Image.preferredHeight / 2.0f, 0.0f);
		name = labelTextString;

		GetComponent<BoxCollider>().center = new Vector3(Image.preferredWidth / 2.0f, -Image.preferredHeight / 2.0f, 0.0f);
		GetComponent<BoxCollider>().size = new Vector3(Image.preferredWidth, Image.preferredHeight, 0.0f);

		ActiveBackgroundSprite.gameObject.SetActive(entry.CurrentState == VOCalendarEntry.State.Default && entry.CurrentOpenState == VOCalendarEntry.OpenState.Openable);

		Particles.SetActive(false);
		// Entries that are already open stay hidden.
		if (entry.CurrentOpenState == VOCalendarEntry.OpenState.Open) {
			gameObject.SetActive(false);
		}
	}

	private void Callback(Texture2D texture2D) {
	}

	private IEnumerator SetGraphicsAssync(string skin, int index) {
		this.index = index;
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(
			Bootstrap.CDNUrl + "images/calendar/" + skin + "/" + (index + 1) + ".png", Callback);
		yield return null;

	}
}
