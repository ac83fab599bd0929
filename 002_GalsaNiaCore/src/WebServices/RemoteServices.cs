/*
 * Batches server calls. QueueMessage collects each call with its message, TimedUpdate turns
 * everything queued into one batch and starts Send, and Send posts the batch as a JSON array,
 * matches the answers to the messages by id and queues one delivery for each message. The
 * deliveries run on TimedUpdate's thread on a later frame, not where the HTTP answer arrives. Each
 * message of a batch is answered with a result or an error, also when the request itself fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using GalsaNia.Core.Application;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Sends queued messages to the Endpoint over HTTP and hands each answer to its call. Nothing
    /// happens between frames: each TimedUpdate, on the game's thread, first delivers the answers
    /// that have come back, then sends all messages queued since in one request (one request at a
    /// time, so the server sees them in queue order). The wire format is in the README.
    /// </summary>
    public class RemoteServices : IRemoteServices, IUpdatable
    {
        /// <summary>
        /// One HttpClient is shared by all instances, since it is meant to be reused across
        /// requests.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The converter shared by the calls and the game's own parsing.
        /// </summary>
        public static IJsonConverter Converter { get; private set; } = new JsonDotNetConverter();

        private readonly List<Pending> _queued = new List<Pending>();
        /// <summary>
        /// Hands work from Send's continuations, which may run on another thread, to the game
        /// thread; the concurrent queue lets both sides use it without a lock.
        /// </summary>
        private readonly ConcurrentQueue<Action> _answers = new ConcurrentQueue<Action>();
        /// <summary>
        /// Send clears this from whatever thread its continuation ends on, while TimedUpdate reads
        /// it on the game thread.
        /// </summary>
        private volatile bool _sending;
        private int _lastId;

        public RemoteServices(IJsonConverter converter)
        {
            Converter = converter;
        }

        public String Endpoint { get; set; }

        public WebMessage CreateMessage()
        {
            // Ids start at 1 and rise for each message this instance creates; Send matches answers
            // back to messages by this id.
            return new WebMessage(++_lastId);
        }

        public void QueueMessage(IWebCall call, WebMessage message)
        {
            _queued.Add(new Pending { Call = call, Message = message });
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Called once a frame. Always returns true.
        /// </summary>
        public Boolean TimedUpdate(float dtime)
        {
            Action answer;
            while (_answers.TryDequeue(out answer))
            {
                answer();
            }

            if (!_sending && _queued.Count > 0)
            {
                // The batch is a copy, so messages queued while it is in flight wait in _queued
                // for a later request.
                var batch = _queued.ToList();
                _queued.Clear();
                // Set before Send, which returns to this frame at its first await, so the next
                // frame cannot start a second request.
                _sending = true;
                Send(batch);
            }
            return true;
        }

        private async void Send(List<Pending> batch)
        {
            try
            {
                // Only id, service, method and args of each message are written into the request
                // body.
                var body = Converter.SerializeObject(batch.Select(each => new
                {
                    id = each.Message.Id,
                    service = each.Message.Service,
                    method = each.Message.Method,
                    args = each.Message.Args
                }));
                using (var response = await Http.PostAsync(Endpoint, new StringContent(body, Encoding.UTF8, "application/json")))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        // A non-success status fails the whole batch, with the status code and the
                        // response body as the error.
                        Fail(batch, new WebError((int)response.StatusCode, text));
                        return;
                    }
                    // Answers are keyed by id, so their order in the response does not matter;
                    // duplicate ids make ToDictionary throw, which fails the batch through the
                    // catch.
                    var answers = JArray.Parse(text).ToDictionary(each => (int)each["id"]);
                    var deliveries = new List<Action>();
                    foreach (var each in batch)
                    {
                        var pending = each;
                        JToken answer;
                        if (!answers.TryGetValue(pending.Message.Id, out answer))
                        {
                            // A message the server did not answer gets an error with code 0
                            // instead of being left waiting.
                            var missing = new WebError(0, "no answer to message " + pending.Message.Id);
                            deliveries.Add(() => pending.Call.HandleError(pending.Message, missing));
                        }
                        else if (answer["error"] != null && answer["error"].Type != JTokenType.Null)
                        {
                            // Reached only when the error member is present and not JSON null;
                            // result is then ignored.
                            var error = answer["error"].ToObject<WebError>();
                            deliveries.Add(() => pending.Call.HandleError(pending.Message, error));
                        }
                        else
                        {
                            // A missing result is passed as a JSON null token, so HandleResult
                            // never receives a C# null.
                            var result = answer["result"] ?? JValue.CreateNull();
                            deliveries.Add(() => pending.Call.HandleResult(pending.Message, result));
                        }
                    }
                    // Deliveries are queued only after every answer is read, so an exception while
                    // reading fails the whole batch instead of answering some messages twice.
                    deliveries.ForEach(_answers.Enqueue);
                }
            }
            catch (Exception e)
            {
                // Network, serialization and parse failures answer every message of the batch with
                // code 0 and the exception's message.
                Fail(batch, new WebError(0, e.Message));
            }
            finally
            {
                // Cleared in finally so a later frame can send again, even after a failure.
                _sending = false;
            }
        }

        private void Fail(List<Pending> batch, WebError error)
        {
            foreach (var each in batch)
            {
                var pending = each;
                // Each delivery keeps its own call and message; all of them share the one error.
                _answers.Enqueue(() => pending.Call.HandleError(pending.Message, error));
            }
        }

        private class Pending
        {
            public IWebCall Call;
            public WebMessage Message;
        }
    }
}
