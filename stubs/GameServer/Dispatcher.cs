// A stand-in for the game's server, not the real server: routes each call by "service.method".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// An answer the state can't give: goes out as the wire format's error object.
    /// </summary>
    public class ServerError : Exception
    {
        public readonly int Code;

        public ServerError(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class Dispatcher
    {
        public const int UnknownCall = 1;
        public const int UnknownId = 2;
        public const int TooLittle = 3;
        public const int Refused = 4;
        public const int BadArguments = 5;

        private readonly Dictionary<string, Func<JArray, JToken>> _handlers = new Dictionary<string, Func<JArray, JToken>>();
        public readonly State State;

        public Dispatcher(State state)
        {
            State = state;
        }

        public void On(string service, string method, Func<JArray, JToken> handler)
        {
            _handlers[service + "." + method] = handler;
        }

        /// <summary>
        /// The state keeps a time as "&lt;key&gt;_at" (unix seconds); an answer gives "&lt;key&gt;", the
        /// seconds left from now (the client's DeltaTime fields).
        /// </summary>
        private static JToken Times(JToken token)
        {
            var obj = token as JObject;
            if (obj != null)
            {
                foreach (var property in obj.Properties().ToList())
                {
                    if (property.Name.EndsWith("_at") && property.Value.Type == JTokenType.Integer)
                    {
                        property.Remove();
                        obj[property.Name.Substring(0, property.Name.Length - 3)] = (int)property.Value - State.Now();
                    }
                    else
                    {
                        Times(property.Value);
                    }
                }
            }
            else if (token is JArray)
            {
                foreach (var each in (JArray)token)
                {
                    Times(each);
                }
            }
            return token;
        }

        /// <summary>
        /// Runs another call's handler (the start data gathers the reads of several services).
        /// </summary>
        public JToken Invoke(string service, string method, params object[] args)
        {
            return _handlers[service + "." + method](JArray.FromObject(args));
        }

        public IEnumerable<string> Calls
        {
            get { return _handlers.Keys; }
        }

        /// <summary>
        /// One answer per call, matched by id; a handler's ServerError becomes the call's error.
        /// </summary>
        public JArray Answer(JArray calls)
        {
            var answers = new JArray();
            foreach (JObject call in calls)
            {
                string name = (string)call["service"] + "." + (string)call["method"];
                var args = call["args"] as JArray ?? new JArray();
                var answer = new JObject { ["id"] = call["id"] };
                try
                {
                    Func<JArray, JToken> handler;
                    if (!_handlers.TryGetValue(name, out handler))
                    {
                        throw new ServerError(UnknownCall, "unknown call " + name);
                    }
                    var result = handler(args);
                    answer["result"] = result == null ? JValue.CreateNull() : Times(result.DeepClone());
                }
                catch (ServerError e)
                {
                    answer["error"] = new JObject { ["code"] = e.Code, ["message"] = e.Message };
                }
                catch (Exception e)
                {
                    // Arguments the call can't take (a missing or mistyped one).
                    answer["error"] = new JObject { ["code"] = BadArguments, ["message"] = name + ": " + e.Message };
                }
                Console.WriteLine(name + (answer["error"] != null ? " -> error " + answer["error"]["message"] : ""));
                answers.Add(answer);
            }
            return answers;
        }
    }
}
