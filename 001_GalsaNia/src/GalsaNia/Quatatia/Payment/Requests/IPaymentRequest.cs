namespace GalsaNia.Quatatia.Payment.Requests
{ 
/// <summary>
/// Setters let the caller inject the level, balance and bus providers before calling Execute, which
/// fills Response.
/// </summary>
public interface IPaymentRequest<TResponse>
   where TResponse:PaymentResponse
   {
      Upgame.User.IUserLevelProvider UserLevel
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

      TResponse Response
      {
         get;
      }

      void Execute();
   }
}
