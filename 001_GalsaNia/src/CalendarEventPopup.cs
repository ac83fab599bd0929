/*
 * Shows a calendar of doors for the current season event and lets the player open them, either
 * free or for a price. ProcessData rebuilds one door object per calendar entry plus one extra, and
 * each door reports back through EntryInitialized. Once every index has reported, Layout places
 * the doors in rows and loads the skin art, and Setup hands the sorted entry data to the doors
 * that stayed active. A click goes through OnClick and, for paid doors, through the confirm popup,
 * before OnOpenConfirmed asks SeasonEventManager to open the entry. OpenInProgress blocks further
 * clicks and closing until CloseRewardPopup clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class CalendarEventPopup : AbstractNotification<StandardNotificationData> {
	/// <summary>
	/// Row width limit for Layout, in the same units as the doors' preferred sizes.
	/// </summary>
	private const int MaxWidth = 2040;
	public VOCalendarEvent Calendar { get; private set; }
	public GameObject LoadingSprite;
	public GameObject ConfirmPopup;
	public Text ConfirmPopupText;
	public GameObject DoorBasePrefab;
	public GameObject DoorsBase;
	public PriceDisplayConfig PriceDisplay;
	public Image RewardBoosterSprite;
	public CardViewModel RewardCardImage;
	public Image RewardMoneySprite;
	public GameObject RewardPopup;
	public Text RewardPopupText;
	/// <summary>
	/// Door components created by ProcessData, in creation order; the position in this list is the
	/// index passed to SetGraphics.
	/// </summary>
	private List<CalendarEventEntry> entries;
	public Image BackgroundImageTexture;

	/// <summary>
	/// Close is ignored while a door is opening, so the popup stays up until CloseRewardPopup
	/// clears OpenInProgress.
	/// </summary>
	public override void Close() {
		if(OpenInProgress) {
			return;
		}
		base.Close();
	}

	public void CloseRewardPopup() {
		this.RewardPopup.SetActive(false);
		OpenInProgress = false;
	}

	/// <summary>
	/// Indices of doors that have not reported in yet. ProcessData fills it with 0 to
	/// Entries.Count, and EntryInitialized empties it.
	/// </summary>
	private List<int> initElements;

	/// <summary>
	/// Layout and Setup run on every call that finds the list empty, starting with the call that
	/// removes the last index. Layout reads each door's image sizes, which is why it waits for all
	/// doors.
	/// </summary>
	public void EntryInitialized(int index) {
		initElements.Remove(index);
		if(initElements.Count != 0) {
			return;
		}
		Layout();
		Setup();
	}

	public Image LowerLeftConfirmDekoTexture;
	public Image LowerRightConfirmDekoTexture;
	public Image UpperRewardDekoTexture;
	public Image LowerLeftRewardDekoTexture;
	public Image LowerRightRewardDekoTexture;

	private bool OpenInProgress;

	private CalendarEventEntry selectedEntry;

	/// <summary>
	/// Default doors open at once, with no confirmation. OpenableForPremium doors show the confirm
	/// popup with the price text, and OnOpenConfirmed or OnOpenCanceled continues from there. Any
	/// other state does nothing.
	/// </summary>
	public void OnClick(CalendarEventEntry entry) {
		if(OpenInProgress) {
			return;
		}
		selectedEntry = entry;
		if(selectedEntry.EntryData.CurrentState == VOCalendarEntry.State.Default) {
			OnOpenConfirmed();
		} else if(selectedEntry.EntryData.CurrentState == VOCalendarEntry.State.OpenableForPremium) {
			PriceDisplay.Price = this.selectedEntry.EntryData.OpenPrice;
			// Builds the localized name key: calendar X and entry Y give calendar_event_entry_X_Y.
			// The raw entry name is used when the key has no translation.
			String entryKey = "calendar_event_entry_" + Calendar.Name + "_" + this.selectedEntry.EntryData.Name;
			ConfirmPopupText.text = Loca.Get("calendar_event_purchase_premium_later_text")
				.Replace("$name", Loca.Has(entryKey) ? Loca.Get(entryKey) : this.selectedEntry.EntryData.Name)
				.Replace("$price", this.selectedEntry.EntryData.OpenPrice.Price.ToString())
				.Replace("$currency", this.selectedEntry.EntryData.OpenPrice.Currency == Currency.Premium ? Loca.Get("currency_premium") : Loca.Get("currency_default"));
			ConfirmPopup.SetActive(true);
		}
	}

	public void OnOpenCanceled() {
		this.ConfirmPopup.SetActive(false);
	}

	/// <summary>
	/// A null OpenPrice means a free door; otherwise the balance check decides, and a failed check
	/// closes the popup. Both opening branches mark the entry Open and play its effect before the
	/// manager call, passing true for a paid open.
	/// </summary>
	public void OnOpenConfirmed() {
		this.ConfirmPopup.SetActive(false);
		if(selectedEntry.EntryData.OpenPrice == null) {
			OpenInProgress = true;
			selectedEntry.EntryData.CurrentOpenState = VOCalendarEntry.OpenState.Open;
			selectedEntry.PlayOpenEffect();
			CheckInactiveDoors();
			ServiceLocator.Instance.GetService<SeasonEventManager>().OpenCalendarEntry(selectedEntry, false, this);
		} else if(ServiceLocator.Instance.GetService<IBalanceProvider>().Balance.IsSufficientCheckWithPopup(this.selectedEntry.EntryData.OpenPrice)) {
			OpenInProgress = true;
			selectedEntry.EntryData.CurrentOpenState = VOCalendarEntry.OpenState.Open;
			selectedEntry.PlayOpenEffect();
			CheckInactiveDoors();
			ServiceLocator.Instance.GetService<SeasonEventManager>().OpenCalendarEntry(selectedEntry, true, this);
		} else {
			Close();
		}
	}

	/// <summary>
	/// Counts active doors whose data is still Openable or Closed. Only when none remain are the
	/// inactive doors hidden.
	/// </summary>
	private void CheckInactiveDoors() {
		int unopenedCount = entries.Count(each => (!each.Inactive && each.EntryData != null && (each.EntryData.CurrentOpenState == VOCalendarEntry.OpenState.Openable || each.EntryData.CurrentOpenState == VOCalendarEntry.OpenState.Closed)));
		if(unopenedCount > 0) {
			return;
		}
		var inactiveDoors = entries.Where(entry => entry.Inactive);
		foreach(CalendarEventEntry each in inactiveDoors) {
			each.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the calendar from scratch: it destroys the old doors, creates Entries.Count + 1 new
	/// ones under DoorsBase, and shows the loading sprite until Layout runs. When Layout marks one
	/// door inactive, the active doors match the entries one to one for Setup.
	/// </summary>
	protected override void ProcessData(StandardNotificationData data) {
		Calendar = ServiceLocator.Instance.GetService<SeasonEventManager>().CurrentCalendar as VOCalendarEvent;
		if(entries == null) {
			this.entries = new List<CalendarEventEntry>();
		}
		ConfirmPopup.SetActive(false);
		RewardPopup.SetActive(false);
		LoadingSprite.SetActive(true);

		for(int i = 0; i < this.entries.Count; i++) {
			Destroy(entries[i].gameObject);
		}
		entries.Clear();

		initElements = new List<int>();
		for(int i = 0; i < Calendar.Entries.Count + 1; i++) {
			initElements.Add(i);
			GameObject prefab = Instantiate(this.DoorBasePrefab) as GameObject;
			prefab.transform.parent = this.DoorsBase.transform;
			// Resets the scale after reparenting, so the door keeps its prefab size under
			// DoorsBase.
			prefab.transform.localScale = Vector3.one;
			entries.Add(prefab.GetComponent<CalendarEventEntry>());
		}

		for(int i = 0; i < entries.Count; i++) {
			entries[i].GetComponent<CalendarEventEntry>().SetGraphics(i, Calendar.Skin, this);
		}

		CheckInactiveDoors();
	}

	/// <summary>
	/// Places doors left to right from (0,0), moving down by negative y for each new row. A row
	/// breaks when the running width plus the next door's preferred height exceeds MaxWidth. On the
	/// first break only, while curHeight is still 0, the last door of that row is marked inactive.
	/// Example with doors 300 wide and high: doors 0 to 5 sit at x 0 to 1500, and door 6 would
	/// reach 2100 &gt; 2040, so door 5 turns inactive and door 6 starts at (0, -300).
	/// </summary>
	private void Layout() {
		float curWidth = 0;
		float curHeight = 0;
		for(int i = 0; i < entries.Count; i++) {
			if((i > 0) && (i > 0) && ((curWidth + entries[i].Image.preferredHeight) > MaxWidth)) {
				if(Math.Abs(curHeight) < 0.01f) {
					entries[i - 1].Inactive = true;
				}
				curWidth = 0;
				curHeight = curHeight + entries[i - 1].Image.preferredHeight;
			}
			entries[i].transform.localPosition = new Vector3(curWidth, -curHeight, 0);
			curWidth = curWidth + entries[i].Image.preferredWidth;
		}
		// Requests the four skin images from the CDN. The loading sprite is hidden right after the
		// requests, without waiting for the callbacks.
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + ServiceLocator.Instance.GetService<SeasonEventManager>().CurrentCalendar.Skin + "/background.png", Callback);
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + ServiceLocator.Instance.GetService<SeasonEventManager>().CurrentCalendar.Skin + "/upper.png", CallbackUpper);
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + ServiceLocator.Instance.GetService<SeasonEventManager>().CurrentCalendar.Skin + "/lowerleft.png", CallbackLowerLeft);
		ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + ServiceLocator.Instance.GetService<SeasonEventManager>().CurrentCalendar.Skin + "/lowerright.png", CallbackLowerRight);
		LoadingSprite.SetActive(false);
	}

	/// <summary>
	/// Each callback makes a sprite over the whole texture with a centered pivot.
	/// </summary>
	private void CallbackUpper(Texture2D texture2D) {
		UpperRewardDekoTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// The lower corner art is shared by the reward popup and the confirm popup.
	/// </summary>
	private void CallbackLowerLeft(Texture2D texture2D) {
		LowerLeftRewardDekoTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
		LowerLeftConfirmDekoTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
	}

	private void CallbackLowerRight(Texture2D texture2D) {
		LowerRightRewardDekoTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
		LowerRightConfirmDekoTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
	}

	private void Callback(Texture2D texture2D) {
		BackgroundImageTexture.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Sorts the calendar's own entry list in place (the same List object Calendar holds) by row,
	/// then by column. The entries then go in that order to the active doors; inactive doors are
	/// skipped without using up an entry.
	/// </summary>
	private void Setup() {
		List<VOCalendarEntry> sortedEntries = Calendar.Entries;
		sortedEntries.Sort(new EntryComparer());

		int idx = 0;
		for(int i = 0; i < entries.Count; i++) {
			if(entries[i].Inactive) {
				continue;
			}
			entries[i].Setup(sortedEntries[idx]);
			idx++;
		}
	}

	/// <summary>
	/// Reads selectedEntry, so it must follow a click that set it. Showing the reward popup leaves
	/// OpenInProgress set until CloseRewardPopup.
	/// </summary>
	public void SetupReward(VOSeasonEventReward reward) {
		String entryKey = "calendar_event_entry_" + Calendar.Name + "_" + selectedEntry.EntryData.Name;
		RewardPopupText.text = Loca.Get("popup_calendar_door_opened_text").Replace("$door", Loca.Has(entryKey) ? Loca.Get(entryKey) : selectedEntry.EntryData.Name);
		RewardPopup.SetActive(true);
	}

	/// <summary>
	/// Orders entries top row first by PositionY, then by PositionX; a null entry sorts before any
	/// other.
	/// </summary>
	public class EntryComparer: IComparer<VOCalendarEntry> {
		public int Compare(VOCalendarEntry a, VOCalendarEntry b) {
			if(a == null) {
				return -1;
			}
			if(b == null) {
				return 1;
			}

			if((a.PositionY < b.PositionY)) {
				return -1;
			}
			if((a.PositionY > b.PositionY)) {
				return 1;
			}
			if((a.PositionX < b.PositionX)) {
				return -1;
			}
			if((a.PositionX > b.PositionX)) {
				return 1;
			}
			return 0;
		}
	}
}
