/*
 * Keeps a currency label in step with the player's balance. Awake gets the message bus from the
 * service locator and subscribes to BalanceChanged, and OnDestroy disposes the subscription token.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class BalanceWidget : MonoBehaviour {
	public CurrencyLabel Current;

    private IMessageBus _eventBus;
    private MessageSubscriptionToken _balanceToken;
	
    private void Awake()
    {
        IServiceLocator services = ServiceLocator.Instance;
        _eventBus = services.GetService<IMessageBus>();
        _balanceToken = _eventBus.Subscribe<BalanceChanged>(OnBalanceChanged);
    }

    private void OnDestroy()
    {
        if (_balanceToken != null)
        {
            _balanceToken.Dispose();
        }
    }

    private void OnBalanceChanged(BalanceChanged changedBalance){
		// The first slot always shows the default currency and the second the premium currency,
		// both read from the new balance.
		Current.Price = new SimplePrice(changedBalance.NewBalance.GetBalance(Currency.Default), Currency.Default);
		Current.SecondPrice = new SimplePrice(changedBalance.NewBalance.GetBalance(Currency.Premium), Currency.Premium);

	}
}
