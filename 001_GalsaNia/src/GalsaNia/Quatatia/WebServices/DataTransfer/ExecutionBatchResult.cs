/*
 * Holds the result of one action from an executed batch, read with Newtonsoft.Json. The "card" and
 * "cards" fields arrive as raw tokens and are parsed in write-only setters, where an empty JSON
 * array "[]" means nothing was sent and leaves the typed properties unset. The "cards" setter
 * reads action at the moment it runs, so action must already be assigned when that token is read;
 * for useBulldozer the list goes into addedCards, otherwise into resultCards.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using Galsania.Assets.Quatatia.Modules.Items.Products;
using Galsania.Quatatia.Modules.Bulldozer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.WebServices.DataTransfer
{
	public class BatchResultInstance
	{
		public int Id { get; set; }
	}

	public class ExecutionBatchResult
	{
		public string action { get; set; }
		public bool success { get; set; }

		public VOCard ResultCard { get; set; }

		[JsonProperty("card")]
		public JToken UnparsedCard { set {
				// Any token other than an empty array is turned back into text and parsed through
				// the shared converter.
				if (value.ToString() != "[]") {
					ResultCard = RemoteServices.Converter.DeserializeObject<VOCard>( value.ToString() );
				}
			} }

		public List<VOCard> resultCards { get; set; }
		public List<VOCardAmountAdded> addedCards { get; set; }

		[JsonProperty("cards")]
		public JToken UnparsedCards { 
			set {
				// A null token is skipped as well as an empty array.
				if (value != null && value.ToString() != "[]") {
					//PYTHON: broken backward compatibility, use addedCards on JSON with useBulldozer
					if (action == "useBulldozer")
					{
						addedCards = RemoteServices.Converter.DeserializeObject<List<VOCardAmountAdded>>(value.ToString());
					}
					else
					{
						resultCards  = RemoteServices.Converter.DeserializeObject<List<VOCard>>(value.ToString());
					}
				}
			} 
		}

		public CardAmountResponse card_amount;

		public ReceivedXp granted_xp { get; set; }
		public BalanceChange balance  { get; set; }

		public List<VODroppedResource> dropped_resources { get; set; }
		public VONPC npc { get; set; }

		public int BalanceGain        { get; set; }
		public int BalancePremiumGain { get; set; }

		[JsonProperty("reason")]
		public string FailureReason { get; set; }

		public List<BatchResultInstance> Instances { get; set; }

		[JsonProperty("rewards")]
		public RewardDataResponse RewardData;
		public VOReward[] Rewards;

		public JToken data    { get; set; }
		public JToken objects { get; set; }
	}
}
