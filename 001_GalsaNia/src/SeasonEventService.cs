/*
 * Issues requests to the remote "seasonalEvents" service: season events and their progress, buying
 * event cards, the shop day event, reward redemption and calendar events. Each call object is
 * bound to one remote method name and to the type its JSON response is read as. Each public method
 * creates a web message, prepares it with the call's arguments in a fixed order, and queues it on
 * RemoteServices.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Payment;

public class SeasonEventService : BaseService
{
	/// <summary>
	/// Call objects are created in the constructor. Each typed argument is the shape its response
	/// is parsed into.
	/// </summary>
	public UpJsonCall<BuyEventCardResponse> buySeasonalEvent;

	public UpJsonCall<VOSeasonEvent> getSeasonalEventProgress;

	public UpJsonCall<List<VOSeasonEvent>> getSeasonalEvents;

	public readonly UpJsonCall<VOBlackFriday> getShopDayEvent;

	public readonly UpJsonCall<JToken> redeemReward;

	public readonly UpJsonCall<List<VOCalendarEvent>> getCalendarEvents;

	public readonly UpJsonCall<VOOpenCalendarEntryResponse> openCalendarEntry;

	/// <summary>
	/// The string given to each call must match the remote method name.
	/// </summary>
	public SeasonEventService(IRemoteServices remoting) : base(remoting, "seasonalEvents")
	{
		getSeasonalEvents = new UpJsonCall<List<VOSeasonEvent>>(this, "getSeasonalEvents");
		getSeasonalEventProgress = new UpJsonCall<VOSeasonEvent>(this, "getSeasonalEventProgress");
		buySeasonalEvent = new UpJsonCall<BuyEventCardResponse>(this, "buySeasonalEvent");
		getShopDayEvent = new UpJsonCall<VOBlackFriday>(this, "getShopDayEvent");
		redeemReward = new UpJsonCall<JToken>(this, "redeemReward");
		getCalendarEvents = new UpJsonCall<List<VOCalendarEvent>>(this, "getCalendarEvents");
		openCalendarEntry = new UpJsonCall<VOOpenCalendarEntryResponse>(this, "openCalendarEntry");
	}

	/// <summary>
	/// Arguments are sent positionally, card id first, then amount.
	/// </summary>
	public void BuySeasonalEvent(int cardId, int amount)
	{
		WebMessage webMessage = RemoteServices.CreateMessage();
		buySeasonalEvent.PrepareMessage(webMessage, new object[]
		{
			cardId,
			amount
		});
		RemoteServices.QueueMessage(buySeasonalEvent, webMessage);
	}

	public void GetSeasonalEventProgress()
	{
		WebMessage webMessage = RemoteServices.CreateMessage();
		// Calls without parameters still pass an empty argument array.
		getSeasonalEventProgress.PrepareMessage(webMessage, new object[0]);
		RemoteServices.QueueMessage(getSeasonalEventProgress, webMessage);
	}

	public void GetSeasonalEvents()
	{
		WebMessage webMessage = RemoteServices.CreateMessage();
		getSeasonalEvents.PrepareMessage(webMessage, new object[0]);
		RemoteServices.QueueMessage(getSeasonalEvents, webMessage);
	}

	public void GetShopDayEvent()
	{
		WebMessage webMessage = RemoteServices.CreateMessage();
		getShopDayEvent.PrepareMessage(webMessage, new object[0]);
		RemoteServices.QueueMessage(getShopDayEvent, webMessage);
	}

	/// <summary>
	/// Sends the event id, then the currency target of the reward.
	/// </summary>
	public void RedeemReward(int eventId, int currencyTarget)
	{
		WebMessage webMessage = RemoteServices.CreateMessage();
		redeemReward.PrepareMessage(webMessage, new object[]
		{
			eventId,
			currencyTarget
		});
		RemoteServices.QueueMessage(redeemReward, webMessage);
	}

	public void GetCalendarEvents()
	{
		var webMessage = RemoteServices.CreateMessage();
		getCalendarEvents.PrepareMessage(webMessage, new object[0]);
		RemoteServices.QueueMessage(getCalendarEvents, webMessage);
	}
	/// <summary>
	/// Sends the entry id, then whether the price was used.
	/// </summary>
	public void OpenCalendarEntry(int entryId, bool priceUsed)
	{
		var webMessage = RemoteServices.CreateMessage();
		openCalendarEntry.PrepareMessage(webMessage, new object[] { entryId, priceUsed });
		RemoteServices.QueueMessage(openCalendarEntry, webMessage);
	}
}
