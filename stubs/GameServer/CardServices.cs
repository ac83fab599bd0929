// A stand-in for the game's server, not the real server: cards ("Shop"), boosters ("Booster"),
// card parts and trade offers ("trade") and their purchases in "Payment".
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class CardServices
    {
        public static void Register(Dispatcher d)
        {
            var s = d.State;

            // Shop
            d.On("Shop", "getAllCards", a => new JObject { ["Cards"] = s.List("cards") });
            d.On("Shop", "getLibraryCards", a => new JObject
            {
                ["Library"] = new JArray(s.List("cards").Where(each => State.Count((JObject)each) > 0 || each["man_unlocked"] != null).Select(each => Library((JObject)each)))
            });
            d.On("Shop", "getUnlockCardPrice", a => s.Data["unlockCardPrice"]);
            d.On("Shop", "sellCard", a =>
            {
                var card = s.AddCard((int)a[0], -(int)a[1]);
                // Paid as the sell popup shows it (SellCardNotification): the sell price (benefit times
                // sell_price_factor) for each sold card over the stack size.
                s.Grant((int)(s.Benefit(card) * s.Constant("sell_price_factor")) * (int)a[1] / (int)card["stack_size"], 0);
                return new JObject { ["Card"] = card, ["Success"] = true };
            });
            d.On("Shop", "releaseCard", a =>
            {
                var card = s.AddCard((int)a[0], -(int)a[1]);
                return new JObject { ["Card"] = card, ["granted_xp"] = s.GrantXp((int)a[1] * (int)card["price"] / 50), ["Success"] = true };
            });
            d.On("Shop", "trashCard", a => new JObject { ["Card"] = s.AddCard((int)a[0], -(int)a[1]), ["Success"] = true });
            PaymentServices.On(d, "buyCard", a =>
            {
                var card = s.Card((int)a[0]);
                int amount = (int)a[1];
                if (!(bool)card["in_shop"]) throw new ServerError(Dispatcher.Refused, "card " + card["id"] + " not in the shop");
                Level(s, card);
                // The client buys whole stacks (BuyCardRequest's amount), each at the card's price.
                s.Pay(amount * (int)card["price"], card["currency"]);
                return s.AddCard((int)card["id"], amount * (int)card["stack_size"]);
            });
            PaymentServices.On(d, "unlockCard", a =>
            {
                var card = s.Card((int)a[0]);
                // Priced as the client shows it: the base price plus
                // max(ceil((card level - player level) / level cap) * linear increase, 1) ^ exponential increase.
                var price = s.Data["unlockCardPrice"];
                double levelCap = s.Constant("unlock_shop_card_level_cap"), linear = s.Constant("unlock_shop_card_level_cap_linear_increase");
                double steps = System.Math.Ceiling(((int)card["level"] - (int)s.User["level"]) / levelCap);
                s.Pay((int)((int)price["Price"] + System.Math.Pow(System.Math.Max(steps * linear, 1), s.Constant("unlock_shop_card_level_cap_exponential_increase"))), price["Currency"]);
                card["man_unlocked"] = true;
                return new JObject { ["Card"] = card };
            });

            // Booster
            var booster = (JObject)s.Data["booster"];
            d.On("Booster", "getBoosterCount", a => new JObject { ["booster_count"] = booster["boosters"].Sum(each => (int)each["Count"]) });
            d.On("Booster", "openBooster", a =>
            {
                var owned = Owned(booster, (int)a[0]);
                if ((int)owned["Count"] <= 0) throw new ServerError(Dispatcher.TooLittle, "no booster of quality " + a[0]);
                if (booster["open"] != null && booster["open"].Type != JTokenType.Null) throw new ServerError(Dispatcher.Refused, "a booster is open");
                owned["Count"] = (int)owned["Count"] - 1;
                var pool = (JArray)booster["pool"][(string)a[0]];
                booster["open"] = new JObject
                {
                    ["BoosterId"] = s.NextId(),
                    ["quality_id"] = a[0],
                    ["reveals_left"] = booster["reveals"],
                    ["cards"] = new JArray(pool.Select(each => new JObject { ["id"] = each, ["Revealed"] = false }))
                };
                return new JObject { ["Success"] = true };
            });
            d.On("Booster", "getOpenBooster", a =>
            {
                var open = booster["open"] as JObject;
                var answer = new JObject
                {
                    ["Available"] = open != null,
                    ["Boosters"] = booster["boosters"],
                    ["booster_prices"] = booster["prices"],
                    ["price"] = booster["revealPrice"]
                };
                if (open != null)
                {
                    answer["BoosterId"] = open["BoosterId"];
                    answer["reveals_left"] = open["reveals_left"];
                    answer["cards_left"] = open["cards"].Count(each => !(bool)each["Revealed"]);
                    answer["Names"] = open["cards"];
                    // Every slot, in slot order; an unrevealed one shows no card.
                    answer["Cards"] = new JArray(open["cards"].Select(each => (bool)each["Revealed"] ? BoosterCard(s, (int)each["id"], (int)open["BoosterId"])
                        : new JObject { ["id"] = 0, ["Revealed"] = false, ["booster_id"] = open["BoosterId"], ["redeem_card_id"] = null }));
                }
                return answer;
            });
            d.On("Booster", "revealCard", a => Reveal(s, booster, (int)a[0], (int)a[1]));
            d.On("Booster", "revealRandomBoosterCards", a =>
            {
                var open = OpenBooster(booster, (int)a[0]);
                var answers = new JArray();
                while ((int)open["reveals_left"] > 0 && open["cards"].Any(each => !(bool)each["Revealed"]))
                {
                    int slot = open["cards"].Select((each, i) => new { each, i }).First(x => !(bool)x.each["Revealed"]).i + 1;
                    answers.Add(Reveal(s, booster, (int)a[0], slot));
                }
                return answers;
            });
            d.On("Booster", "endBoosterGame", a =>
            {
                var open = OpenBooster(booster, (int)a[0]);
                booster["open"] = null;
                return new JArray(open["cards"].Where(each => (bool)each["Revealed"]).Select(each => s.AddCard((int)each["id"], 1)));
            });
            PaymentServices.On(d, "buyBoosterTry", a =>
            {
                var open = OpenBooster(booster, (int)a[0]);
                s.Pay((int)booster["revealPrice"]["Price"], booster["revealPrice"]["Currency"]);
                open["reveals_left"] = (int)open["reveals_left"] + 1;
                return new JObject { ["reveal_left"] = true };
            });
            PaymentServices.On(d, "buyBooster", a =>
            {
                var price = s.Find((JArray)booster["prices"], (int)a[0], "Quality", "booster quality");
                s.Pay((int)price["Price"], price["Currency"]);
                var owned = Owned(booster, (int)a[0]);
                owned["Count"] = (int)owned["Count"] + 1;
                return new JObject { ["Booster"] = owned };
            });

            // Card parts (the "trade" service)
            d.On("trade", "getCardParts", a => new JArray(Parts(s).Select(Library)));
            d.On("trade", "redeemParts", a =>
            {
                var part = s.Card((int)a[0]);
                int needed = (int)part["parts"];
                if (State.Count(part) < needed) throw new ServerError(Dispatcher.TooLittle, "only " + State.Count(part) + " of " + needed + " parts");
                s.AddCard((int)a[0], -needed);
                return new JObject { ["Success"] = true, ["new_card"] = s.AddCard((int)part["redeem_card_id"], 1), ["part_card_id"] = a[0], ["new_part_count"] = part["count"] };
            });
            PaymentServices.On(d, "completeCardParts", a =>
            {
                var part = s.Card((int)a[0]);
                int missing = (int)part["parts"] - State.Count(part);
                if (missing > 0)
                {
                    // Priced as the client shows it: premium, the part's normalized price for each
                    // missing part over the constant benefit_factor, rounded up.
                    s.Pay((int)System.Math.Ceiling((int)part["normalized"] * missing / s.Constant("benefit_factor")), "premium");
                    s.AddCard((int)a[0], missing);
                }
                // Completes the parts only, as the client takes it (CompleteCardPartsRequest sets
                // the part's count to new_count); the card is then redeemed from the full set.
                return new JObject { ["part_card_id"] = a[0], ["new_count"] = part["count"] };
            });

            // Trade offers: own offers sit in trade slots, the others' in "offers".
            var trade = (JObject)s.Data["trade"];
            d.On("trade", "getTradeSlots", a => Slots(trade));
            d.On("trade", "getOffers", a => new JArray(trade["offers"].Where(each =>
                (!(bool)a[1] || (bool)each["is_personal"]) && (!(bool)a[2] || each["request_id"] != null && each["request_id"].Type != JTokenType.Null))));
            d.On("trade", "getInsertPrice", a => trade["insertPrice"]);
            d.On("trade", "cancelOffer", a =>
            {
                var slot = Slots(trade).OfType<JObject>().FirstOrDefault(each => each["trade_offer_id"] != null && (int)each["trade_offer_id"] == (int)a[0] && (string)each["State"] == "new");
                if (slot == null) throw new ServerError(Dispatcher.UnknownId, "no offer " + a[0]);
                var card = s.AddCard((int)slot["offer_card"]["card_id"], 1);
                // The slot keeps the canceled offer and cools down for the data's trade cooldown (seconds),
                // which the client shows (TradeSlotViewModel: a "canceled" offer, occupied_delta left).
                slot["State"] = "canceled";
                slot.Remove("expires_delta_at");
                slot["occupied_delta_at"] = State.Now() + (int)trade["cooldown"];
                return new JObject { ["success"] = true, ["regained_card"] = card };
            });
            d.On("trade", "declineOffer", a =>
            {
                s.Find((JArray)trade["offers"], (int)a[0], "Id", "offer").Remove();
                return new JObject { ["success"] = true };
            });
            PaymentServices.On(d, "insertTradeOffer", a =>
            {
                int offered = (int)a[0];
                var slot = Slots(trade).OfType<JObject>().FirstOrDefault(each => (string)each["Identifier"] == (string)a[2] && each["trade_offer_id"] == null);
                if (slot == null) throw new ServerError(Dispatcher.Refused, "no free " + a[2] + " trade slot");
                // The slot's price, which the trade window confirms with the player.
                if (State.Count(s.Card(offered)) < 1) throw new ServerError(Dispatcher.TooLittle, "no card " + offered + " to trade");
                s.Pay((int)slot["price"], slot["currency"]);
                var lost = s.AddCard(offered, -1);
                slot["trade_offer_id"] = s.NextId();
                slot["offer_card"] = new JObject { ["card_id"] = offered };
                if (!(bool)a[3]) slot["request_card"] = new JObject { ["card_id"] = a[1] };
                slot["State"] = "new";
                slot["expires_delta_at"] = State.Now() + 86400;
                return new JObject { ["traded"] = false, ["lost_card"] = lost };
            });
            PaymentServices.On(d, "acceptTradeOffer", a =>
            {
                var offer = s.Find((JArray)trade["offers"], (int)a[0], "Id", "offer");
                int gained = (int)offer["offer_id"];
                int given = offer["request_id"] != null && offer["request_id"].Type != JTokenType.Null ? (int)offer["request_id"] : (int)a[2];
                PayInsertPrice(s, trade, given);
                var lost = s.AddCard(given, -1);
                offer.Remove();
                return new JObject { ["traded"] = true, ["lost_card"] = lost, ["gained_card"] = s.AddCard(gained, 1) };
            });
            PaymentServices.On(d, "accelerateTradeSlot", a =>
            {
                var slot = s.Find((JArray)trade["slots"], (int)a[0], "Id", "trade slot");
                int left = slot["occupied_delta_at"] == null ? 0 : (int)slot["occupied_delta_at"] - State.Now();
                if (left <= 0) throw new ServerError(Dispatcher.Refused, "trade slot " + a[0] + " has no cooldown");
                // Priced as the slot shows it (TradeSlotViewModel): premium, trade_slot_accelerate_fac
                // times the minutes left (rounded up) to the power trade_slot_accelerate_pow, rounded up.
                s.Pay((int)System.Math.Ceiling(s.Constant("trade_slot_accelerate_fac") * System.Math.Pow(System.Math.Ceiling(left / 60.0), s.Constant("trade_slot_accelerate_pow"))), "premium");
                Free(slot);
                return slot;
            });
        }

        /// <summary>
        /// The trade slots, each whose cooldown has come (less than a second left) free again.
        /// </summary>
        private static JArray Slots(JObject trade)
        {
            foreach (var slot in trade["slots"].OfType<JObject>().Where(each => (int?)each["occupied_delta_at"] < State.Now() + 1)) Free(slot);
            return (JArray)trade["slots"];
        }

        private static void Free(JObject slot)
        {
            foreach (var key in new[] { "trade_offer_id", "offer_card", "request_card", "State", "expires_delta_at", "occupied_delta_at" }) slot.Remove(key);
        }

        /// <summary>
        /// Inserting or accepting an offer costs the insert price the client confirms with the player;
        /// nothing is paid for a card the player doesn't hold.
        /// </summary>
        private static void PayInsertPrice(State s, JObject trade, int cardId)
        {
            if (State.Count(s.Card(cardId)) < 1) throw new ServerError(Dispatcher.TooLittle, "no card " + cardId + " to trade");
            s.Pay((int)trade["insertPrice"]["Price"]["Price"], trade["insertPrice"]["Price"]["Currency"]);
        }

        /// <summary>
        /// A card above the player's level is refused unless the player has unlocked it.
        /// </summary>
        public static void Level(State s, JObject card)
        {
            if ((int)card["level"] > (int)s.User["level"] && card["man_unlocked"] == null) throw new ServerError(Dispatcher.Refused, "card " + card["id"] + " needs level " + card["level"]);
        }

        /// <summary>
        /// What the player holds of a card, as UserHasCardData.
        /// </summary>
        private static JObject Library(JToken card)
        {
            return new JObject
            {
                ["id"] = card["id"],
                ["count"] = State.Count((JObject)card),
                ["last_action"] = card["last_action"] ?? 0,
                ["xp_count"] = 0,
                ["built"] = false,
                ["man_unlocked"] = card["man_unlocked"] ?? false
            };
        }

        private static System.Collections.Generic.IEnumerable<JObject> Parts(State s)
        {
            return s.List("cards").OfType<JObject>().Where(each => (string)each["type"] == "part");
        }

        private static JObject Owned(JObject booster, int quality)
        {
            var owned = State.FindOrNull((JArray)booster["boosters"], quality, "quality_id");
            if (owned == null) throw new ServerError(Dispatcher.UnknownId, "no booster quality " + quality);
            return owned;
        }

        private static JObject OpenBooster(JObject booster, int boosterId)
        {
            var open = booster["open"] as JObject;
            if (open == null || (int)open["BoosterId"] != boosterId) throw new ServerError(Dispatcher.UnknownId, "no open booster " + boosterId);
            return open;
        }

        private static JObject BoosterCard(State s, int cardId, int boosterId)
        {
            var card = (JObject)s.Card(cardId).DeepClone();
            card["Revealed"] = true;
            card["booster_id"] = boosterId;
            if (card["redeem_card_id"] == null) card["redeem_card_id"] = null;
            return card;
        }

        /// <summary>
        /// Reveals the card in a slot; slots count from 1, as the booster window numbers them.
        /// </summary>
        private static JObject Reveal(State s, JObject booster, int boosterId, int slot)
        {
            var open = OpenBooster(booster, boosterId);
            var cards = (JArray)open["cards"];
            var answer = new JObject { ["nr"] = slot, ["price"] = booster["revealPrice"] };
            if (slot < 1 || slot > cards.Count) throw new ServerError(Dispatcher.UnknownId, "no booster slot " + slot);
            if ((int)open["reveals_left"] <= 0)
            {
                answer["Error"] = "no_reveals_left";
            }
            else if (!(bool)cards[slot - 1]["Revealed"])
            {
                cards[slot - 1]["Revealed"] = true;
                open["reveals_left"] = (int)open["reveals_left"] - 1;
                answer["Card"] = BoosterCard(s, (int)cards[slot - 1]["id"], boosterId);
            }
            answer["reveals_left"] = open["reveals_left"];
            answer["cards_left"] = cards.Count(each => !(bool)each["Revealed"]);
            return answer;
        }
    }
}
