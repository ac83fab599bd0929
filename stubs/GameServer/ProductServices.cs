// A stand-in for the game's server, not the real server: products, warehouse and production
// ("products"), market shelves ("market"), customers ("CustomerTasks") and merchants
// ("MerchantTasks"), with their purchases in "Payment".
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ProductServices
    {
        public static void Register(Dispatcher d)
        {
            var s = d.State;

            d.On("products", "getProducts", a => s.List("products"));
            d.On("products", "getWarehouse", a => s.Data["warehouse"]);
            d.On("products", "sellProduct", a =>
            {
                int id = (int)a[0], amount = (int)a[1];
                s.AddProduct(id, -amount);
                int money = amount * (int)s.Product(id)["sell_price"];
                s.Grant(money, 0);
                s.Count("products_sold", amount);
                return new JObject { ["sell_amount"] = amount, ["granted_money"] = money, ["product_id"] = id, ["Success"] = true };
            });

            // Production: a slot turns its conversion's sources into the result.
            d.On("products", "getProductConversions", a => s.List("conversions"));
            d.On("products", "getProductionSlots", a => s.List("productionSlots"));
            d.On("products", "getProductionSlotsForBuilding", a => new JArray(s.List("productionSlots").Where(each => (int)each["building_instance_id"] == (int)a[0])));
            d.On("products", "startProduction", a =>
            {
                var slot = s.Find(s.List("productionSlots"), (int)a[0], "Id", "production slot");
                var conversion = s.Find(s.List("conversions"), (int)a[1], "Id", "conversion");
                int quantity = (int)a[2];
                if ((bool)slot["Locked"] || slot["product_conversion_id"].Type != JTokenType.Null)
                {
                    return new JObject { ["Success"] = false, ["Reason"] = 0, ["Slot"] = slot };
                }
                if (quantity <= 0 || quantity > (int)slot["max_production"]) throw new ServerError(Dispatcher.Refused, "quantity " + quantity + " out of 1.." + slot["max_production"]);
                var change = new JArray();
                foreach (var source in (JArray)conversion["src_list"])
                {
                    int amount = quantity * (int)source["Quantity"];
                    s.AddProduct((int)source["product_id"], -amount);
                    change.Add(new JObject { ["id"] = source["product_id"], ["amount"] = -amount });
                }
                slot["product_conversion_id"] = conversion["Id"];
                slot["Quantity"] = quantity;
                slot["completion_delta_time_at"] = State.Now() + quantity * (int)conversion["Duration"];
                return new JObject { ["Success"] = true, ["Reason"] = 0, ["Slot"] = slot, ["Products"] = new JObject { ["products_change"] = change, ["products_new"] = new JArray() } };
            });
            d.On("products", "collectProducts", a =>
            {
                var slot = s.Find(s.List("productionSlots"), (int)a[0], "Id", "production slot");
                if (slot["product_conversion_id"].Type == JTokenType.Null) throw new ServerError(Dispatcher.Refused, "slot " + a[0] + " produces nothing");
                if ((int)slot["completion_delta_time_at"] > State.Now()) throw new ServerError(Dispatcher.Refused, "slot " + a[0] + " not finished");
                var conversion = s.Find(s.List("conversions"), (int)slot["product_conversion_id"], "Id", "conversion");
                int amount = (int)slot["Quantity"] * (int)conversion["Result"]["Quantity"];
                ParkServices.Space(s, amount);
                s.AddProduct((int)conversion["Result"]["product_id"], amount);
                s.Count("products_produced", amount);
                Empty(slot);
                return new JObject
                {
                    ["Success"] = true,
                    ["slot_id"] = slot["Id"],
                    ["dropped_resources"] = new JArray(new JObject { ["id"] = conversion["Result"]["product_id"], ["amount"] = amount })
                };
            });
            PaymentServices.On(d, "finishProduction", a =>
            {
                var slot = s.Find(s.List("productionSlots"), (int)a[0], "Id", "production slot");
                if (slot["product_conversion_id"].Type == JTokenType.Null) throw new ServerError(Dispatcher.Refused, "slot " + a[0] + " produces nothing");
                PaymentServices.PayFor(s, "finish");
                slot["completion_delta_time_at"] = State.Now();
                return new JObject();
            });
            PaymentServices.On(d, "buyProductionSlot", a =>
            {
                var slot = s.Find(s.List("productionSlots"), (int)a[0], "Id", "production slot");
                if (!(bool)slot["Locked"]) throw new ServerError(Dispatcher.Refused, "slot " + a[0] + " is open");
                s.Pay((int)slot["price"], slot["currency"]);
                slot["Locked"] = false;
                return new JObject { ["Success"] = true };
            });
            PaymentServices.On(d, "buyEmployeeSlot", a =>
            {
                ParkServices.ParkObject(s, "building", (int)a[0]);
                PaymentServices.PayFor(s, "employeeSlot");
                s.Data["employees"]["Space"] = (int)s.Data["employees"]["Space"] + 1;
                return new JObject { ["Success"] = true, ["Data"] = s.Data["employees"]["Space"] };
            });

            // Market shelves: stock moves between the warehouse and a shelf.
            d.On("market", "getMarketSlots", a => s.List("marketShelves"));
            d.On("market", "getMarketSlotsForBuilding", a => new JArray(s.List("marketShelves").Where(each => (int)each["building_instance_id"] == (int)a[0])));
            d.On("market", "changeMarketShelf", a =>
            {
                var shelf = s.Find(s.List("marketShelves"), (int)a[0], "id", "market shelf");
                int product = (int)a[1], stock = (int)a[2];
                var change = new JArray();
                if (shelf["product_id"].Type != JTokenType.Null && (int)shelf["stock"] > 0)
                {
                    ParkServices.Space(s, (int)shelf["stock"]);
                    s.AddProduct((int)shelf["product_id"], (int)shelf["stock"]);
                    change.Add(new JObject { ["id"] = shelf["product_id"], ["amount"] = shelf["stock"] });
                }
                if (stock > 0)
                {
                    s.AddProduct(product, -stock);
                    change.Add(new JObject { ["id"] = product, ["amount"] = -stock });
                }
                shelf["product_id"] = stock > 0 ? (JToken)product : JValue.CreateNull();
                shelf["stock"] = stock;
                shelf["sell_type"] = a[3];
                return new JObject { ["market_shelf"] = shelf, ["Success"] = true, ["warehouse_exceeded"] = false, ["products_change"] = change };
            });

            // Customers want an amount of a product.
            d.On("CustomerTasks", "getCustomerTaskSlots", a => s.List("customerSlots"));
            d.On("CustomerTasks", "fulfillTaskInSlot", a =>
            {
                var slot = s.Find(s.List("customerSlots"), (int)a[0], "id", "customer slot");
                if (slot["product_id"].Type == JTokenType.Null) throw new ServerError(Dispatcher.Refused, "customer slot " + a[0] + " has no task");
                int product = (int)slot["product_id"], target = (int)slot["Target"];
                s.AddProduct(product, -target);
                int money = target * (int)s.Product(product)["sell_price"];
                var change = s.Grant(money, 0);
                var xp = s.GrantXp((int)s.Product(product)["collect_xp"] * target);
                slot["product_id"] = null;
                slot["Target"] = null;
                return new JObject
                {
                    ["Success"] = true,
                    ["Balance"] = change,
                    ["granted_xp"] = xp,
                    ["slot_id"] = slot["id"],
                    ["Slot"] = slot,
                    ["product_id"] = product,
                    ["sell_amount"] = target,
                    ["products_change"] = new JArray(new JObject { ["id"] = product, ["amount"] = -target })
                };
            });
            d.On("CustomerTasks", "declineTaskInSlot", a =>
            {
                var slot = s.Find(s.List("customerSlots"), (int)a[0], "id", "customer slot");
                if (!(bool)slot["Declinable"]) throw new ServerError(Dispatcher.Refused, "customer slot " + a[0] + " can't be declined");
                slot["product_id"] = null;
                slot["Target"] = null;
                return new JObject { ["Success"] = true, ["Slot"] = slot };
            });

            // Merchants want several products at once and come back after a cooldown.
            d.On("MerchantTasks", "getMerchantTaskSlots", a => new JArray(s.List("merchantSlots").Select(each => Slot((JObject)each))));
            d.On("MerchantTasks", "generateMerchantTask", a =>
            {
                var slot = Merchant(s, (int)a[0]);
                if ((bool)slot["occupied"]) throw new ServerError(Dispatcher.Refused, "merchant slot " + a[0] + " is occupied");
                if (slot["cooldown_expires_delta_at"] != null && (int)slot["cooldown_expires_delta_at"] > State.Now()) throw new ServerError(Dispatcher.Refused, "merchant slot " + a[0] + " cooling down");
                slot["tasks"] = new JArray(s.List("merchantWishes").Select(each => new JObject { ["customer_task_id"] = s.NextId(), ["product_id"] = each["product_id"], ["Target"] = each["Target"] }));
                slot["occupied"] = true;
                slot["expires_delta_at"] = State.Now() + 3600;
                slot.Remove("cooldown_expires_delta_at");
                return new JObject { ["Success"] = true, ["slot_id"] = slot["id"], ["Slot"] = Slot(slot) };
            });
            d.On("MerchantTasks", "fulfillMerchantTask", a =>
            {
                var slot = Merchant(s, (int)a[0]);
                if (!(bool)slot["occupied"]) throw new ServerError(Dispatcher.Refused, "merchant slot " + a[0] + " has no task");
                var sold = new JArray();
                int money = 0, xp = 0;
                foreach (var task in (JArray)slot["tasks"])
                {
                    int product = (int)task["product_id"], target = (int)task["Target"];
                    if (s.ProductCount(product) < target) throw new ServerError(Dispatcher.TooLittle, "only " + s.ProductCount(product) + " of product " + product);
                }
                foreach (var task in (JArray)slot["tasks"])
                {
                    int product = (int)task["product_id"], target = (int)task["Target"];
                    s.AddProduct(product, -target);
                    int gain = 2 * target * (int)s.Product(product)["sell_price"];
                    money += gain;
                    xp += target * (int)s.Product(product)["collect_xp"];
                    sold.Add(new JObject { ["sell_amount"] = target, ["granted_money"] = gain, ["product_id"] = product, ["Success"] = true });
                }
                s.Grant(money, 0);
                Cooldown(s, slot);
                return new JObject { ["Success"] = true, ["slot_id"] = slot["id"], ["Slot"] = Slot(slot), ["granted_xp"] = s.GrantXp(xp), ["granted_money"] = money, ["products_sold"] = sold };
            });
            d.On("MerchantTasks", "declineTaskInSlot", a =>
            {
                var slot = Merchant(s, (int)a[0]);
                Cooldown(s, slot);
                return new JObject { ["Success"] = true, ["Slot"] = Slot(slot) };
            });
            PaymentServices.On(d, "accelerateMerchantCooldown", a =>
            {
                var slot = Merchant(s, (int)a[0]);
                if (slot["cooldown_expires_delta_at"] == null || (int)slot["cooldown_expires_delta_at"] <= State.Now()) throw new ServerError(Dispatcher.Refused, "merchant slot " + a[0] + " is not cooling down");
                // Priced as the client shows it (MerchantTaskManager.AccelerateMerchant): from 20
                // premium down, by the share of the cooldown (merchant_task_cooldown minutes) spent.
                double cooldown = s.Constant("merchant_task_cooldown");
                double spent = (cooldown - ((int)slot["cooldown_expires_delta_at"] - State.Now()) / 60.0) / cooldown * 100;
                s.Pay((int)System.Math.Ceiling((0.008 * spent * spent - 1.8 * spent + 100) / 100 * 20), "premium");
                slot.Remove("cooldown_expires_delta_at");
                return Slot(slot);
            });
        }

        private static void Empty(JObject slot)
        {
            slot["product_conversion_id"] = null;
            slot["Quantity"] = 0;
            slot.Remove("completion_delta_time_at");
        }

        private static JObject Merchant(State s, int id)
        {
            return s.Find(s.List("merchantSlots"), id, "id", "merchant slot");
        }

        /// <summary>
        /// A merchant slot as answered: a time it doesn't run is null, so that the client, which
        /// lays the answer over its slot, drops its old one.
        /// </summary>
        private static JObject Slot(JObject slot)
        {
            var answer = (JObject)slot.DeepClone();
            foreach (var key in new[] { "cooldown_expires_delta", "expires_delta" })
            {
                if (answer[key + "_at"] == null) answer[key] = null;
            }
            return answer;
        }

        private static void Cooldown(State s, JObject slot)
        {
            slot["occupied"] = false;
            slot["tasks"] = new JArray();
            slot.Remove("expires_delta_at");
            slot["cooldown_expires_delta_at"] = State.Now() + (int)(s.Constant("merchant_task_cooldown") * 60);
        }
    }
}
