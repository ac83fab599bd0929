// A stand-in for the game's server, not the real server: the one player's state, read from the
// data file, and the few rules the calls share (prices, cards, products, xp).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class State
    {
        public readonly JObject Data;

        /// <summary>
        /// Set by a login; the start data is only given after one.
        /// </summary>
        public bool LoggedIn;

        public State(JObject data)
        {
            Data = data;
        }

        public JObject User { get { return (JObject)Data["user"]; } }
        public JObject Park { get { return (JObject)Data["park"]; } }
        public int UserId { get { return (int)User["Id"]; } }

        public JArray List(string key)
        {
            if (Data[key] == null)
            {
                Data[key] = new JArray();
            }
            return (JArray)Data[key];
        }

        public int NextId()
        {
            int id = (int)Data["nextId"];
            Data["nextId"] = id + 1;
            return id;
        }

        /// <summary>
        /// The item of the list whose idKey equals id, or a ServerError (unknown id).
        /// </summary>
        public JObject Find(JArray list, int id, string idKey = "id", string what = "object")
        {
            var found = FindOrNull(list, id, idKey);
            if (found == null)
            {
                throw new ServerError(Dispatcher.UnknownId, "no " + what + " " + id);
            }
            return found;
        }

        public static JObject FindOrNull(JArray list, int id, string idKey = "id")
        {
            return list.OfType<JObject>().FirstOrDefault(each => each[idKey] != null && each[idKey].Type != JTokenType.Null && (int)each[idKey] == id);
        }

        #region balance

        public JObject Balance()
        {
            return (JObject)Data["balance"].DeepClone();
        }

        /// <summary>
        /// "premium", "Premium" or 1 are the premium currency, anything else the default one.
        /// </summary>
        public static bool IsPremium(JToken currency)
        {
            if (currency == null || currency.Type == JTokenType.Null) return false;
            if (currency.Type == JTokenType.Integer) return (int)currency == 1;
            return string.Equals((string)currency, "premium", StringComparison.OrdinalIgnoreCase) || (string)currency == "1";
        }

        /// <summary>
        /// Takes the price from the balance; too little money is a ServerError (Refused). Returns
        /// the change as the client's BalanceChange reads it.
        /// </summary>
        public JObject Pay(int price, JToken currency)
        {
            string key = IsPremium(currency) ? "balance_premium" : "balance";
            int have = (int)Data["balance"][key];
            if (price > have)
            {
                throw new ServerError(Dispatcher.TooLittle, "too little " + (key == "balance" ? "money" : "premium") + ": " + have + " < " + price);
            }
            Data["balance"][key] = have - price;
            return Change(key == "balance" ? -price : 0, key == "balance" ? 0 : -price);
        }

        public JObject Grant(int money, int premium)
        {
            Data["balance"]["balance"] = (int)Data["balance"]["balance"] + money;
            Data["balance"]["balance_premium"] = (int)Data["balance"]["balance_premium"] + premium;
            return Change(money, premium);
        }

        public static JObject Change(int money, int premium)
        {
            return new JObject { ["balance_change"] = money, ["balance_premium_change"] = premium };
        }

        #endregion

        #region cards

        public JObject Card(int cardId)
        {
            return Find(List("cards"), cardId, "id", "card");
        }

        public static int Count(JObject card)
        {
            return card["count"] == null ? 0 : (int)card["count"];
        }

        /// <summary>
        /// Adds (or with a negative amount takes) cards; taking more than held is a ServerError.
        /// </summary>
        public JObject AddCard(int cardId, int amount)
        {
            var card = Card(cardId);
            int count = Count(card) + amount;
            if (count < 0)
            {
                throw new ServerError(Dispatcher.TooLittle, "only " + Count(card) + " of card " + cardId);
            }
            card["count"] = count;
            card["last_action"] = Now();
            return card;
        }

        #endregion

        #region products

        public JArray UserProducts { get { return (JArray)Data["warehouse"]["user_products"]; } }

        public int ProductCount(int productId)
        {
            var entry = FindOrNull(UserProducts, productId);
            return entry == null ? 0 : (int)entry["count"];
        }

        public JObject Product(int productId)
        {
            return Find(List("products"), productId, "id", "product");
        }

        /// <summary>
        /// Adds (or takes) products in the warehouse; taking more than held is a ServerError.
        /// </summary>
        public int AddProduct(int productId, int amount)
        {
            Product(productId);
            var entry = FindOrNull(UserProducts, productId);
            if (entry == null)
            {
                entry = new JObject { ["id"] = productId, ["count"] = 0 };
                UserProducts.Add(entry);
            }
            int count = (int)entry["count"] + amount;
            if (count < 0)
            {
                throw new ServerError(Dispatcher.TooLittle, "only " + entry["count"] + " of product " + productId);
            }
            entry["count"] = count;
            return count;
        }

        #endregion

        #region level

        /// <summary>
        /// Adds xp, raises the level by the data file's level table and answers in the client's
        /// ReceivedXp shape; null for no xp.
        /// </summary>
        public JObject GrantXp(int xp)
        {
            if (xp <= 0) return null;
            long oldXp = (long)User["xp"];
            int oldLevel = (int)User["level"];
            long newXp = oldXp + xp;
            var levels = (JArray)Data["levels"];
            int level = oldLevel;
            while (level < levels.Count && newXp >= (long)levels[level])
            {
                level++;
            }
            User["xp"] = newXp;
            User["level"] = level;
            // The level's rewards: the level-up notification and the xp answer hand on the same list.
            var rewards = new JArray();
            if (level > oldLevel)
            {
                // The level-up popup's notification (the client's type 131, a LevelUpInfo).
                List("notifications").Add(new JObject
                {
                    ["Id"] = NextId(),
                    ["Type"] = 131,
                    ["Params"] = new JObject { ["result"] = new JObject
                    {
                        ["new_level"] = level,
                        ["money_granted"] = 0,
                        ["premium_granted"] = 0,
                        ["Cards"] = new JArray(List("cards").Where(each => (int)each["level"] > oldLevel && (int)each["level"] <= level)),
                        ["Rewards"] = rewards
                    } }
                });
            }
            return new JObject
            {
                ["xp_granted"] = xp,
                ["xp"] = oldXp,
                ["level"] = oldLevel,
                ["new_xp"] = newXp,
                ["new_level"] = level,
                ["level_up"] = level > oldLevel,
                ["current_level_xp"] = new JObject { ["Level"] = level, ["xp_needed"] = LevelXp(level) },
                ["next_level_xp"] = new JObject { ["Level"] = level + 1, ["xp_needed"] = LevelXp(level + 1) },
                ["money_granted"] = 0,
                ["premium_granted"] = 0,
                ["Rewards"] = rewards,
                ["story_tasks"] = NewStoryTasks(oldLevel, level)
            };
        }

        /// <summary>
        /// The story tasks whose Level a level-up reaches, each with its new user sub tasks (the
        /// client's NewUserStoryTask).
        /// </summary>
        private JArray NewStoryTasks(int oldLevel, int level)
        {
            var story = (JObject)Data["storyTasks"];
            var added = new JArray();
            foreach (var task in story["story_tasks"].Where(each => (int)each["Level"] > oldLevel && (int)each["Level"] <= level))
            {
                var subTasks = new JArray();
                foreach (var sub in story["story_sub_tasks"].Where(each => (int)each["story_task_id"] == (int)task["Id"]))
                {
                    var userSub = new JObject { ["id"] = NextId(), ["user_id"] = UserId, ["story_sub_task_id"] = sub["Id"], ["count"] = 0, ["read"] = 0, ["completed"] = null };
                    ((JArray)story["user_sub_tasks"]).Add(userSub);
                    subTasks.Add(userSub);
                }
                added.Add(new JObject { ["story_task_id"] = task["Id"], ["sub_tasks"] = subTasks });
            }
            return added;
        }

        /// <summary>
        /// The xp a level starts at (level 1 at 0).
        /// </summary>
        public long LevelXp(int level)
        {
            var levels = (JArray)Data["levels"];
            if (level <= 1) return 0;
            return (long)levels[Math.Min(level - 1, levels.Count - 1)];
        }

        public JObject LevelInfo()
        {
            int level = (int)User["level"];
            return new JObject
            {
                ["Level"] = level,
                ["Xp"] = User["xp"],
                ["current_level_xp"] = LevelXp(level),
                ["next_level_xp"] = LevelXp(level + 1)
            };
        }

        #endregion

        /// <summary>
        /// A game constant (the first value of its entry in "constants").
        /// </summary>
        public double Constant(string key)
        {
            return double.Parse((string)Data["constants"][key][0], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A card's price in coins, as the client counts a sell price from it: a premium price
        /// times benefit_factor.
        /// </summary>
        public int Benefit(JToken card)
        {
            return IsPremium(card["currency"]) ? (int)((int)card["price"] * Constant("benefit_factor")) : (int)card["price"];
        }

        /// <summary>
        /// Counts what the player did (statistics, read by tasks and achievements).
        /// </summary>
        public void Count(string statistic, double amount)
        {
            var statistics = (JObject)Data["statistics"];
            statistics[statistic] = (double)(statistics[statistic] ?? 0) + amount;
        }

        /// <summary>
        /// How far a condition "statistic:target" is met, 0..1 ("level" is the player's level).
        /// </summary>
        public float Progress(string condition)
        {
            var parts = condition.Split(':');
            double have = parts[0] == "level" ? (int)User["level"] : (double)(Data["statistics"][parts[0]] ?? 0);
            return (float)Math.Min(1.0, have / double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        public static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
