/*
 * A paid request to complete all friends' jobs at once: it skips the validate step, shows a
 * confirmation popup with the friend count, and on purchase checks providers and balance before
 * calling the payment service with the base class's result and fault handlers.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
	public class CompleteAllFriendJobsRequest : GalsaNia.Quatatia.Payment.Requests.BasePaymentRequest<FriendsPaymentService, CompleteAllFriendJobsResponse>
	{
		private int _friendCount;

		public CompleteAllFriendJobsRequest (int friendCount, GalsaNia.Quatatia.Payment.IPrice price, FriendsPaymentService paymentService) :
            base(price, 1, paymentService)
            {
			_friendCount = friendCount;

			_skipValidateStep = true;
		}

		protected override void OnValidatePriceSuccess ()
		{
			ShowConfirmationPopup (Services.Loca.Get ("purchase_complete_all_friend_jobs_title"), Services.Loca.Get ("purchase_complete_all_friend_jobs_content", "count", _friendCount + string.Empty), "icon_star_left");
		}

		protected override void PerformPurchase ()
		{
			if (UserLevel == null || Balance == null) {
				OnFail (GalsaNia.Quatatia.Payment.Requests.PaymentFailure.Invalid);
				// OnFail runs before the throw, so the failure is reported even though the
				// exception then stops the purchase.
				throw new System.Exception ("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			if (!Balance.Balance.IsSufficient (_selectedPrice)) {
				// Balance is checked locally; a shortfall fails as Balance for the default
				// currency and BalancePremium otherwise, without a server call.
				OnFail (_selectedPrice.Currency == GalsaNia.Quatatia.Payment.Currency.Default ? GalsaNia.Quatatia.Payment.Requests.PaymentFailure.Balance : GalsaNia.Quatatia.Payment.Requests.PaymentFailure.BalancePremium);
				return;
			}

			Service.CompleteAllFriendJobs (OnPerformPurchaseResult, OnPerformPurchaseFault);
		}
	}
}
