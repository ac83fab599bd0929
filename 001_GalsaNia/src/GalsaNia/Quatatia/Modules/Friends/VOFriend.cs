/*
 * Friend record filled by Newtonsoft.Json, with several properties mapped from snake_case keys.
 * JobsSum adds done and open jobs. StarIcon picks one of four icon names from two things: whether
 * jobs are open with fewer than JOBS_PER_STAR done, and whether the friend's star was collected.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class VOFriend : IFriend
	{
		public int Id { get; set; }
		public FriendState State { get; set; }
		public string Note { get; set; }
		public bool Occupied { get; set; }

		[JsonProperty("jobs_done")]
		public int JobsDone { get; set; }

		[JsonProperty("jobs_open")]
		public int JobsOpen { get; set; }

		public int UserId { get; set; }
		public int Level { get; set; }
		public int Farmsize { get; set; }

		[JsonProperty("trading_possible")]
		public bool TradingPossible { get; set; }

		[JsonProperty("username")]
		public string Name { get; set; }

		[JsonProperty("avatar_id")]
		public int AvatarId { get; set; }

		public DateTime Created { get; set; }

		public bool friend_collected_star { get; set; }
		public int current_animals { get; set; }
		public int employees { get; set; }
		public int breeded_animals { get; set; }
		public int achievements { get; set; }
		public int produced { get; set; }
		public int markets { get; set; }
		public int current_buildings { get; set; }
		public int breeded_animals_level10 { get; set; }

		public int JobsSum
		{
			get
			{
				return JobsDone + JobsOpen;
			}
		}

		public string StarIcon
		{
			get
			{
				// With JobsOpen 0, showIcon is false, so a collected star gives "icon_star" and an
				// uncollected one gives "icon_star_left".
				bool showIcon = (JobsOpen > 0 && JobsDone < FriendsConstants.JOBS_PER_STAR);

				if (!showIcon && friend_collected_star)
				{
					return "icon_star";
				}
				else if (showIcon && friend_collected_star)
				{
					return "icon_star_right";
				}
				else if (!showIcon && !friend_collected_star)
				{
					return "icon_star_left";
				}
				else
				{
					return "icon_star_empty";
				}
			}
		}
	}
}
