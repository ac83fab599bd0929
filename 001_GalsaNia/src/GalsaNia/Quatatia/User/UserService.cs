/*
 * These are thin client calls for the "user" service. The constructor builds one UpJsonCall per
 * server method and keeps each in a public field; the type argument of a field is the type its
 * answer is read as. Each public method passes its own field and its arguments to Queue. Queue
 * takes a fresh message from RemoteServices, lets the call write its method and arguments into it,
 * and hands the call and the message back to RemoteServices together. No method here waits for or
 * returns the answer.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.DataTransfer;
using Galsania.Quatatia.Modules.StartData.DataTransfer;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.User
{
	/// <summary>
	/// Calls of the "user" service: login, account, level, balance, statistics and notifications.
	/// Each public method prepares a message with the arguments in the order the server expects
	/// and queues it; the answer arrives on the matching call.
	/// </summary>
	public class UserService : BaseService
	{
		/// <summary>
		/// Each call handle is created once, in the constructor, and is never replaced. For
		/// example, loginAction reads its answer as a nullable int, which is the user id that
		/// LoginAction says the server returns.
		/// </summary>
		public UpJsonCall<int?> loginAction;
		public UpJsonCall<int?> loginWithUserDataAction;
		public UpJsonCall<int?> validateLogin;
		public UpJsonCall<bool> validateVersion;
		public UpJsonCall<JToken> changeLoginAndPassword;
		public UpJsonCall<ChangeUserNameResponse> changeUserName;
		public UpJsonCall<GetAccountSettingsResponse> getAccountSettings;
		public UpJsonCall<GetLevelInfoResponse> getLevelInfo;
		public UpJsonCall<VOLevelChallenge> getLevelChallenge;
		public UpJsonCall<GetLevelUnlockRewardsResponse> getLevelUnlockRewards;
		public UpJsonCall<Balance> getBalance;
		public UpJsonCall<GetStartDataResponse> getStartData;
		public UpJsonCall<Dictionary<string, float>> getStatistics;
		public UpJsonCall<GetStatisticResponse> getStatistic;
		public UpJsonCall<List<ProductAction>> getProductActions;
		public UpJsonCall<List<AnimalAction>> getAnimalActions;
		public UpJsonCall<GetNotificationsResponse> getNotifications;
		public UpJsonCall<int> setNotificationFetched;

		/// <summary>
		/// The base class gets "user" as the service name, in the same way PaymentController passes
		/// "Payment". Each call name passed to UpJsonCall below is a method within that service.
		/// </summary>
		public UserService(IRemoteServices remoting) : base(remoting, "user")
		{
			loginAction = new UpJsonCall<int?>(this, "loginAction");
			loginWithUserDataAction = new UpJsonCall<int?>(this, "loginWithUserDataAction");
			validateLogin = new UpJsonCall<int?>(this, "validateLogin");
			validateVersion = new UpJsonCall<bool>(this, "validateVersion");
			changeLoginAndPassword = new UpJsonCall<JToken>(this, "changeLoginAndPassword");
			changeUserName = new UpJsonCall<ChangeUserNameResponse>(this, "changeUserName");
			getAccountSettings = new UpJsonCall<GetAccountSettingsResponse>(this, "getAccountSettings");
			getLevelInfo = new UpJsonCall<GetLevelInfoResponse>(this, "getLevelInfo");
			getLevelChallenge = new UpJsonCall<VOLevelChallenge>(this, "getLevelChallenge");
			getLevelUnlockRewards = new UpJsonCall<GetLevelUnlockRewardsResponse>(this, "getLevelUnlockRewards");
			getBalance = new UpJsonCall<Balance>(this, "getBalance");
			getStartData = new UpJsonCall<GetStartDataResponse>(this, "getStartData");
			getStatistics = new UpJsonCall<Dictionary<string, float>>(this, "getStatistics");
			getStatistic = new UpJsonCall<GetStatisticResponse>(this, "getStatistic");
			getProductActions = new UpJsonCall<List<ProductAction>>(this, "getProductActions");
			getAnimalActions = new UpJsonCall<List<AnimalAction>>(this, "getAnimalActions");
			getNotifications = new UpJsonCall<GetNotificationsResponse>(this, "getNotifications");
			setNotificationFetched = new UpJsonCall<int>(this, "setNotificationFetched");
		}

		/// <summary>
		/// Queue creates a new message every time, so two queued uses of the same call never share
		/// arguments. The arguments go over in the order given, and nothing here checks their
		/// number or types against the server method.
		/// </summary>
		private void Queue<T>(UpJsonCall<T> call, params object[] args)
		{
			var message = RemoteServices.CreateMessage();
			call.PrepareMessage(message, args);

			RemoteServices.QueueMessage(call, message);
		}

		/// <summary>
		/// Logs in by device id; the answer is the user id.
		/// </summary>
		public void LoginAction(string deviceId, string deviceLang, Dictionary<string, string> clientInformation)
		{
			// The argument order here is the order the server reads them: device id, device
			// language, then client information.
			Queue(loginAction, deviceId, deviceLang, clientInformation);
		}

		public void LoginWithUserDataAction(string username, string password, string deviceLang, Dictionary<string, string> clientInformation)
		{
			Queue(loginWithUserDataAction, username, password, deviceLang, clientInformation);
		}

		public void ValidateLogin(string username, string password)
		{
			Queue(validateLogin, username, password);
		}

		public void ValidateVersion(string gameVersion)
		{
			Queue(validateVersion, gameVersion);
		}

		public void ChangeLoginAndPassword(string username, string password)
		{
			Queue(changeLoginAndPassword, username, password);
		}

		public void ChangeUserName(string newName)
		{
			Queue(changeUserName, newName);
		}

		public void GetAccountSettings()
		{
			// With no arguments, the params array is empty, so the message carries the call name
			// only.
			Queue(getAccountSettings);
		}

		public void GetLevelInfo()
		{
			Queue(getLevelInfo);
		}

		public void GetLevelChallenge()
		{
			Queue(getLevelChallenge);
		}

		public void GetLevelUnlockRewards()
		{
			Queue(getLevelUnlockRewards);
		}

		public void GetBalance()
		{
			Queue(getBalance);
		}

		public void GetStartData()
		{
			Queue(getStartData);
		}

		public void GetStatistics()
		{
			Queue(getStatistics);
		}

		public void GetStatistic(string statName)
		{
			Queue(getStatistic, statName);
		}

		public void GetNotifications()
		{
			Queue(getNotifications);
		}

		/// <summary>
		/// Marks a notification as fetched; param may be null.
		/// </summary>
		public void SetNotificationFetched(int id, Dictionary<string, object> param)
		{
			// Two values are passed, so params builds a two-element array. A null param therefore
			// travels as a null second argument; it is not taken as a null array.
			Queue(setNotificationFetched, id, param);
		}
	}
}
