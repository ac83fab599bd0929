// A stand-in for the game's server, not the real server: friends, invites, messages and friend
// jobs ("friends"), ignored users ("ignore") and the friend jobs' purchases in "Payment".
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SocialServices
    {
        private const int Inbox = 0, Outbox = 1;
        // A friend's jobs a day, as the client counts them (FriendsManager, the visit's job counter).
        private const int JobsADay = 10;

        public static void Register(Dispatcher d)
        {
            var s = d.State;

            d.On("friends", "getFriends", a =>
            {
                var friends = Friends(s).Where(each => (string)each["State"] != "Deleted").ToList();
                return new JObject
                {
                    ["offset"] = a[1],
                    ["total"] = friends.Count,
                    ["friend_jobs"] = friends.Sum(each => (int)each["jobs_open"]),
                    ["data"] = new JArray(friends.Skip((int)a[1]).Take((int)a[0]).Select(Public))
                };
            });
            d.On("friends", "getFriendSuggestions", a => new JObject { ["data"] = new JArray(s.List("suggestions")) });
            d.On("friends", "getStars", a => Friends(s).Sum(each => (int)each["jobs_done"]) / 10f);
            d.On("friends", "validateInvite", a =>
            {
                string name = (string)a[0];
                var user = s.List("users").Concat(s.List("friends")).FirstOrDefault(each => (string)each["username"] == name);
                bool email = name.Contains("@");
                return new JObject { ["IsEmail"] = email, ["Username"] = name, ["Email"] = email ? name : null, ["State"] = email ? "Email" : user == null ? "Unknown" : (string)(Friend(s, (int)user["id"]) is JObject known ? known["State"] ?? "Accepted" : "New") };
            });
            d.On("friends", "createInviteByUsername", a =>
            {
                var user = s.List("users").OfType<JObject>().FirstOrDefault(each => (string)each["username"] == (string)a[0]);
                if (user == null) return false;
                if (Friend(s, (int)user["id"]) != null) return false;
                var invite = (JObject)user.DeepClone();
                invite["State"] = "Invite";
                invite["jobs_done"] = 0;
                invite["jobs_open"] = 0;
                s.List("friends").Add(invite);
                s.Count("friend_invites", 1);
                return true;
            });
            d.On("friends", "sendInviteMail", a => new JObject { ["email"] = a[0], ["state"] = "sent" });
            d.On("friends", "acceptInvite", a =>
            {
                var friend = Friend(s, (int)a[0]);
                if (friend == null || (string)friend["State"] != "Invite") return new JObject { ["Success"] = false, ["Reason"] = "Unknown" };
                friend["State"] = "Accepted";
                friend["jobs_open"] = JobsADay - (int)friend["jobs_done"];
                return new JObject { ["Success"] = true, ["Reason"] = "Accepted" };
            });
            d.On("friends", "declineInvite", a => Remove(s, (int)a[0], "Invite"));
            d.On("friends", "removeFriend", a => Remove(s, (int)a[0], "Accepted"));
            d.On("friends", "updateNote", a =>
            {
                var friend = Known(s, (int)a[0]);
                friend["Note"] = a[1];
                return new JObject { ["Id"] = a[0], ["Note"] = a[1] };
            });
            d.On("friends", "updateFriendNote", a =>
            {
                var friend = Known(s, (int)a[0]);
                friend["Note"] = a[1];
                return new JObject { ["id"] = a[0], ["note"] = a[1] };
            });
            // Helping a friend's park: each job done gives xp; a friend has jobs_open left.
            d.On("friends", "jobDone", a => JobDone(s, (int)a[0], (int)a[3]));
            d.On("friends", "guildJobDone", a => JobDone(s, (int)a[0], 1));
            d.On("friends", "getFriendJobsLog", a => new JArray(s.List("friendJobsLog").Where(each => (int)each["user_id"] == (int)a[0])));

            // Messages
            d.On("friends", "getMessages", a => Box(s, Inbox, (int)a[0], (int)a[1], true));
            d.On("friends", "getOutboxMessages", a => Box(s, Outbox, (int)a[0], (int)a[1], false));
            d.On("friends", "getUnreadMessageCount", a => s.List("messages").Count(each => (int)each["MessageBox"] == Inbox && (int)each["Type"] == 0));
            d.On("friends", "getMessage", a =>
            {
                var message = s.Find(s.List("messages"), (int)a[0], "Id", "message");
                if ((int)message["Type"] == 0) message["Type"] = 1;
                return message;
            });
            d.On("friends", "deleteMessage", a =>
            {
                s.Find(s.List("messages"), (int)a[0], "Id", "message").Remove();
                return a[0];
            });
            d.On("friends", "deleteMessages", a =>
            {
                foreach (var id in (JArray)a[0])
                {
                    s.Find(s.List("messages"), (int)id, "Id", "message").Remove();
                }
                return a[0];
            });
            d.On("friends", "createMessage", a => Send(s, new JArray(a[0]), (string)a[1], (string)a[2]));
            // Several recipients come as the ids of friends (IFriend.Id).
            d.On("friends", "createMultiMessage", a => Send(s, new JArray(((JArray)a[0]).Select(id => Friend(s, (int)id)?["username"])), (string)a[1], (string)a[2]));

            // Ignored users
            d.On("ignore", "getIgnores", a =>
            {
                var ignores = s.List("ignores");
                return new JObject { ["data"] = new JArray(ignores.Skip((int)a[1]).Take((int)a[0])), ["total"] = ignores.Count, ["offset"] = a[1] };
            });
            d.On("ignore", "createIgnoreByUsername", a =>
            {
                var user = s.List("users").Concat(s.List("friends")).FirstOrDefault(each => (string)each["username"] == (string)a[0]);
                if (user == null) return new JObject { ["success"] = false, ["reason"] = "unknown_user" };
                if (s.List("ignores").Any(each => (int)each["id"] == (int)user["id"])) return new JObject { ["success"] = false, ["reason"] = "already_ignored" };
                var ignored = Public(user);
                ignored["Note"] = a[1];
                s.List("ignores").Add(ignored);
                return new JObject { ["success"] = true };
            });
            d.On("ignore", "removeIgnore", a =>
            {
                var ignored = State.FindOrNull(s.List("ignores"), (int)a[0]);
                if (ignored == null) return false;
                ignored.Remove();
                return true;
            });

            // Friend jobs bought with premium.
            PaymentServices.On(d, "completeFriendJobs", a =>
            {
                var friend = Known(s, (int)a[0]);
                int open = (int)friend["jobs_open"];
                if (open <= 0) throw new ServerError(Dispatcher.Refused, "no open jobs at " + a[0]);
                // The buy option's price the client confirms with the player, once for all open jobs.
                var option = PaymentServices.BuyOption(s, "complete_friend_jobs");
                s.Pay((int)option["price"], option["currency"]);
                var xp = Jobs(s, friend, open);
                return new JObject { ["XpPerJob"] = s.Data["friendJobXp"], ["granted_xp"] = xp };
            });
            PaymentServices.On(d, "completeAllFriendJobs", a =>
            {
                var friends = Friends(s).Where(each => (int)each["jobs_open"] > 0).ToList();
                int open = friends.Sum(each => (int)each["jobs_open"]);
                if (open <= 0) throw new ServerError(Dispatcher.Refused, "no open jobs");
                PaymentServices.PayFor(s, "friendJob", open);
                int xp = 0;
                foreach (var friend in friends)
                {
                    xp += (int)s.Data["friendJobXp"] * (int)friend["jobs_open"];
                    friend["jobs_done"] = (int)friend["jobs_done"] + (int)friend["jobs_open"];
                    friend["jobs_open"] = 0;
                }
                return new JObject { ["Stars"] = open, ["granted_xp"] = s.GrantXp(xp) };
            });
        }

        private static System.Collections.Generic.IEnumerable<JObject> Friends(State s)
        {
            return s.List("friends").OfType<JObject>();
        }

        private static JObject Friend(State s, int id)
        {
            return State.FindOrNull(s.List("friends"), id);
        }

        private static JObject Known(State s, int id)
        {
            var friend = Friend(s, id);
            if (friend == null || (string)friend["State"] != "Accepted") throw new ServerError(Dispatcher.UnknownId, "no friend " + id);
            return friend;
        }

        /// <summary>
        /// A user as VOFriend reads it: less their park and scores.
        /// </summary>
        private static JObject Public(JToken user)
        {
            var answer = (JObject)user.DeepClone();
            answer.Remove("park");
            answer.Remove("parkState");
            answer.Remove("scores");
            return answer;
        }

        private static bool Remove(State s, int id, string state)
        {
            var friend = Friend(s, id);
            if (friend == null || (string)friend["State"] != state) return false;
            friend.Remove();
            return true;
        }

        private static JObject JobDone(State s, int userId, int count)
        {
            var friend = Known(s, userId);
            int done = Math.Max(0, Math.Min(count, (int)friend["jobs_open"]));
            var xp = Jobs(s, friend, done);
            s.List("friendJobsLog").Add(new JObject { ["user_id"] = userId, ["jobs_done"] = done, ["date"] = DateTime.UtcNow, ["jobs_done_player"] = true });
            return new JObject { ["jobs_open"] = friend["jobs_open"], ["jobs_done"] = friend["jobs_done"], ["granted_xp"] = xp };
        }

        private static JObject Jobs(State s, JObject friend, int done)
        {
            friend["jobs_open"] = (int)friend["jobs_open"] - done;
            friend["jobs_done"] = (int)friend["jobs_done"] + done;
            return s.GrantXp(done * (int)s.Data["friendJobXp"]);
        }

        private static JObject Box(State s, int box, int count, int offset, bool inbox)
        {
            var messages = s.List("messages").Where(each => (int)each["MessageBox"] == box).ToList();
            var answer = new JObject { ["Offset"] = offset, ["Total"] = messages.Count, ["Data"] = new JArray(messages.Skip(offset).Take(count)) };
            if (inbox) answer["InboxEnabled"] = true;
            return answer;
        }

        /// <summary>
        /// A message to known users goes to the outbox, answered as the client's
        /// CreateMessageResult: 1 sent, 2 unknown recipient, 8 an ignored recipient.
        /// </summary>
        private static int Send(State s, JArray recipients, string title, string text)
        {
            foreach (var recipient in recipients)
            {
                string name = (string)recipient;
                if (!s.List("friends").Concat(s.List("users")).Any(each => (string)each["username"] == name)) return 2;
                if (s.List("ignores").Any(each => (string)each["username"] == name)) return 8;
            }
            foreach (var recipient in recipients)
            {
                s.List("messages").Add(new JObject
                {
                    ["Id"] = s.NextId(), ["Sender"] = s.User["Username"], ["Receiver"] = recipient, ["Type"] = 1, ["Created"] = DateTime.UtcNow,
                    ["Title"] = title, ["Data"] = text, ["MessageBox"] = Outbox
                });
            }
            return 1;
        }
    }
}
