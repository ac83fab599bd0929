// A stand-in for the game's server, not the real server: the "park" service (the park, the
// prototypes, executeBatch with the park's actions, the simulation, a landmark's recharge).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ParkServices
    {
        /// <summary>
        /// A kind of park object: its list in the park, its prototype list and the key that holds
        /// the prototype id in an object.
        /// </summary>
        public class Kind
        {
            public string List, Prototypes, TemplateKey;
        }

        private static readonly Dictionary<string, Kind> Kinds = new Dictionary<string, Kind>
        {
            ["Building"] = new Kind { List = "building", Prototypes = "buildings", TemplateKey = "building_id" },
            ["Animal"] = new Kind { List = "animal", Prototypes = "animals", TemplateKey = "animal_id" },
            ["Decoration"] = new Kind { List = "decoration", Prototypes = "decorations", TemplateKey = "decoration_id" },
            ["Enclosure"] = new Kind { List = "enclosure", Prototypes = "enclosures", TemplateKey = "enclosure_id" },
            ["EnclosureObject"] = new Kind { List = "enclosure_object", Prototypes = "enclosureObjects", TemplateKey = "enclosure_object_id" },
            ["Plant"] = new Kind { List = "plant", Prototypes = "plants", TemplateKey = "plant_id" },
            ["Landmark"] = new Kind { List = "landmark", Prototypes = "landmarks", TemplateKey = "landmark_id" },
            ["Debris"] = new Kind { List = "debris", Prototypes = "debris", TemplateKey = "debris_id" },
            ["Npc"] = new Kind { List = "npcs", Prototypes = "npcs", TemplateKey = "npc_id" }
        };

        public static void Register(Dispatcher d)
        {
            var s = d.State;

            d.On("park", "getCompleteParkOfUser", a =>
            {
                if ((int)a[0] != s.UserId) return Foreign(s, (int)a[0])["park"];
                foreach (var building in s.Park["building"].OfType<JObject>())
                {
                    Income(s, building);
                }
                return s.Park;
            });
            d.On("park", "getGamePrototypes", a => s.Data["prototypes"]);
            d.On("park", "getForeignParkStateByUserId", a => (int)a[0] == s.UserId ? s.Data["parkState"] : Foreign(s, (int)a[0])["parkState"]);
            d.On("park", "getParkSimulation", a =>
            {
                SellFromShelves(s);
                return s.Data["parkSimulation"];
            });
            d.On("park", "rechargeLandmark", a =>
            {
                var landmark = s.Find((JArray)s.Park["landmark"], (int)a[0], "id", "landmark");
                var template = Template(s, Kinds["Landmark"], (int)landmark["landmark_id"]);
                var change = s.Pay((int)template["charge_price"], template["charge_currency"]);
                landmark["charges_left"] = template["charges"];
                return new JObject { ["success"] = true, ["data"] = landmark, ["balance"] = change };
            });
            d.On("park", "executeBatch", a =>
            {
                var results = new JArray();
                foreach (var entry in (JArray)a[0])
                {
                    results.Add(Execute(s, entry as JObject));
                }
                return new JObject { ["batch"] = results, ["batch_id"] = a[2] };
            });
        }

        private static JObject Foreign(State s, int userId)
        {
            var friend = s.Find(s.List("friends"), userId, "id", "user");
            if (friend["park"] == null) throw new ServerError(Dispatcher.UnknownId, "no park of user " + userId);
            return friend;
        }

        public static JObject Template(State s, Kind kind, int id)
        {
            return s.Find((JArray)s.Data["prototypes"][kind.Prototypes], id, "id", kind.Prototypes + " prototype");
        }

        private static JObject Template(State s, string kind, int id)
        {
            return Template(s, Kinds[kind], id);
        }

        /// <summary>
        /// A prototype by the name of its list (e.g. "plants").
        /// </summary>
        public static JObject Template(State s, string[] prototypes, int id)
        {
            return Template(s, Kinds.Values.First(each => each.Prototypes == prototypes[0]), id);
        }

        public static JObject ParkObject(State s, string list, int id)
        {
            return s.Find((JArray)s.Park[list], id, "id", list);
        }

        /// <summary>
        /// A building's income since it was last collected, up to its prototype's max_income.
        /// </summary>
        public static void Income(State s, JObject building)
        {
            var template = Template(s, "Building", (int)building["building_id"]);
            if (building["completed"] != null && !(bool)building["completed"]) return;
            double minutes = (State.Now() - (int)(building["last_collect"] ?? State.Now())) / 60.0;
            building["money"] = Math.Min((double)template["max_income"], (double)template["income"] * minutes) + (int)(building["sold"] ?? 0);
        }

        /// <summary>
        /// A simulation step sells from each stocked market shelf as the client's
        /// MarketEntityModule does; the profit goes to the building's cash box ("sold").
        /// </summary>
        private static void SellFromShelves(State s)
        {
            double rate = (double)s.Data["parkSimulation"]["sold_products_per_market_shelf"];
            foreach (var shelf in s.List("marketShelves").OfType<JObject>().Where(each => each["product_id"].Type != JTokenType.Null && (int)each["stock"] > 0))
            {
                double amount = rate * (double)shelf["sell_amount_factor"] + (double)shelf["sold_fraction"];
                int stock = (int)shelf["stock"], sold = Math.Min(stock, (int)Math.Floor(amount));
                shelf["sold_fraction"] = sold >= stock ? 0 : amount - Math.Floor(amount);
                shelf["stock"] = stock - sold;
                var building = ParkObject(s, "building", (int)shelf["building_instance_id"]);
                building["sold"] = (int)(building["sold"] ?? 0) + (int)Math.Ceiling((double)s.Product((int)shelf["product_id"])["sell_normalized"] * (double)shelf["price_factor"]) * sold;
            }
        }

        /// <summary>
        /// One batch entry, answered in the client's ExecutionBatchResult shape. What the state
        /// can't do answers success false with a reason.
        /// </summary>
        private static JObject Execute(State s, JObject entry)
        {
            string action = entry == null ? "" : (string)entry["action"];
            var result = new JObject { ["action"] = action, ["success"] = true };
            try
            {
                Apply(s, action, entry, result);
            }
            catch (ServerError e)
            {
                result["success"] = false;
                result["reason"] = e.Code == Dispatcher.TooLittle ? "balance" : e.Message;
            }
            return result;
        }

        private static void Apply(State s, string action, JObject entry, JObject result)
        {
            string kindName;
            if (Verb(action, "create", out kindName) && kindName != "Plants" && kindName != "BreededAnimal" && kindName != "EnclosureAttachement")
            {
                Create(s, Kinds[kindName], entry, result, true);
                return;
            }
            if (Verb(action, "update", out kindName))
            {
                var kind = Kinds[kindName];
                var obj = ParkObject(s, kind.List, (int)entry["id"]);
                obj["cell_x"] = entry["cell_x"];
                obj["cell_y"] = entry["cell_y"];
                obj["flipped"] = entry["flipped"];
                Enclosed(entry, obj);
                result["data"] = obj;
                return;
            }
            if (Verb(action, "remove", out kindName) && Kinds.ContainsKey(kindName))
            {
                var kind = Kinds[kindName];
                var obj = ParkObject(s, kind.List, (int)entry["id"]);
                var template = Template(s, kind, (int)obj[kind.TemplateKey]);
                if (kindName == "Debris")
                {
                    // Debris goes once its cleaning (startCleanDebris) has run its time.
                    if (obj["completion_delta_time_at"] == null) throw new ServerError(Dispatcher.Refused, "debris " + obj["id"] + " is not being cleaned");
                    Ready(obj, "completion_delta_time_at", "debris");
                }
                obj.Remove();
                result["data"] = obj;
                if (kindName == "Debris")
                {
                    result["granted_xp"] = s.GrantXp((int)template["clean_xp"]);
                }
                else if (template["card_id"] != null)
                {
                    // A removed object goes back to the inventory as its card.
                    result["card"] = s.AddCard((int)template["card_id"], 1);
                }
                return;
            }

            switch (action)
            {
                case "sellAnimal":
                case "sellPlant":
                {
                    var kind = Kinds[action == "sellAnimal" ? "Animal" : "Plant"];
                    var obj = ParkObject(s, kind.List, (int)entry["id"]);
                    var template = Template(s, kind, (int)obj[kind.TemplateKey]);
                    obj.Remove();
                    result["data"] = obj;
                    result["balance"] = s.Grant(action == "sellAnimal" ? AnimalSellPrice(s, obj, template) : PlantSellPrice(s, template), 0);
                    break;
                }
                case "createPlants":
                {
                    var template = Template(s, "Plant", (int)entry["prototype_id"]);
                    var plants = new JArray();
                    foreach (var cell in (JArray)entry["cells"])
                    {
                        var one = new JObject
                        {
                            ["prototype_id"] = entry["prototype_id"],
                            ["cell_x"] = cell["cellX"],
                            ["cell_y"] = cell["cellY"],
                            ["flipped"] = false
                        };
                        var part = new JObject();
                        Create(s, Kinds["Plant"], one, part, true);
                        plants.Add(part["data"]);
                        result["card"] = part["card"];
                        result["balance"] = part["balance"];
                    }
                    result["data"] = plants.FirstOrDefault();
                    result["objects"] = new JObject { ["plants"] = plants };
                    break;
                }
                case "createBreededAnimal":
                {
                    var breeding = s.Find(s.List("breedings"), (int)entry["breeding_id"], "Id", "breeding");
                    if (!(bool)breeding["rolled"]) throw new ServerError(Dispatcher.Refused, "breeding " + breeding["Id"] + " not rolled");
                    breeding.Remove();
                    Create(s, Kinds["Animal"], entry, result, false);
                    var baby = ParkObject(s, "animal", (int)result["data"]["id"]);
                    baby["current_level"] = breeding["breeded_level"];
                    result["data"] = baby;
                    break;
                }
                case "harvestPlant":
                {
                    var plant = ParkObject(s, "plant", (int)entry["id"]);
                    var template = Template(s, "Plant", (int)plant["plant_id"]);
                    Ready(plant, "completion_delta_time_at", "plant");
                    int product = (int)template["product_id"], amount = (int)template["product_quantity"];
                    Space(s, amount);
                    s.AddProduct(product, amount);
                    Harvested(plant, template);
                    // No plant data in the answer: the client counts the harvest down itself (PlantDataProvider.ActionDone).
                    result["dropped_resources"] = new JArray(Drop(product, amount, plant));
                    result["granted_xp"] = s.GrantXp(HarvestXp(s, template));
                    s.Count("plants_harvested", 1);
                    break;
                }
                case "accelerateGrowingForMany":
                {
                    int xp = 0;
                    foreach (var instance in (JArray)entry["instances"])
                    {
                        var plant = ParkObject(s, "plant", (int)instance["id"]);
                        var template = Template(s, "Plant", (int)plant["plant_id"]);
                        // The prototype gives the speed-up and the interval in minutes.
                        plant["completion_delta_time_at"] = (int)plant["completion_delta_time_at"] - (int)template["water_speedup"] * 60;
                        plant["next_acc_delta_time_at"] = State.Now() + (int)template["water_interval"] * 60;
                        xp += (int)template["water_xp"];
                    }
                    result["granted_xp"] = s.GrantXp(xp);
                    break;
                }
                case "handleManyAnimalFood":
                case "handleManyAnimalCare":
                {
                    string need = action == "handleManyAnimalFood" ? "food" : "care";
                    int xp = 0;
                    var animals = new JArray();
                    foreach (var instance in (JArray)entry["instances"])
                    {
                        var animal = ParkObject(s, "animal", (int)instance["id"]);
                        var template = Template(s, "Animal", (int)animal["animal_id"]);
                        // As the client grants it: the need's xp for each point restored.
                        xp += (int)Math.Ceiling((double)template["need_" + need + "_xp"] * (100 - (double)animal["current_" + need]));
                        animal["current_" + need] = 100;
                        animals.Add(animal);
                    }
                    result["granted_xp"] = s.GrantXp(xp);
                    result["objects"] = new JObject { ["animals"] = animals };
                    break;
                }
                case "handleAnimalProducts":
                {
                    var animal = ParkObject(s, "animal", (int)entry["id"]);
                    var template = Template(s, "Animal", (int)animal["animal_id"]);
                    Ready(animal, "product_completion_delta_at", "animal");
                    int product = (int)template["product_id"], amount = (int)template["product_quantity"];
                    Space(s, amount);
                    s.AddProduct(product, amount);
                    animal["productions_left"] = Math.Max(0, (int)animal["productions_left"] - 1);
                    animal["product_completion_delta_at"] = State.Now() + (int)(s.Product(product)["grow_duration"] ?? 60);
                    result["data"] = animal;
                    result["dropped_resources"] = new JArray(Drop(product, amount, animal));
                    break;
                }
                case "babyGrown":
                {
                    var animal = ParkObject(s, "animal", (int)entry["id"]);
                    Ready(animal, "adult_date_delta_at", "animal");
                    animal.Remove("adult_date_delta_at");
                    animal["productions_left"] = 10;
                    result["data"] = animal;
                    break;
                }
                case "buildingFinished":
                {
                    var building = ParkObject(s, "building", (int)entry["id"]);
                    var template = Template(s, "Building", (int)building["building_id"]);
                    Ready(building, "completion_time_delta_at", "building");
                    building["completed"] = true;
                    building["last_collect"] = State.Now();
                    result["data"] = building;
                    result["granted_xp"] = s.GrantXp((int)(s.Card((int)template["card_id"])["placement_xp"] ?? 0));
                    break;
                }
                case "accelerateBuilding":
                {
                    var building = ParkObject(s, "building", (int)entry["id"]);
                    if (building["acceleration_time_delta_at"] != null && (int)building["acceleration_time_delta_at"] > State.Now())
                    {
                        throw new ServerError(Dispatcher.Refused, "building " + building["id"] + " accelerated too soon");
                    }
                    building["completion_time_delta_at"] = (int)building["completion_time_delta_at"] - (int)building["acceleration_bonus"];
                    building["acceleration_time_delta_at"] = State.Now() + (int)building["acceleration_interval"];
                    result["data"] = building;
                    break;
                }
                case "collectBuilding":
                {
                    var building = ParkObject(s, "building", (int)entry["id"]);
                    Income(s, building);
                    int money = (int)Math.Floor((double)building["money"]);
                    building["money"] = 0;
                    building["sold"] = 0;
                    building["last_collect"] = State.Now();
                    result["data"] = building;
                    result["balance"] = s.Grant(money, 0);
                    result["BalanceGain"] = money;
                    s.Count("money_collected", money);
                    break;
                }
                case "fillEnclosureObject":
                {
                    var obj = ParkObject(s, "enclosure_object", (int)entry["enclosure_object_id"]);
                    result["card"] = s.AddCard((int)entry["card_id"], -1);
                    obj["charged_until_delta_at"] = State.Now() + 3600;
                    result["data"] = obj;
                    break;
                }
                case "createEnclosureAttachement":
                {
                    // The client sends the enclosure's new shape (game_object_data) and its count
                    // of attachments; the attachment takes its card.
                    var enclosure = ParkObject(s, "enclosure", (int)entry["enclosure_id"]);
                    var attachment = s.Find((JArray)s.Data["prototypes"]["attachments"], (int)entry["prototype_id"], "id", "attachment prototype");
                    UseCard(s, s.Card((int)attachment["card_id"]), result);
                    enclosure["game_object_data"] = entry["game_object_data"];
                    enclosure["attachement_count"] = entry["attachement_count"];
                    result["data"] = enclosure;
                    break;
                }
                case "setPath":
                case "setTerrain":
                {
                    var grid = (JObject)s.Park[action == "setPath" ? "path" : "terrain"];
                    string x = (string)entry["cell_x"], y = (string)entry["cell_y"];
                    int prototype = (int)entry["prototype_id"];
                    if (grid[x] == null) grid[x] = new JObject();
                    if (prototype == 98 || prototype == 99)
                    {
                        ((JObject)grid[x]).Remove(y);
                    }
                    else
                    {
                        var attachment = s.Find((JArray)s.Data["prototypes"]["attachments"], prototype, "id", "attachment prototype");
                        // Each tile takes one card, as the client counts them; terrain cleared for
                        // an enclosure extension is free, and so is the acre (terrain 1) the client
                        // lays under a placed plant without a card (PlantPlacementInputMode).
                        if (!(bool)(entry["free"] ?? false) && !(action == "setTerrain" && prototype == 1))
                        {
                            result["card"] = s.AddCard((int)attachment["card_id"], -1);
                        }
                        grid[x][y] = new JObject { ["prototype_id"] = prototype };
                    }
                    break;
                }
                case "addNpc":
                {
                    // The client sends the NPC's card (and no cell: the NPC walks the paths).
                    var template = s.Data["prototypes"]["npcs"].FirstOrDefault(each => (int)each["card_id"] == (int)entry["card_id"]);
                    if (template == null) throw new ServerError(Dispatcher.UnknownId, "no npc of card " + entry["card_id"]);
                    entry["prototype_id"] = template["id"];
                    entry["cell_x"] = entry["cell_x"] ?? 0;
                    entry["cell_y"] = entry["cell_y"] ?? 0;
                    Create(s, Kinds["Npc"], entry, result, true);
                    result["npc"] = result["data"];
                    break;
                }
                case "useNpc":
                {
                    var npc = ParkObject(s, "npcs", (int)entry["id"]);
                    var template = Template(s, "Npc", (int)npc["npc_id"]);
                    // A refused use answers the NPC as it is: the client takes its cooldown back
                    // from it. The answer holds a copy, so it is set again after the use.
                    result["npc"] = npc;
                    Ready(npc, "cooldown_expires_delta_at", "npc");
                    npc["cooldown_expires_delta_at"] = State.Now() + (int)template["cooldown"];
                    result["npc"] = npc;
                    int money = (int)(template["reward_money"] ?? 0);
                    result["rewards"] = new JObject { ["balance_gain"] = money, ["balance_premium_gain"] = 0, ["rewards"] = new JArray(new JObject { ["type"] = "money", ["value"] = money }) };
                    result["balance"] = s.Grant(money, 0);
                    break;
                }
                case "collectLandmarkReward":
                {
                    var landmark = ParkObject(s, "landmark", (int)entry["id"]);
                    if (landmark["charges_left"] != null && (int)landmark["charges_left"] <= 0) throw new ServerError(Dispatcher.Refused, "landmark " + landmark["id"] + " has no charges");
                    if (landmark["charges_left"] != null) landmark["charges_left"] = (int)landmark["charges_left"] - 1;
                    Ready(landmark, "reward_delta_time_at", "landmark");
                    landmark["reward_delta_time_at"] = State.Now() + (int)landmark["reward_duration"];
                    int money = (int)(landmark["reward_money"] ?? 0);
                    result["data"] = landmark;
                    result["rewards"] = new JObject { ["balance_gain"] = money, ["balance_premium_gain"] = 0, ["rewards"] = new JArray() };
                    result["balance"] = s.Grant(money, 0);
                    break;
                }
                case "useBulldozer":
                {
                    result["card"] = s.AddCard((int)entry["card_id"], -1);
                    // Decorations standing in the bulldozer's square go back to the inventory: as
                    // the client's BulldozerInputMode, the card's dimension_bulldozer is the square's
                    // area, from x, y less half the edge (rounded down) to x, y plus half (rounded up).
                    var added = new JArray();
                    int x = (int)entry["x"], y = (int)entry["y"];
                    int edge = (int)Math.Sqrt((int)result["card"]["dimension_bulldozer"]), before = edge / 2, after = edge - before;
                    foreach (var deco in s.Park["decoration"].OfType<JObject>().Where(each => (int)each["cell_x"] >= x - before && (int)each["cell_x"] < x + after && (int)each["cell_y"] >= y - before && (int)each["cell_y"] < y + after).ToList())
                    {
                        int card = (int)Template(s, "Decoration", (int)deco["decoration_id"])["card_id"];
                        s.AddCard(card, 1);
                        added.Add(new JObject { ["card_id"] = card, ["added"] = 1 });
                        deco.Remove();
                    }
                    result["cards"] = added;
                    break;
                }
                case "handleDecorations":
                {
                    // Watered plant decorations: full again, for their need_xp as the client grants it.
                    int xp = 0;
                    foreach (var instance in (JArray)entry["instances"])
                    {
                        var decoration = ParkObject(s, "decoration", (int)instance["id"]);
                        decoration["current_water"] = 100.0;
                        xp += (int)Template(s, "Decoration", (int)decoration["decoration_id"])["need_xp"];
                    }
                    result["granted_xp"] = s.GrantXp(xp);
                    result["Instances"] = entry["instances"];
                    break;
                }
                case "handleWonderProducts":
                {
                    // A charged wonder gives one of its products (weighted by its "probability") and its charge_xp.
                    var wonder = ParkObject(s, "decoration", (int)entry["id"]);
                    var template = Template(s, "Decoration", (int)wonder["decoration_id"]);
                    if (wonder["charge_completion_delta_at"] == null) throw new ServerError(Dispatcher.Refused, "wonder " + wonder["id"] + " is not charged");
                    Ready(wonder, "charge_completion_delta_at", "wonder");
                    var weights = ((JObject)template["probability"]).Properties().ToList();
                    double roll = new Random().NextDouble() * weights.Sum(each => (double)each.Value);
                    var product = weights.First(each => (roll -= (double)each.Value) < 0 || each == weights.Last());
                    Space(s, 1);
                    s.AddProduct(int.Parse(product.Name), 1);
                    wonder.Remove("charge_completion_delta_at");
                    var data = (JObject)wonder.DeepClone();
                    data["charge_completion_delta"] = null;
                    result["data"] = data;
                    result["dropped_resources"] = new JArray(Drop(int.Parse(product.Name), 1, wonder));
                    result["granted_xp"] = s.GrantXp((int)(template["charge_xp"] ?? 0));
                    break;
                }
                case "removeNpc":
                {
                    ParkObject(s, "npcs", (int)entry["id"]).Remove();
                    break;
                }
                default:
                    throw new ServerError(Dispatcher.UnknownCall, "unknown action " + action);
            }
        }

        /// <summary>
        /// A harvest as the client's PlantDataProvider counts it: a tree regrows for its
        /// grow_duration in minutes and, spent, stays to be sold; a crop stays ripe and, spent,
        /// goes. Returns whether the plant went.
        /// </summary>
        public static bool Harvested(JObject plant, JObject template)
        {
            plant["productions_left"] = (int)plant["productions_left"] - 1;
            bool tree = (string)template["plant_type"] == "tree", spent = (int)plant["productions_left"] <= 0;
            if (spent && !tree) plant.Remove();
            else if (spent) plant.Remove("completion_delta_time_at");
            else if (tree) plant["completion_delta_time_at"] = State.Now() + (int)template["grow_duration"] * 60;
            return spent && !tree;
        }

        /// <summary>
        /// A harvest's xp as the client grants it (PlantDataProvider.PrepareHarvest): the plant's
        /// harvest_xp and its product's collect_xp for each unit harvested.
        /// </summary>
        public static int HarvestXp(State s, JObject template)
        {
            var product = s.Find(s.List("products"), (int)template["product_id"], "id", "product");
            return (int)template["harvest_xp"] + (int)product["collect_xp"] * (int)template["product_quantity"];
        }

        /// <summary>
        /// A plant's price as its sell popup shows it (PlantDataProvider.GetDirectSellPrice): its
        /// card's price in coins (a premium price times benefit_factor) times plant_sell_factor.
        /// </summary>
        private static int PlantSellPrice(State s, JObject template)
        {
            return (int)(s.Benefit(s.Card((int)template["card_id"])) * s.Constant("plant_sell_factor"));
        }

        /// <summary>
        /// An animal's price as its sell popup shows it (AnimalDataProvider.GetDirectSellPrice):
        /// its sell_price, raised by the factor of its happiness level and of its level.
        /// </summary>
        private static int AnimalSellPrice(State s, JObject animal, JObject template)
        {
            int price = (int)template["sell_price"], happiness = 5;
            for (int level = 1; level <= 5; level++)
            {
                if ((double)animal["current_happiness"] < s.Constant("animal_happiness_maximum_level_" + level))
                {
                    happiness = level;
                    break;
                }
            }
            double factor = s.Constant("animal_sell_price_happiness_factor_" + happiness) + ((int)animal["current_level"] - 1) * s.Constant("animal_sell_price_factor_for_level");
            return price + (int)(price * factor);
        }

        private static bool Verb(string action, string verb, out string kind)
        {
            kind = null;
            if (action == null || !action.StartsWith(verb) || action.Length == verb.Length) return false;
            kind = action.Substring(verb.Length);
            return Kinds.ContainsKey(kind) || kind == "Plants" || kind == "BreededAnimal" || kind == "EnclosureAttachement";
        }

        /// <summary>
        /// Places a new object from its prototype: one card of the inventory, or when there is
        /// none, the card's price (useCard false: neither, e.g. a bred animal).
        /// </summary>
        private static void Create(State s, Kind kind, JObject entry, JObject result, bool useCard)
        {
            var template = Template(s, kind, (int)entry["prototype_id"]);
            var card = s.Card((int)template["card_id"]);
            if ((int)card["level"] > (int)s.User["level"])
            {
                throw new ServerError(Dispatcher.Refused, "card " + card["id"] + " needs level " + card["level"]);
            }
            if (card["max_build_amount"] != null && (int)card["max_build_amount"] > 0
                && s.Park[kind.List].Count(each => (int)each[kind.TemplateKey] == (int)template["id"]) >= (int)card["max_build_amount"])
            {
                result["card"] = card;
                throw new ServerError(Dispatcher.Refused, "maxBuildAmount");
            }
            if (useCard)
            {
                UseCard(s, card, result);
            }
            var obj = new JObject
            {
                ["id"] = s.NextId(),
                [kind.TemplateKey] = template["id"],
                ["cell_x"] = entry["cell_x"],
                ["cell_y"] = entry["cell_y"],
                ["flipped"] = entry["flipped"] ?? false
            };
            Enclosed(entry, obj);
            int now = State.Now();
            switch (kind.List)
            {
                case "building":
                    obj["money"] = 0;
                    obj["fillage"] = 0;
                    obj["completed"] = (int)template["build_duration"] <= 0;
                    obj["completion_time_delta_at"] = now + (int)template["build_duration"];
                    obj["acceleration_bonus"] = 60;
                    obj["acceleration_interval"] = 60;
                    // A new building may be accelerated at once.
                    obj["acceleration_time_delta_at"] = now;
                    obj["last_collect"] = now;
                    obj["unlocked_premium"] = 0;
                    obj["unlocked_upgrade"] = 0;
                    obj["cur_max_production"] = (string)template["building_type"] == "production" ? 3 : 0;
                    break;
                case "animal":
                    obj["name"] = entry["name"] ?? "";
                    obj["gender"] = entry["gender"] ?? "male";
                    obj["current_food"] = 100;
                    obj["current_care"] = 100;
                    obj["current_happiness"] = 100;
                    obj["current_level"] = 1;
                    obj["productions_left"] = template["max_productions"];
                    obj["product_completion_delta_at"] = now + 60;
                    break;
                case "plant":
                    obj["productions_left"] = template["max_productions"];
                    // grow_duration in minutes, as the client's PlantGrowthModule and card details read it.
                    obj["completion_delta_time_at"] = now + (int)template["grow_duration"] * 60;
                    obj["water_interval"] = template["water_interval"];
                    obj["water_speedup"] = template["water_speedup"];
                    break;
                case "enclosure":
                    obj["attachement_count"] = entry["attachement_count"] ?? 0;
                    break;
                case "enclosure_object":
                    obj["stage"] = 1;
                    obj["current_bonus"] = template["bonus"];
                    break;
                case "npcs":
                    // A new NPC may be used at once.
                    obj["cooldown_expires_delta_at"] = now;
                    break;
                case "landmark":
                    obj["park_id"] = s.Park["park"]["id"];
                    obj["charges_left"] = template["charges"];
                    obj["reward_duration"] = 3600;
                    // The first reward comes after one reward duration, as after a collect.
                    obj["reward_delta_time_at"] = now + (int)obj["reward_duration"];
                    obj["reward_money"] = template["reward_money"] ?? 0;
                    break;
            }
            ((JArray)s.Park[kind.List]).Add(obj);
            result["data"] = obj;
            s.Count(kind.Prototypes + "_placed", 1);
        }

        /// <summary>
        /// Takes one card of the inventory, or when there is none, the card's price, and grants
        /// its placement xp.
        /// </summary>
        private static void UseCard(State s, JObject card, JObject result)
        {
            if (State.Count(card) > 0)
            {
                result["card"] = s.AddCard((int)card["id"], -1);
            }
            else
            {
                result["balance"] = s.Pay((int)card["price"], card["currency"]);
                result["card"] = card;
            }
            result["granted_xp"] = s.GrantXp((int)(card["placement_xp"] ?? 0));
        }

        /// <summary>
        /// The enclosure an animal or enclosure object is placed in (enclosure_id of the batch
        /// entry).
        /// </summary>
        private static void Enclosed(JObject entry, JObject obj)
        {
            if (entry["enclosure_id"] != null)
            {
                obj["enclosure_instance_id"] = entry["enclosure_id"];
            }
        }

        /// <summary>
        /// An object whose time (a "_at" key) hasn't come yet can't be acted on. The client counts
        /// the whole seconds left, so it takes a time as come once less than a second is left.
        /// </summary>
        private static void Ready(JObject obj, string atKey, string what)
        {
            if (obj[atKey] != null && (int)obj[atKey] > State.Now() + 1)
            {
                throw new ServerError(Dispatcher.Refused, what + " " + obj["id"] + " not ready for " + ((int)obj[atKey] - State.Now()) + " s");
            }
        }

        /// <summary>
        /// The warehouse must hold what is added.
        /// </summary>
        public static void Space(State s, int amount)
        {
            int used = s.UserProducts.Sum(each => (int)each["count"]);
            if (used + amount > (int)s.Data["warehouse"]["warehouse_space"])
            {
                throw new ServerError(Dispatcher.Refused, "warehouse_full");
            }
        }

        private static JObject Drop(int product, int amount, JObject at)
        {
            return new JObject { ["id"] = product, ["amount"] = amount, ["cell_x"] = at["cell_x"], ["cell_y"] = at["cell_y"] };
        }
    }
}
