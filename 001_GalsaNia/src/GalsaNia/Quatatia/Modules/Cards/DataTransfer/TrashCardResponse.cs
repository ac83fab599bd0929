/*
 * TrashCardResponse carries the reply to trashCard. CardAmountResponse maps a JSON card_id and
 * count pair onto a card id and an amount.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
    public class TrashCardResponse
    {
        public VOCard Card{ get; set; }
        public bool Success { get; set; }
    }

    public class CardAmountResponse{

		[Newtonsoft.Json.JsonProperty("card_id")]
		public int CardId {get; set;}
		
		[Newtonsoft.Json.JsonProperty("count")]
		public int Count {get; set;}
    }
}
