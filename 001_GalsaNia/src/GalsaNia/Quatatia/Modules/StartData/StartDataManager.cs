/*
 * Caches the start-data response and passes it on. The constructor subscribes to the getStartData
 * completion and error events; completion stores the response and publishes a StartDataMessage,
 * while errors are only logged as warnings. Because subscription happens in the constructor,
 * responses are cached even before initialization, and DeInitializeSelf clears the cache without
 * unsubscribing.
 */
using Galsania.Quatatia.Modules.StartData.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;

namespace Galsania.Quatatia.Modules.StartData
{
	public class StartDataManager : InitializableService
	{

		public StartDataManager(IMessageBus bus, UserService userService)
			: base(bus)
		{
            _userService = userService;
			_userService.getStartData.OnError += OnError;
            _userService.getStartData.OnComplete += getStartData_OnComplete;
		}

		public override int PriorityNum
		{
			get
			{
				return 0;
			}
		}

		#region Public functions
        public DataTransfer.GetStartDataResponse CachedResponse
		{
			get
			{
				return _cachedResponse;
			}
		}
		#endregion

		#region Initialization
		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
			IsInitializedSelf = false;
            // After this, CachedResponse returns null until the next completed call.
            _cachedResponse = null;
		}
		#endregion

		#region rpc callbakcs
		private void OnError(WebError error)
		{
			Logger.Log("[StartData]Error during getStartData: " + error.message, LogLevel.WARNING);
		}

		private void getStartData_OnComplete(DataTransfer.GetStartDataResponse response)
		{
			_cachedResponse = response;
			
			_bus.Publish<StartDataMessage>(new StartDataMessage(this, _cachedResponse));
		}
		#endregion
        public const bool USE_ONE_CALL = true;
        private UserService _userService;
        private DataTransfer.GetStartDataResponse _cachedResponse;
    }

}
