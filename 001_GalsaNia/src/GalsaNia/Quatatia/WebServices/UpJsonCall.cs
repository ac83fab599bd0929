using System;
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.WebServices
{
    /// <summary>
    /// One method of a server service whose answer is JSON parsed into T. A service keeps its calls
    /// and reuses them: OnComplete and OnError fire for every answer of this call. Call also takes
    /// callbacks for that one request only.
    /// </summary>
    public class UpJsonCall<T> : IWebCall
    {
        private readonly BaseService _service;
        private readonly string _method;
        private readonly Dictionary<WebMessage, KeyValuePair<Action<T>, Action<WebError>>> _callbacks =
            new Dictionary<WebMessage, KeyValuePair<Action<T>, Action<WebError>>>();

        public event Action<T> OnComplete;
        public event Action<WebError> OnError;

        public UpJsonCall(BaseService service, string method)
        {
            _service = service;
            _method = method;
        }

        /// <summary>
        /// Addresses the message to this call's service and method, with the arguments in the
        /// order the server takes them.
        /// </summary>
        public void PrepareMessage(WebMessage message, params object[] args)
        {
            message.Service = _service.Name;
            message.Method = _method;
            message.Args = args ?? new object[0];
        }

        public void Call(Action<T> resultCallback, Action<WebError> errorCallback, params object[] args)
        {
            var message = _service.RemoteServices.CreateMessage();
            PrepareMessage(message, args);
            _callbacks[message] = new KeyValuePair<Action<T>, Action<WebError>>(resultCallback, errorCallback);
            _service.RemoteServices.QueueMessage(this, message);
        }

        /// <summary>
        /// A result that does not parse into T is handled as an error. A response that can
        /// prepare itself (IPreHandleableWebResponse) does so before anyone sees it.
        /// </summary>
        public void HandleResult(WebMessage message, JToken result)
        {
            T value;
            try
            {
                value = RemoteServices.Converter.DeserializeObject<T>(result.ToString(Formatting.None));
            }
            catch (Exception e)
            {
                HandleError(message, new WebError(0, "answer of " + _service.Name + "." + _method + " not understood: " + e.Message));
                return;
            }

            var preHandleable = value as IPreHandleableWebResponse;
            if (preHandleable != null)
            {
                preHandleable.PreHandle();
            }

            var callbacks = TakeCallbacks(message);
            if (callbacks.Key != null)
            {
                callbacks.Key(value);
            }
            if (OnComplete != null)
            {
                OnComplete(value);
            }
        }

        public void HandleError(WebMessage message, WebError error)
        {
            var callbacks = TakeCallbacks(message);
            if (callbacks.Value != null)
            {
                callbacks.Value(error);
            }
            if (OnError != null)
            {
                OnError(error);
            }
        }

        private KeyValuePair<Action<T>, Action<WebError>> TakeCallbacks(WebMessage message)
        {
            KeyValuePair<Action<T>, Action<WebError>> callbacks;
            if (_callbacks.TryGetValue(message, out callbacks))
            {
                _callbacks.Remove(message);
            }
            return callbacks;
        }
    }
}
