using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices
{
	/// <summary>
	/// Calls of the "util" service: the game constants and the localization table, read whole, in
	/// parts or one text at a time.
	/// </summary>
	public class UtilService : BaseService
	{
		public UpJsonCall<GetGameConstantsTableResponse> getGameConstantsTable;
		public UpJsonCall<GetLocalizationTableResponse> getLocalizationPart;
		public UpJsonCall<GetLocalizationResponse> getLocalization;

		public UtilService(IRemoteServices remoting) : base(remoting, "util")
		{
			getGameConstantsTable = new UpJsonCall<GetGameConstantsTableResponse>(this, "getGameConstantsTable");
			getLocalizationPart = new UpJsonCall<GetLocalizationTableResponse>(this, "getLocalizationPart");
			getLocalization = new UpJsonCall<GetLocalizationResponse>(this, "getLocalization");
		}

		public void GetGameConstantsTable()
		{
			var message = RemoteServices.CreateMessage();
			getGameConstantsTable.PrepareMessage(message);

			RemoteServices.QueueMessage(getGameConstantsTable, message);
		}

		/// <summary>
		/// Asks for count entries of the table in the given language, starting at entry offset.
		/// </summary>
		public void GetLocalizationPart(int count, int offset, string language)
		{
			var message = RemoteServices.CreateMessage();
			getLocalizationPart.PrepareMessage(message, count, offset, language);

			RemoteServices.QueueMessage(getLocalizationPart, message);
		}

		/// <summary>
		/// Asks for the single text of the given hash.
		/// </summary>
		public void GetLocalization(string hash)
		{
			var message = RemoteServices.CreateMessage();
			getLocalization.PrepareMessage(message, hash);

			RemoteServices.QueueMessage(getLocalization, message);
		}
	}
}
