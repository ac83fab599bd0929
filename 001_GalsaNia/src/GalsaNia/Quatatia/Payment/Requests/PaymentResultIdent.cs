/*
 * Tells whether a payment succeeded or faulted; Success is the default zero value.
 */
namespace GalsaNia.Quatatia.Payment.Requests
{ 
   public enum PaymentResultIdent 
   {   
      Success,   
      Fault 
   }
}
