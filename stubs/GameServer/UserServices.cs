// A stand-in for the game's server, not the real server: the "user" service (login, account,
// level, balance, statistics, notifications, settings) and the tutorial's "User" service.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UserServices
    {
        // The client's login answers (UserManager).
        private const int Failure = 0;
        private const int IdentityNotFound = -1;
        private const int CredentialInvalid = -3;
        private const int Success = 1;

        public static void Register(Dispatcher d)
        {
            var s = d.State;

            // A banned device is refused; an unknown one becomes a device of the one player.
            d.On("user", "loginAction", a =>
            {
                string device = (string)a[0];
                if (s.List("bannedDevices").Any(each => (string)each == device))
                {
                    return Failure;
                }
                var devices = (JArray)s.User["devices"];
                if (!devices.Any(each => (string)each == device))
                {
                    devices.Add(device);
                }
                s.LoggedIn = true;
                return Success;
            });
            d.On("user", "loginWithUserDataAction", a => UserLogin(s, (string)a[0], (string)a[1], true));
            d.On("user", "validateLogin", a => UserLogin(s, (string)a[0], (string)a[1], false));
            d.On("user", "validateVersion", a => true);
            d.On("user", "changeLoginAndPassword", a =>
            {
                string name = (string)a[0];
                bool same = name == (string)s.User["login"];
                s.User["login"] = name;
                s.User["password"] = a[1];
                return new JObject
                {
                    ["login"] = new JObject { ["success"] = !same, ["state"] = same ? "same_name" : "ok" },
                    ["password"] = new JObject { ["result"] = true }
                };
            });
            d.On("user", "changeUserName", a =>
            {
                string name = (string)a[0];
                bool taken = s.List("friends").Any(each => (string)each["username"] == name);
                if (!taken && name != (string)s.User["Username"])
                {
                    s.User["Username"] = name;
                    // The first name of one's own brings the rewards the name popup shows (action 1).
                    var reward = (bool)s.User["username_validated"] ? null : s.Data["actionRewards"]["1"];
                    if (reward != null) s.Grant((int)reward["balance_gain"], (int)reward["balance_premium_gain"]);
                    s.User["username_validated"] = true;
                    return new JObject { ["Username"] = name, ["Success"] = true };
                }
                return new JObject { ["Username"] = s.User["Username"], ["Success"] = false, ["State"] = taken ? "user_exists" : "same_name" };
            });
            d.On("user", "getAccountSettings", a => AccountSettings(s));
            d.On("user", "getLevelInfo", a => s.LevelInfo());
            d.On("user", "getLevelChallenge", a => s.Data["levelChallenge"]);
            // What the next level unlocks: the client keeps it while old_level is the player's level.
            d.On("user", "getLevelUnlockRewards", a => new JObject
            {
                ["old_level"] = s.User["level"],
                ["new_level"] = (int)s.User["level"] + 1,
                ["Cards"] = new JArray(s.List("cards").Where(each => (int)each["level"] == (int)s.User["level"] + 1)),
                ["Rewards"] = new JArray()
            });
            d.On("user", "getBalance", a => s.Balance());
            d.On("user", "getStartData", a => StartData(d));
            d.On("user", "getStatistics", a => s.Data["statistics"]);
            d.On("user", "getStatistic", a =>
            {
                var value = s.Data["statistics"][(string)a[0]];
                return new JObject { ["TaskType"] = a[0], ["Field"] = a[0], ["Value"] = value ?? 0 };
            });
            d.On("user", "getProductActions", a => s.List("productActions"));
            d.On("user", "getAnimalActions", a => s.List("animalActions"));
            d.On("user", "getNotifications", a => new JArray(s.List("notifications").Where(each => each["fetched"] == null)));
            d.On("user", "setNotificationFetched", a =>
            {
                int id = (int)a[0];
                var notification = s.Find(s.List("notifications"), id, "Id", "notification");
                // The friend card pick (103): the player gets the first card, as the client adds it.
                if ((int)notification["Type"] == 103 && notification["fetched"] == null) s.AddCard((int)notification["Params"]["cards"][0], 1);
                notification["fetched"] = true;
                return id;
            });
            d.On("user", "getSystemNotifications", a =>
            {
                int count = (int)a[0], offset = (int)a[1];
                var all = s.List("systemNotifications");
                return new JObject { ["Data"] = new JArray(all.Skip(offset).Take(count)), ["Total"] = all.Count, ["Offset"] = offset };
            });

            // Settings: each change is kept in the account settings.
            Setting(d, "changeGraphicAnimationsDisabled", "graphic_settings_animations_off", null);
            Setting(d, "changeGraphicVisitorCap", "graphic_settings_visitor_cap", null);
            Setting(d, "changePopupNotificationFilter", "popup_notification_filter", null);
            Setting(d, "changeAvatar", "avatar_id", null);
            Setting(d, "changeInvite", "invite_enabled", true);
            Setting(d, "changeSound", "sound_enabled", true);
            Setting(d, "changePublicNPC", "hide_special_npcs_public", true);
            // The friend feature needs a validated name; without one, turning it on is refused.
            d.On("user", "changeFriendFeatureEnabled", a =>
            {
                bool ok = !(bool)a[0] || (bool)s.User["username_validated"];
                if (ok) s.User["friend_feature_enabled"] = a[0];
                return ok;
            });
            Setting(d, "changeNoAutoAcre", "no_auto_acre", true);
            Setting(d, "changeAutoDeleteAcre", "auto_delete_acre", true);
            d.On("user", "changeEmail", a =>
            {
                bool ok = (string)a[0] == (string)s.User["password"];
                if (ok) s.User["Email"] = a[1];
                return new JObject { ["Result"] = ok, ["Email"] = s.User["Email"] };
            });
            d.On("user", "changePassword", a =>
            {
                bool ok = (string)a[0] == (string)s.User["password"];
                if (ok) s.User["password"] = a[1];
                return ok;
            });
            d.On("user", "deleteAccount", a =>
            {
                bool ok = (string)a[0] == (string)s.User["password"];
                if (ok) s.User["Role"] = 3;
                return ok;
            });

            // The tutorial's service.
            d.On("User", "getTutorialProgress", a => s.List("tutorialProgress"));
            d.On("User", "updateTutorialProgressEntry", a =>
            {
                var entry = (JObject)a[0];
                var tutorial = s.List("tutorialProgress").OfType<JObject>().FirstOrDefault(each => (string)each["Type"] == (string)entry["type"]);
                if (tutorial == null)
                {
                    tutorial = new JObject { ["Type"] = entry["type"], ["fullfilled"] = false, ["Progress"] = new JArray() };
                    s.List("tutorialProgress").Add(tutorial);
                }
                var steps = (JArray)tutorial["Progress"];
                var old = steps.OfType<JObject>().FirstOrDefault(each => (string)each["stepID"] == (string)entry["stepID"]);
                if (old != null) old.Remove();
                steps.Add(entry);
                return new JObject();
            });
            d.On("User", "tutorialFinished", a =>
            {
                var tutorial = s.List("tutorialProgress").OfType<JObject>().FirstOrDefault(each => (string)each["Type"] == (string)a[0]);
                if (tutorial == null) throw new ServerError(Dispatcher.UnknownId, "no tutorial " + a[0]);
                tutorial["fullfilled"] = true;
                return new JObject();
            });
            d.On("User", "registerTutorialUser", a => s.User["Username"]);
        }

        private static int UserLogin(State s, string login, string password, bool logIn)
        {
            if (login != (string)s.User["login"]) return IdentityNotFound;
            if (password != (string)s.User["password"]) return CredentialInvalid;
            if (logIn) s.LoggedIn = true;
            return Success;
        }

        /// <summary>
        /// The account as GetAccountSettingsResponse reads it: the user entry less what only the
        /// stand-in keeps (login, password, devices, level, xp).
        /// </summary>
        private static JObject AccountSettings(State s)
        {
            var settings = (JObject)s.User.DeepClone();
            foreach (var key in new[] { "login", "password", "devices", "level", "xp" })
            {
                settings.Remove(key);
            }
            return settings;
        }

        private static void Setting(Dispatcher d, string method, string key, object answer)
        {
            d.On("user", method, a =>
            {
                d.State.User[key] = a[0];
                return answer == null ? new JObject() : JToken.FromObject(answer);
            });
        }

        /// <summary>
        /// The start-up bundle: each field is the answer of the call it is named after.
        /// </summary>
        private static JObject StartData(Dispatcher d)
        {
            var s = d.State;
            if (!s.LoggedIn) throw new ServerError(Dispatcher.Refused, "not logged in");
            return new JObject
            {
                ["Achievements_getUserAchievementsAndProgress"] = d.Invoke("Achievements", "getUserAchievementsAndProgress"),
                ["Achievements_getAchievements"] = d.Invoke("Achievements", "getAchievements"),
                ["Booster_getBoosterCount"] = d.Invoke("Booster", "getBoosterCount"),
                ["Breeding_getBreedings"] = d.Invoke("Breeding", "getBreedings"),
                ["Employees_getEmployeeData"] = d.Invoke("employees", "getEmployeeData"),
                ["Friends_getUnreadMessageCount"] = d.Invoke("friends", "getUnreadMessageCount"),
                ["Park_getForeignParkState"] = d.Invoke("park", "getForeignParkStateByUserId", s.UserId),
                ["Park_getCompleteParkOfUser"] = d.Invoke("park", "getCompleteParkOfUser", s.UserId),
                ["Payment_getBuyOptions"] = d.Invoke("Payment", "getBuyOptions", (object)null),
                ["Shop_getLibraryCards"] = d.Invoke("Shop", "getLibraryCards"),
                ["Shop_getUnlockCardPrice"] = d.Invoke("Shop", "getUnlockCardPrice"),
                ["Trade_getCardParts"] = d.Invoke("trade", "getCardParts"),
                ["Tasks_getTasks"] = d.Invoke("Tasks", "getTasks"),
                ["Tasks_getStoryTasksInfo"] = d.Invoke("tasks", "getStoryTasksInfo"),
                ["Tasks_UserTasksAndProgress"] = d.Invoke("Tasks", "getUserTasksAndProgress"),
                ["User_getStatistics"] = d.Invoke("user", "getStatistics"),
                ["User_getAccountSettings"] = d.Invoke("user", "getAccountSettings"),
                ["User_getBalance"] = d.Invoke("user", "getBalance"),
                ["User_getAnimalActions"] = d.Invoke("user", "getAnimalActions"),
                ["User_getLevelInfo"] = d.Invoke("user", "getLevelInfo"),
                ["User_getTutorialProgress"] = d.Invoke("User", "getTutorialProgress"),
                ["User_getNotifications"] = d.Invoke("user", "getNotifications"),
                ["Products_getProducts"] = d.Invoke("products", "getProducts"),
                ["Products_getWarehouse"] = d.Invoke("products", "getWarehouse"),
                ["Products_getProductActions"] = d.Invoke("user", "getProductActions"),
                ["Production_getProductConversions"] = d.Invoke("products", "getProductConversions"),
                ["Production_getProductionSlots"] = d.Invoke("products", "getProductionSlots"),
                ["Merchant_getMerchantTaskSlots"] = d.Invoke("MerchantTasks", "getMerchantTaskSlots"),
                ["Market_getMarketSlots"] = d.Invoke("market", "getMarketSlots"),
                ["Customer_getCustomerTaskSlots"] = d.Invoke("CustomerTasks", "getCustomerTaskSlots")
            };
        }
    }
}
