/*
 * Pays to end a trade slot's cooldown. The slot id is kept from construction until PerformPurchase
 * sends it to the trade payment service's slot acceleration call.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;

public class FinishTradeslotCooldownRequest : BasePaymentRequest<TradePaymentService, FinishTradeslotCooldownResponse>
{
	int slotId;

	/// <summary>
	/// Initializes a new instance of the <see cref="FinishTradeslotCooldownRequest"/> class.
	/// </summary>
	public FinishTradeslotCooldownRequest (IPrice price, int id, TradePaymentService paymentService) : base (price, 1, paymentService)
	{
		slotId = id;
	}
	
	
	#region implemented abstract members of BasePaymentRequest
	
	protected override void PerformPurchase ()
	{
		// Result and fault are passed back through the base class callbacks, so the base request
		// settles the payment outcome.
		Service.AccelerateTradeSlot(slotId, OnPerformPurchaseResult, OnPerformPurchaseFault);
	}
	#endregion
}
