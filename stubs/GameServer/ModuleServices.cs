// A stand-in for the game's server, not the real server: employees ("employees"), breeding
// ("Breeding"), building upgrades ("Upgrades") and the wonder and wishing well, with their
// purchases in "Payment".
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ModuleServices
    {
        public static void Register(Dispatcher d)
        {
            var s = d.State;

            // Employees work at a building, an enclosure or a plant until their contract expires.
            var staff = (JObject)s.Data["employees"];
            d.On("employees", "getEmployeeData", a => staff);
            d.On("employees", "workerAssigned", a =>
            {
                var employee = s.Find((JArray)staff["Employees"], (int)a[0], "id", "employee");
                foreach (var key in new[] { "building_instance_id", "enclosure_instance_id", "plant_instance_id" }) employee[key] = null;
                if (a[1].Type != JTokenType.Null)
                {
                    string place = ((string)a[2]).ToLowerInvariant();
                    string list = place.StartsWith("build") ? "building" : place.StartsWith("enclos") ? "enclosure" : "plant";
                    ParkServices.ParkObject(s, list, (int)a[1]);
                    employee[list + "_instance_id"] = a[1];
                }
                var slots = employee["building_instance_id"].Type == JTokenType.Null ? new JArray()
                    : new JArray(s.List("productionSlots").Where(each => (int)each["building_instance_id"] == (int)employee["building_instance_id"]));
                return new JObject { ["employee_id"] = employee["id"], ["Success"] = true, ["Employee"] = employee, ["production_slots"] = slots, ["buffed_production_slots"] = slots };
            });
            PaymentServices.On(d, "buyEmployee", a =>
            {
                var template = s.Find((JArray)staff["Templates"], (int)a[0], "Id", "employee template");
                if (staff["Employees"].Count() >= (int)staff["Space"]) throw new ServerError(Dispatcher.Refused, "no space for an employee");
                if ((int)template["level"] > (int)s.User["level"]) throw new ServerError(Dispatcher.Refused, "employee " + a[0] + " needs level " + template["level"]);
                s.Pay((int)template["price"], template["Currency"]);
                var employee = new JObject
                {
                    ["id"] = s.NextId(),
                    ["employee_id"] = template["Id"],
                    ["employee_expires_delta_at"] = State.Now() + (int)((double)template["Duration"] * 86400),
                    ["building_instance_id"] = null,
                    ["enclosure_instance_id"] = null,
                    ["plant_instance_id"] = null,
                    // With no gender asked for, the server picks one.
                    ["Gender"] = a[1].Type == JTokenType.Null ? (staff["Employees"].Count() % 2 == 0 ? "male" : "female") : a[1]
                };
                ((JArray)staff["Employees"]).Add(employee);
                s.Count(Hired(template), 1);
                return employee;
            });
            PaymentServices.On(d, "extendEmployeeContract", a =>
            {
                var employee = s.Find((JArray)staff["Employees"], (int)a[0], "id", "employee");
                var template = s.Find((JArray)staff["Templates"], (int)employee["employee_id"], "Id", "employee template");
                s.Pay((int)template["price"], template["Currency"]);
                employee["employee_expires_delta_at"] = Math.Max(State.Now(), (int)employee["employee_expires_delta_at"]) + (int)((double)template["Duration"] * 86400);
                s.Count(Hired(template), 1);
                return employee;
            });

            // Breeding: two animals of one enclosure; when the time is up the roll decides.
            d.On("Breeding", "getBreedings", a => s.List("breedings"));
            PaymentServices.On(d, "breed", a =>
            {
                var male = ParkServices.ParkObject(s, "animal", (int)a[0]);
                var female = ParkServices.ParkObject(s, "animal", (int)a[1]);
                if ((string)male["gender"] == (string)female["gender"] || (int)male["animal_id"] != (int)female["animal_id"])
                {
                    throw new ServerError(Dispatcher.Refused, "animals " + a[0] + " and " + a[1] + " can't breed");
                }
                if (s.List("breedings").Any(each => new[] { (int)each["animal_instance_id1"], (int)each["animal_instance_id2"] }.Intersect(new[] { (int)a[0], (int)a[1] }).Any()))
                {
                    throw new ServerError(Dispatcher.Refused, "an animal is breeding");
                }
                var template = ParkServices.Template(s, new[] { "animals" }, (int)male["animal_id"]);
                s.Pay(BreedingPrice(s, male, female, template), "default");
                var breeding = new JObject
                {
                    ["Id"] = s.NextId(),
                    ["enclosure_instance_id"] = male["enclosure_instance_id"],
                    ["animal_instance_id1"] = a[0],
                    ["animal_instance_id2"] = a[1],
                    // breeding_duration is in minutes, as the breeding window shows it.
                    ["completion_delta_time_at"] = State.Now() + (int)template["breeding_duration"] * 60,
                    ["fodder"] = false,
                    ["breeding_prob"] = template["breeding_prob"],
                    ["rolled"] = false,
                    ["breeded_level"] = 0
                };
                s.List("breedings").Add(breeding);
                return breeding;
            });
            PaymentServices.On(d, "buyBreedingFodder", a =>
            {
                var breeding = s.Find(s.List("breedings"), (int)a[0], "Id", "breeding");
                if ((bool)breeding["fodder"]) throw new ServerError(Dispatcher.Refused, "breeding " + a[0] + " has fodder");
                // Priced as the client shows it (BreedingManager.CalculateFertilityPrice): half the
                // sell value one level adds to the animal, over benefit_factor, rounded up, in premium.
                var animal = ParkServices.ParkObject(s, "animal", (int)breeding["animal_instance_id1"]);
                var template = ParkServices.Template(s, new[] { "animals" }, (int)animal["animal_id"]);
                s.Pay((int)Math.Ceiling((int)template["sell_price"] * s.Constant("animal_sell_price_factor_for_level") * 0.5 / s.Constant("benefit_factor")), "premium");
                breeding["fodder"] = true;
                return breeding;
            });
            // The roll: fodder always succeeds, otherwise a breeding_prob of at least one half.
            d.On("Breeding", "rollFinishedBreeding", a =>
            {
                var breeding = s.Find(s.List("breedings"), (int)a[0], "Id", "breeding");
                if ((int)breeding["completion_delta_time_at"] > State.Now()) throw new ServerError(Dispatcher.Refused, "breeding " + a[0] + " not finished");
                bool success = (bool)breeding["fodder"] || (float)breeding["breeding_prob"] >= 0.5f;
                int level = 0;
                if (success)
                {
                    level = Math.Max((int)ParkServices.ParkObject(s, "animal", (int)breeding["animal_instance_id1"])["current_level"],
                        (int)ParkServices.ParkObject(s, "animal", (int)breeding["animal_instance_id2"])["current_level"]) + 1;
                    breeding["rolled"] = true;
                    breeding["breeded_level"] = level;
                    s.Count("breeding", 1);
                }
                else
                {
                    breeding.Remove();
                }
                return new JObject { ["breeding_id"] = a[0], ["Success"] = success, ["breeded_level"] = level };
            });

            // Upgrades of a building, from the prototypes' upgrade list.
            d.On("Upgrades", "assumeUpgradeFinished", a =>
            {
                var upgrade = Upgrade(s, (int)a[0]);
                // Done as the client counts it: with less than a second left (DeltaTime truncates).
                bool finished = (bool)upgrade["Finished"] || (int)upgrade["Completion_Delta_Time_at"] <= State.Now() + 1;
                var answer = new JObject { ["upgrade_id"] = a[0], ["finished"] = finished, ["success"] = true, ["completion_delta_time"] = Math.Max(0, (int)upgrade["Completion_Delta_Time_at"] - State.Now()) };
                if (finished && !(bool)upgrade["Finished"])
                {
                    Finish(s, upgrade);
                    answer["granted_xp"] = s.GrantXp((int)UpgradeTemplate(s, (int)upgrade["Upgrade_Id"])["Upgrade_Xp"]);
                }
                return answer;
            });
            PaymentServices.On(d, "buyUpgrade", a =>
            {
                var building = ParkServices.ParkObject(s, "building", (int)a[0]);
                var template = UpgradeTemplate(s, (int)a[1]);
                if ((int)template["Building_id"] != (int)building["building_id"]) throw new ServerError(Dispatcher.Refused, "upgrade " + a[1] + " is not for building " + a[0]);
                if (((JArray)s.Park["Upgrades"]).Any(each => (int)each["Building_Instance_Id"] == (int)a[0] && (int)each["Upgrade_Id"] == (int)a[1])) throw new ServerError(Dispatcher.Refused, "upgrade " + a[1] + " bought");
                if ((int)template["min_level"] > (int)s.User["level"]) throw new ServerError(Dispatcher.Refused, "upgrade " + a[1] + " needs level " + template["min_level"]);
                s.Pay((int)template["price"], template["Currency"]);
                var upgrade = new JObject
                {
                    ["Id"] = s.NextId(),
                    ["Upgrade_Id"] = template["Id"],
                    ["Completion_Delta_Time_at"] = State.Now() + (int)TimeSpan.Parse((string)template["Upgrade_Duration"]).TotalSeconds,
                    ["Finished"] = false,
                    ["Building_Instance_Id"] = a[0]
                };
                ((JArray)s.Park["Upgrades"]).Add(upgrade);
                return upgrade;
            });
            PaymentServices.On(d, "finishUpgrade", a =>
            {
                var upgrade = Upgrade(s, (int)a[1]);
                if ((bool)upgrade["Finished"]) throw new ServerError(Dispatcher.Refused, "upgrade " + a[1] + " is finished");
                PaymentServices.PayFor(s, "finish");
                Finish(s, upgrade);
                upgrade["Completion_Delta_Time_at"] = State.Now();
                var template = UpgradeTemplate(s, (int)upgrade["Upgrade_Id"]);
                return new JObject { ["stage"] = template["Stage"], ["completion_delta_time"] = 0, ["granted_xp"] = s.GrantXp((int)template["Upgrade_Xp"]) };
            });

            // The wonder is refilled with premium; the wishing well takes a donation for xp.
            PaymentServices.On(d, "refillWonder", a =>
            {
                // The wonder's decoration is charged for its prototype's charge price (as its fill
                // pin shows it) and charges for its charge_duration in minutes.
                var wonder = ParkServices.ParkObject(s, "decoration", (int)a[0]);
                var template = ParkServices.Template(s, new[] { "decorations" }, (int)wonder["decoration_id"]);
                if (!(bool)template["chargeable"] || wonder["charge_completion_delta_at"] != null) throw new ServerError(Dispatcher.Refused, "wonder " + a[0] + " is charged");
                s.Pay((int)template["charge_price"], template["charge_currency"]);
                wonder["charge_completion_delta_at"] = State.Now() + (int)template["charge_duration"] * 60;
                return wonder;
            });
            PaymentServices.On(d, "useWishingWell", a =>
            {
                int price = (int)a[0];
                if (price <= 0) throw new ServerError(Dispatcher.Refused, "nothing donated");
                // The client names the donation type, not the well, and pays in coins
                // (WishingWellWindow): xp is the amount times the xp factor, the cooldown the
                // amount times the cooldown factor in minutes.
                var well = s.Park["decoration"].OfType<JObject>().FirstOrDefault(each => (string)ParkServices.Template(s, new[] { "decorations" }, (int)each["decoration_id"])["decoration_type"] == "wishingwell");
                if (well == null) throw new ServerError(Dispatcher.Refused, "no wishing well");
                if ((int?)well["cooldown_expires_delta_at"] > State.Now()) throw new ServerError(Dispatcher.Refused, "wishing well cooling down");
                s.Pay(price, "default");
                well["cooldown_expires_delta_at"] = State.Now() + (int)Math.Floor(price * s.Constant("wishing_well_cooldown_factor")) * 60;
                var donations = (JObject)s.Data["wishingWell"];
                donations["donated"] = (int)donations["donated"] + price;
                int xp = (string)a[1] == "xp" ? (int)Math.Floor(price * s.Constant("wishing_well_xp_factor")) : 0;
                return new JObject { ["granted_xp"] = s.GrantXp(xp), ["production_slots"] = new JArray(), ["wishing_well"] = well };
            });
        }

        /// <summary>
        /// The price the client shows (BreedingManager.CalculateBreedingPrice): the animal card's
        /// price plus the sell bonus of the lower parent's level, weighted by the chance (in percent:
        /// level difference times 5, breeding_prob, the barn's stage bonus) to breed a level higher.
        /// </summary>
        private static int BreedingPrice(State s, JObject male, JObject female, JObject template)
        {
            var card = s.Card((int)template["card_id"]);
            double price = (int)card["price"] * (State.IsPremium(card["currency"]) ? s.Constant("benefit_factor") : 1);
            int max = Math.Max((int)male["current_level"], (int)female["current_level"]), min = Math.Min((int)male["current_level"], (int)female["current_level"]);
            var barn = s.Park["enclosure_object"].FirstOrDefault(each => (int?)each["enclosure_instance_id"] == (int?)male["enclosure_instance_id"]
                && (string)ParkServices.Template(s, new[] { "enclosureObjects" }, (int)each["enclosure_object_id"])["enclosure_object_type"] == "barn");
            double chance = min + max == 20 ? 100 : (max - min) * 5 + (double)template["breeding_prob"] + (barn == null ? 0 : (int)barn["stage"] * s.Constant("breeding_enclosure_object_bonus_per_stage"));
            double factor = s.Constant("animal_sell_price_factor_for_level");
            return (int)(price + price * (min - 1) * factor * (1 - chance / 100) + price * min * factor * chance / 100);
        }

        /// <summary>
        /// The statistic a hire or an extension counts, as the client counts it (BuyEmployeeRequest).
        /// </summary>
        private static string Hired(JToken template)
        {
            return (int)template["Quality"] == 1 ? "employees_apprentice_hired" : "employees_expert_hired";
        }

        private static JObject Upgrade(State s, int id)
        {
            return s.Find((JArray)s.Park["Upgrades"], id, "Id", "upgrade");
        }

        /// <summary>
        /// A finished slot upgrade opens the building's first locked upgrade slot (the client's
        /// SlotUpgradeApplier).
        /// </summary>
        private static void Finish(State s, JObject upgrade)
        {
            upgrade["Finished"] = true;
            if ((string)UpgradeTemplate(s, (int)upgrade["Upgrade_Id"])["Type"] != "Slot") return;
            var slot = s.List("productionSlots").FirstOrDefault(each => (int)each["building_instance_id"] == (int)upgrade["Building_Instance_Id"] && (int)each["Type"] == 1 && (bool)each["Locked"]);
            if (slot != null) slot["Locked"] = false;
        }

        private static JObject UpgradeTemplate(State s, int id)
        {
            return s.Find((JArray)s.Data["prototypes"]["upgrades"], id, "Id", "upgrade prototype");
        }
    }
}
