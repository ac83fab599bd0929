/*
 * Splits a reward string at the colon: the first part picks Booster or Card, and the second is
 * parsed into Value, so "card:5" gives Card and 5.
 */
using GalsaNia.Quatatia.Modules.Rewards;

public class VOSeasonEventReward
{
	public string Reward {
		set {
			string[] rewardStr = value.Split(':');

			switch (rewardStr[0]) {
			case "booster":
				Type = RewardType.Booster;
				break;
			case "card":
				Type = RewardType.Card;
				break;
			}

			Value = int.Parse(rewardStr[1]);
		}
	}

	public int Target { get; set; }
	public RewardType Type { get; set; }
	public int Value { get; set; }
}
