/*
 * Builds typed reward objects from server data, given either as a JSON token with type, value and
 * optional amount fields or as a colon-separated string. ParseReward picks the VOReward subclass
 * from the type name. Each kind reads its value its own way: an int for money-like rewards, a
 * VOCard for card rewards, a task list for user tasks and a product id for products. Unknown type
 * names throw NotImplementedException, and non-numeric values throw from Int32.Parse.
 */
using System;
using GalsaNia.Core.WebServices;
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Rewards {
	/// <summary>
	/// Represents a generic reward.
	/// </summary>
	public class VOReward {
		private static Dictionary<string,int> ReplacementDictionaryCARD;
		private static Dictionary<string,int> ReplacementDictionary;

		public RewardType Type { get; set; }
		public int Amount { get; set; }

		public override string ToString() {
			return "General Reward";
		}

		/// <summary>
		/// The accepted type names differ from the string overload: randomcard and randompart exist
		/// only here, and premium only there. card takes the id directly from value, randomcard
		/// takes it from value.id, and randompart fills a whole VOCard from the value object.
		/// </summary>
		public static VOReward ParseReward(JToken data) {
			string rewardType = data["type"].ToString();
			VOReward reward;
			switch(rewardType) {
			case "card":
				reward = new CardReward() {
						Type = RewardType.Card,
							Value = new VOCard() {Id = Int32.Parse(data["value"].ToString())}
				};
				break;
			case "randomcard":
				reward = new CardReward() {
						Type = RewardType.Card,
						Value = new VOCard() {Id = Int32.Parse(data["value"]["id"].ToString())}
					};
				break;
			case "storedmoney":
				reward = new IntReward() {Type = RewardType.StoredMoney, Value = Int32.Parse(data["value"].ToString())};
				break;
			case "usertask":
				reward = new UserTaskReward() {Type = RewardType.UserTask};
				// Turns the value back into compact JSON so the shared converter can read it as a
				// task list.
				IEnumerable<VOUserMiniTask> value = RemoteServices.Converter.DeserializeObject<IEnumerable<VOUserMiniTask>>(data["value"].ToString(Formatting.None));
				(reward as UserTaskReward).Value = value;
				break;
			case "randompart":
				VOCard card = new VOCard();
				RemoteServices.Converter.PopulateObject(card, data["value"].ToString(Formatting.None));
				reward = new CardReward() {Type = RewardType.RandomPart, Value = card};
				break;
			case "money":
				reward = new IntReward() {Type = RewardType.Money, Value = Int32.Parse(data["value"].ToString())};
				break;
			case "booster":
				reward = new IntReward() {Type = RewardType.Booster, Value = Int32.Parse(data["value"].ToString())};
				break;
			case "xp":
				reward = new IntReward() {Type = RewardType.Xp, Value = Int32.Parse(data["value"].ToString())};
				break;
			case "product":
				reward = new ProductReward() {Type = RewardType.Product, ProductId = Int32.Parse(data["value"].ToString())};
				break;
			default:
				throw new NotImplementedException("RewardType '" + rewardType + "' not implemented!");
			}
			// Amount is optional and stays 0 when the field is missing. For example, type money,
			// value 50 and amount 2 give an IntReward with Value 50 and Amount 2.
			if(data["amount"] != null) {
				reward.Amount = Int32.Parse(data["amount"].ToString());
			}
			return reward;
		}

		/// <summary>
		/// Expects type:value with an optional third amount field. card:12:3 gives card 12 with
		/// Amount 3, product:5 gives product 5 with Amount 1, and a card with no third field gets
		/// Amount 0. A missing second field throws IndexOutOfRangeException for every type except
		/// usertask, which reads nothing past the type.
		/// </summary>
		public static VOReward ParseReward(string data) {
			string[] dataArray = data.Split(':');
			string rewardType = dataArray[0];
			switch(rewardType) {
			case "money":
				return new IntReward() {Type = RewardType.Money, Value = Int32.Parse(dataArray[1])};
			case "premium":
				return new IntReward() {Type = RewardType.Premium, Value = Int32.Parse(dataArray[1])};
			case "booster":
				return new IntReward() {Type = RewardType.Booster, Value = Int32.Parse(dataArray[1])};
			case "card":
				return new CardReward() {
						Type = RewardType.Card,
							Value = new VOCard() {Id = Int32.Parse(dataArray[1])},
							Amount = dataArray.Length > 2 ? Int32.Parse(dataArray[2]) : 0
					};
			case "storedmoney":
				return new IntReward() {Type = RewardType.StoredMoney, Value = Int32.Parse(dataArray[1])};
			case "usertask":
				return new UserTaskReward() {Type = RewardType.UserTask};
			case "xp":
				return new IntReward() {Type = RewardType.Xp, Value = Int32.Parse(dataArray[1])};
			case "product":
				return new ProductReward() {Type = RewardType.Product, ProductId = Int32.Parse(dataArray[1]), Amount = dataArray.Length > 2 ? Int32.Parse(dataArray[2]) : 1};
			default:
				// Logs the unknown type before throwing, unlike the JSON overload.
				Logger.Log("string RewardType not implemented:" + rewardType, LogLevel.Error);
				throw new NotImplementedException("StoryTask RewardType not implemented!");
			}
		}
	}

	public class CardReward : VOReward {
		public VOCard Value { get; set; }

		public override string ToString() {
			return "CardReward: " + this.Value.Id;
		}
	}

	public class CardIdReward : VOReward {
		public int Value { get; set; }

		public override string ToString() {
			return "CardReward: " + this.Value;
		}
	}


	public class UserTaskReward : VOReward {
		public IEnumerable<VOUserMiniTask> Value { get; set; }

		public override string ToString() {
			return "UserTaskReward";
		}
	}

	public class IntReward : VOReward {
		public int Value { get; set; }

		public override string ToString() {
			return "IntReward: " + Value;
		}
	}

	public class ProductReward : VOReward {
		/// <summary>
		/// Newtonsoft maps ProductId to the value field when this class goes through JSON;
		/// ParseReward sets it directly instead.
		/// </summary>
		[JsonProperty("value")]
		public int ProductId { get; set; }

		public override string ToString() {
			return "ProductReward: " + ProductId;
		}
	}

	public class StringReward : VOReward {
		public string Value { get; set; }

		public override string ToString() {
			return "StringReward: " + Value;
		}
	}

	public class GiftReward : VOReward {
		public int[] Value { get; set; }

		public override string ToString() {
			// Needs at least two entries in Value; with fewer, the indexer throws.
			return "GiftReward: " + this.Value[0] + "," + this.Value[1];
		}
	}

	public class CardAmountReward : VOReward {
		public int Value { get; set; }
		/// <summary>
		/// This Amount hides VOReward.Amount, so code holding the object as a VOReward reads and
		/// writes the base property, not this one.
		/// </summary>
		public int Amount { get; set; }

		public override string ToString() {
			return "CardAmountReward: " + this.Value + ": " + this.Amount;
		}
	}
}
