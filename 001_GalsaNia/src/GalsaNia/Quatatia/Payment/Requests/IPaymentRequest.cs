namespace GalsaNia.Quatatia.Payment.Requests
{ 
   /// <summary>
   /// A payment request without its response type, as the payment manager runs it: the level,
   /// balance and bus providers are set, then Execute is called.
   /// </summary>
   public interface IPaymentRequest
   {
      GalsaNia.Quatatia.User.IUserLevelProvider UserLevel
      {
         get;
         set;
      }

      IBalanceProvider Balance
      {
         get;
         set;
      }

      Core.Messages.IMessageBus Bus
      {
         get;
         set;
      }

      void Execute();
   }

/// <summary>
/// Setters let the caller inject the level, balance and bus providers before calling Execute, which
/// fills Response.
/// </summary>
public interface IPaymentRequest<TResponse> : IPaymentRequest
   where TResponse:PaymentResponse
   {
      TResponse Response
      {
         get;
      }
   }
}
