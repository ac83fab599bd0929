/*
 * A paid request to complete one friend's jobs, mirroring the all-friends request but carrying
 * FriendUserId to the payment service. The validate step is skipped, a fixed confirmation popup is
 * shown, and PerformPurchase checks providers and balance before calling CompleteFriendJobs with
 * the base class's result and fault handlers.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
	public class CompleteFriendJobsRequest : GalsaNia.Quatatia.Payment.Requests.BasePaymentRequest<FriendsPaymentService, CompleteFriendJobsResponse>
	{
		public CompleteFriendJobsRequest (int friendUserId, GalsaNia.Quatatia.Payment.IPrice price, FriendsPaymentService paymentService) : base(price, 1, paymentService)
		{
			FriendUserId = friendUserId;
			_skipValidateStep = true;
		}

		public int FriendUserId { get; private set; }

		protected override void OnValidatePriceSuccess ()
		{
			ShowConfirmationPopup (Services.Loca.Get ("purchase_complete_friend_jobs_title"), Services.Loca.Get ("purchase_complete_friend_jobs_content"), "icon_star");
		}

		protected override void PerformPurchase ()
		{
			if (UserLevel == null || Balance == null) {
				OnFail (GalsaNia.Quatatia.Payment.Requests.PaymentFailure.Invalid);
				throw new Exception ("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			if (!Balance.Balance.IsSufficient (_selectedPrice)) {
				// The local balance check makes an unaffordable purchase fail without contacting
				// the server.
				OnFail (_selectedPrice.Currency == GalsaNia.Quatatia.Payment.Currency.Default ? GalsaNia.Quatatia.Payment.Requests.PaymentFailure.Balance : GalsaNia.Quatatia.Payment.Requests.PaymentFailure.BalancePremium);
				return;
			}

			Service.CompleteFriendJobs (FriendUserId, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess (CompleteFriendJobsResponse response)
		{
			// Adds nothing beyond the base success handling.
			base.OnPerformPurchaseSuccess (response);
		}
	}
}
