// A stand-in for the game's server, not the real server: the "Payment" service's frame (every
// purchase answers the client's PaymentResponse) and the park's purchases. Only in-game currency
// is spent here. Real money is never taken: a store purchase is booked only on the receipt of the
// client's billing stand-in, which a test alone makes the store hand out; any other is refused.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PaymentServices
    {
        /// <summary>
        /// A purchase: Result Success with the new balance and the handler's answer as Data, or,
        /// when the state can't meet it, Result Fault with the client's PaymentFailure reason.
        /// </summary>
        public static void On(Dispatcher d, string method, Func<JArray, JToken> purchase)
        {
            var s = d.State;
            d.On("Payment", method, a =>
            {
                try
                {
                    var data = purchase(a);
                    return new JObject { ["Result"] = "Success", ["Balance"] = s.Balance(), ["Data"] = data, ["error_reason"] = "None" };
                }
                catch (ServerError e)
                {
                    string reason = e.Code == Dispatcher.TooLittle && e.Message.StartsWith("too little premium") ? "BalancePremium"
                        : e.Code == Dispatcher.TooLittle && e.Message.StartsWith("too little money") ? "Balance"
                        : e.Message.Contains("needs level") ? "Level" : "Invalid";
                    return new JObject { ["Result"] = "Fault", ["Balance"] = s.Balance(), ["Detail"] = e.Message, ["error_reason"] = reason };
                }
            });
        }

        /// <summary>
        /// The data file's price of a premium action ("prices").
        /// </summary>
        public static void PayFor(State s, string what, int times = 1)
        {
            var price = s.Data["prices"][what];
            if (price == null) throw new ServerError(Dispatcher.UnknownId, "no price for " + what);
            s.Pay(times * (int)price["Price"], price["Currency"]);
        }

        /// <summary>
        /// A buy option of any category by its identifier; null where the data file has none.
        /// </summary>
        public static JToken BuyOption(State s, string identifier)
        {
            return ((JObject)s.Data["buyOptions"]).Values().SelectMany(each => each).FirstOrDefault(each => (string)each["identifier"] == identifier);
        }

        /// <summary>
        /// The price of finishing at once as the client shows it: the buy option
        /// finish_&lt;what&gt;_fee plus finish_&lt;what&gt;_hour_cap_increase for each started block of
        /// finish_&lt;what&gt;_hour_cap hours left (the hours left rounded up).
        /// </summary>
        private static void PayToFinish(State s, string what, JToken at)
        {
            s.Pay(FinishPrice(s, what, at), Fee(s, what)["currency"]);
        }

        private static int FinishPrice(State s, string what, JToken at)
        {
            double hours = at == null || at.Type == JTokenType.Null ? 0 : Math.Ceiling(Math.Max(0, (int)at - State.Now()) / 3600.0);
            return (int)((int)Fee(s, what)["price"] + Math.Ceiling(hours / s.Constant("finish_" + what + "_hour_cap")) * s.Constant("finish_" + what + "_hour_cap_increase"));
        }

        private static JToken Fee(State s, string what)
        {
            return s.Data["buyOptions"]["fees"].First(each => (string)each["identifier"] == "finish_" + what + "_fee");
        }

        public static void Register(Dispatcher d)
        {
            var s = d.State;

            // Options to buy: the bank's offers are for real money and are only listed; buying
            // one goes through the app store, never through this stand-in.
            d.On("Payment", "getBuyOptions", a =>
            {
                // No option asked (the client's null): every option.
                var options = a.Count == 0 || a[0].Type == JTokenType.Null ? new JArray(((JObject)s.Data["buyOptions"]).Values().SelectMany(each => each)) : s.Data["buyOptions"][(string)a[0]];
                if (options == null) throw new ServerError(Dispatcher.UnknownId, "no buy options " + a[0]);
                return options;
            });
            // The app store's products (real money): the data file's "paymentConfigs".
            d.On("Payment", "getPaymentConfigs", a => new JArray(s.List("paymentConfigs").Select(each => new JObject
            {
                ["identifier"] = each["identifier"],
                ["is_product_package"] = each["is_product_package"]
            })));
            d.On("Payment", "verifyPurchase", a => VerifyPurchase(s, a));
            On(d, "exchangeMoney", a =>
            {
                int premium = (int)a[0];
                if (premium <= 0) throw new ServerError(Dispatcher.Refused, "nothing to exchange");
                s.Pay(premium, "premium");
                // Paid as the bank window computes it (BankWindow.CalcBenefit): premium times
                // premium_to_dollar_factor, with a bonus for exactly 50, 100, 500 or 1000 premium.
                float money = premium * (float)s.Constant("premium_to_dollar_factor");
                money = money + (premium == 50 ? 0.05f : premium == 100 ? 0.10f : premium == 500 ? 0.15f : premium == 1000 ? 0.25f : 0f) * money;
                s.Grant((int)money, 0);
                return null;
            });
            On(d, "expandPark", a =>
            {
                // The client sends the buy option it shows, expand_park_fee<expansions> or its _free
                // option, and the direction: "se" widens the park by one 8-cell strip, "sw"
                // lengthens it (as the client's ExpansionButtonRenderComponent counts them).
                var park = (JObject)s.Park["park"];
                string direction = (string)a[1], next = "expand_park_fee" + park["expansions"];
                if (direction != "se" && direction != "sw") throw new ServerError(Dispatcher.BadArguments, "no direction " + direction);
                if ((string)a[0] != next && (string)a[0] != next + "_free") throw new ServerError(Dispatcher.Refused, "buy option " + a[0] + " is not for the next expansion");
                var option = BuyOption(s, (string)a[0]);
                if (option == null) throw new ServerError(Dispatcher.UnknownId, "no buy option " + a[0]);
                s.Pay((int)option["price"], option["currency"]);
                park["expansions"] = (int)park["expansions"] + 1;
                s.Count("zoo_extensions", 1);
                string side = direction == "se" ? "cell_width" : "cell_height";
                park[side] = (int)park[side] + 8;
                return new JObject { ["park"] = park, ["newObjects"] = new JObject { ["debris"] = new JArray() } };
            });
            On(d, "finishBuilding", a =>
            {
                var building = ParkServices.ParkObject(s, "building", (int)a[0]);
                if ((bool)building["completed"]) throw new ServerError(Dispatcher.Refused, "building " + a[0] + " is finished");
                PayToFinish(s, "building", building["completion_time_delta_at"]);
                building["completion_time_delta_at"] = State.Now();
                return building;
            });
            On(d, "finishAnimal", a =>
            {
                var animal = ParkServices.ParkObject(s, "animal", (int)a[0]);
                PayToFinish(s, "animal", animal["adult_date_delta_at"]);
                animal["adult_date_delta_at"] = State.Now();
                animal["product_completion_delta_at"] = State.Now();
                return animal;
            });
            On(d, "finishPlant", a => FinishPlant(s, (int)a[0]));
            On(d, "finishAllPlants", a =>
            {
                // Priced as the client's FinishAllPlantsRequest: the plants' finish prices, for
                // more than one times finish_all_plants_cost_factor, in premium.
                var plants = ((JArray)a[0]).Select(id => ParkServices.ParkObject(s, "plant", (int)id)).ToList();
                double price = plants.Sum(each => FinishPrice(s, "plant", each["completion_delta_time_at"]));
                s.Pay((int)Math.Ceiling(plants.Count > 1 ? price * s.Constant("finish_all_plants_cost_factor") : price), "premium");
                plants.ForEach(each => each["completion_delta_time_at"] = State.Now());
                return new JArray(plants);
            });
            On(d, "harvestAllPlants", a =>
            {
                var dropped = new JArray();
                var plants = new JArray();
                int xp = 0;
                PayFor(s, "harvestAll");
                foreach (int id in (JArray)a[0])
                {
                    var plant = ParkServices.ParkObject(s, "plant", id);
                    var template = ParkServices.Template(s, new[] { "plants" }, (int)plant["plant_id"]);
                    // Ripe as the client counts it: less than a second left.
                    if ((int)plant["completion_delta_time_at"] > State.Now() + 1) continue;
                    int amount = (int)template["product_quantity"];
                    ParkServices.Space(s, amount);
                    s.AddProduct((int)template["product_id"], amount);
                    dropped.Add(new JObject { ["id"] = template["product_id"], ["amount"] = amount, ["cell_x"] = plant["cell_x"], ["cell_y"] = plant["cell_y"] });
                    bool remove = ParkServices.Harvested(plant, template);
                    plants.Add(new JObject { ["Id"] = id, ["Data"] = plant, ["Remove"] = remove });
                    xp += ParkServices.HarvestXp(s, template);
                }
                return new JObject { ["dropped_resources"] = dropped, ["granted_xp"] = s.GrantXp(xp), ["Plants"] = plants, ["Result"] = "Success" };
            });
            On(d, "rechargeEnclosureObject", a =>
            {
                var obj = ParkServices.ParkObject(s, "enclosure_object", (int)a[0]);
                // Priced as the client shows it: the charge price of the first animal in the
                // enclosure (0), its alternative price (1), or the charge price times the
                // constant enclosure_refill_xp_multiplier_2 (2).
                var animal = s.Park["animal"].FirstOrDefault(each => (int?)each["enclosure_instance_id"] == (int)obj["enclosure_instance_id"]);
                if (animal == null) throw new ServerError(Dispatcher.Refused, "no animal to refill for");
                var template = ParkServices.Template(s, new[] { "animals" }, (int)animal["animal_id"]);
                int state = (int)a[1];
                if (state == 1) s.Pay((int)template["alt_charge_price"], template["alt_charge_currency"]);
                else
                {
                    var factor = state == 2 ? s.Data["constants"]["enclosure_refill_xp_multiplier_2"] : null;
                    s.Pay((int)Math.Ceiling((int)template["charge_price"] * (factor == null ? 1 : double.Parse((string)factor[0], System.Globalization.CultureInfo.InvariantCulture))), template["charge_currency"]);
                }
                obj["charged_until_delta_at"] = State.Now() + 3600;
                obj["charged_premium"] = (int)a[1];
                return obj;
            });
            On(d, "upgradeEnclosureObject", a =>
            {
                var obj = ParkServices.ParkObject(s, "enclosure_object", (int)a[0]);
                // Priced as the client shows it: the buy option of the next stage
                // (upgrade_enclosure_object_fee2 .. 5); the answer carries the enclosure's animals.
                var option = BuyOption(s, "upgrade_enclosure_object_fee" + ((int)obj["stage"] + 1));
                if (option == null) throw new ServerError(Dispatcher.Refused, "enclosure object " + a[0] + " has no next stage");
                s.Pay((int)option["price"], option["currency"]);
                obj["stage"] = (int)obj["stage"] + 1;
                obj["current_bonus"] = (int)obj["current_bonus"] + 1;
                var animals = s.Park["animal"].Where(each => (int?)each["enclosure_instance_id"] == (int?)obj["enclosure_instance_id"]);
                return new JObject { ["Data"] = obj, ["Objects"] = new JObject { ["animals"] = new JArray(animals) } };
            });
            On(d, "startCleanDebris", a =>
            {
                var debris = ParkServices.ParkObject(s, "debris", (int)a[0]);
                var template = ParkServices.Template(s, new[] { "debris" }, (int)debris["debris_id"]);
                bool instant = (bool)a[1];
                if (instant)
                {
                    s.Pay((int)template["alt_price"], template["alt_currency"]);
                    debris["completion_delta_time_at"] = State.Now();
                }
                else
                {
                    s.Pay((int)template["price"], template["currency"]);
                    debris["completion_delta_time_at"] = State.Now() + (int)template["clean_duration"] * 60;
                }
                return debris;
            });
        }

        /// <summary>
        /// A store purchase to book: only the player's own, of a product the data file offers, on
        /// a receipt of the client's billing stand-in ("TestStore") whose transaction is not yet
        /// booked. Any other receipt (a real store's, none, a repeated one) is refused: the stand-in
        /// can't check a payment, so it takes none.
        /// </summary>
        private static JObject VerifyPurchase(State s, JArray a)
        {
            var config = s.List("paymentConfigs").FirstOrDefault(each => (string)each["identifier"] == (string)a[1]);
            JObject receipt = null;
            try { receipt = a[2].Type == JTokenType.String ? JObject.Parse((string)a[2]) : null; } catch (Newtonsoft.Json.JsonException) { }
            string transaction = receipt == null ? null : (string)receipt["TransactionID"];
            string refused = (int)a[0] != (int)s.User["Id"] ? "not this player's purchase"
                : config == null ? "no product " + a[1]
                : receipt == null || (string)receipt["Store"] != "TestStore" || string.IsNullOrEmpty(transaction) ? "receipt not verified"
                : s.List("bookedTransactions").Any(each => (string)each == transaction) ? "transaction " + transaction + " already booked"
                : null;
            if (refused != null)
            {
                return new JObject { ["Result"] = "Fault", ["Balance"] = s.Balance(), ["Detail"] = refused, ["error_reason"] = "Invalid" };
            }
            s.List("bookedTransactions").Add(transaction);
            s.Grant((int)config["money"], (int)config["premium"]);
            return new JObject { ["Result"] = "Success", ["Balance"] = s.Balance(), ["error_reason"] = "None" };
        }

        private static JObject FinishPlant(State s, int id)
        {
            var plant = ParkServices.ParkObject(s, "plant", id);
            PayToFinish(s, "plant", plant["completion_delta_time_at"]);
            plant["completion_delta_time_at"] = State.Now();
            return plant;
        }
    }
}
