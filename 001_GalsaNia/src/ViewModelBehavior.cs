/*
 * Base Unity component for view models, driving subclass hooks through the component lifecycle.
 * Awake takes the global service locator, lets registerServices fetch the message bus, and calls
 * registerEvents only when a bus was found, then OnAwake. OnEnable runs Init and schedules
 * LateInit; OnDisable runs DeInit, which stops the timer, then disposes every token collected
 * through AddSubscribtionForCleanup. A repeating timer coroutine calls OnTimerTick, and ShowPopup
 * publishes a one-button notification on the bus.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using Logger = GalsaNia.Core.Utils.Logger;

public class ViewModelBehavior : MonoBehaviour, IViewModel
{
	protected IMessageBus _bus;

	protected IServiceLocator _serviceLocator;
	
	private List<MessageSubscriptionToken> _tokens;
	private float _timerInterval;
	
	public virtual void OnEnable()
	{
		this.Init();
		if (gameObject.activeSelf)
		{
			StartCoroutine(this.TriggerLateInit());
		}
		else
		{
			Logger.Log("Tried to start Coroutine but gameobject is not active: " + this.gameObject.name, LogLevel.Warning);
			this.TriggerLateInit();
		}
		
	}

	public virtual void OnAwake()
	{
	}
	
	protected virtual void Init()
	{
	}

	protected virtual void LateInit()
	{
	}
	
	protected virtual void DeInit()
	{
		this.StopTimer();
	}
	
	private void Awake()
	{
		this._serviceLocator = ServiceLocator.Instance;
		if (this._serviceLocator != null)
		{
			this.registerServices();
		} else
		{
			Logger.Log("No service locator found for:" + this.GetType().Name, LogLevel.Warning);
		}

		// _bus is only set by the base registerServices, so an override that skips the base call
		// leaves it null and registerEvents never runs.
		if (this._bus != null)
		{
			this.registerEvents();
		}
		else
		{
			Logger.Log("No bus system registered for " + this.GetType().Name, LogLevel.Warning);
		}
		
		this.OnAwake();
	}

	private IEnumerator TriggerLateInit()
	{
		// LateInit runs 0.4 seconds after OnEnable, so always after Init.
		yield return new WaitForSeconds(0.4f);
		this.LateInit();

	}
	
	private void OnDisable()
	{
		this.DeInit();
		
		// unsubscribe all
		if (this._tokens != null)
		{
			foreach (var token in this._tokens)
			{
				token.Dispose();
			}
			
			// Clearing after disposal keeps the next enable from disposing the same tokens again.
			this._tokens.Clear();
		}
	}

	protected void StartTimer(float seconds)
	{
		this._timerInterval = seconds;
		// Started by name so that StopCoroutine with the same string in StopTimer can stop it.
		StartCoroutine("TimerEvent");
	}

	protected void StopTimer()
	{
		StopCoroutine("TimerEvent");
	}
	
	protected virtual void OnTimerTick()
	{
	}

	private IEnumerator TimerEvent()
	{
		while (true)
		{
			// Ticks every interval until stopped, e.g. StartTimer(2) calls OnTimerTick at 2 s, 4
			// s, 6 s.
			yield return new WaitForSeconds(this._timerInterval);
			this.OnTimerTick();
		}
	}
	
	protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
	{
		if (this._tokens == null)
		{
			this._tokens = new List<MessageSubscriptionToken>();
		}

		this._tokens.Add(token);
	}

	protected virtual void registerServices()
	{
		this._bus = this._serviceLocator.GetService<IMessageBus>();
	}

	protected virtual void registerEvents()
	{
	}

	protected void ShowPopup(string text, string title = null, string icon = "error")
	{
		if (this._bus != null)
		{
			// A null title falls back to the localized general_error text; the single OK button
			// label is padded with three spaces on each side.
			var notificationtoken = new NotificationConfig(
				typeof (StandardNotification),
				new[]
				{
					new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")
				},
				new StandardNotificationData
				{
					Title = title == null ? Loca.Get("general_error") : title,
					Content = text,
					Icon = icon
				}
				);

			this._bus.Publish(new ShowPopupMessage(this, notificationtoken));
		}
	}
	
	public virtual string GetAdvisorText()
	{
		return "no advisor text defined";
	}

	protected void DebugLog(string text, bool clear = true)
	{

	}

}
