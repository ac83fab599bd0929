/*
 * Unity component holding the currently chosen offer filter. Because the field is public, Unity
 * serializes it and it can be set in the inspector; the component has no behaviour of its own.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using UnityEngine;
public class OfferFilterMethodComponent : MonoBehaviour
{
    public FilterMethods CurrentFilter;

    public enum FilterMethods
    {
        Offer, Request, FriendsOffer, FriendsRequest, All
    }
}
