namespace GalsaNia.Quatatia.WebServices
{
	/// <summary>
	/// Map the actuall VOGameParkResponse + WebResponse to this intertface to have
	/// access to the PreHandle method.
	/// </summary>
	public interface IPreHandleableWebResponse
	{
		/// <summary>
		/// Allows WebResponses to implement a PreHandle method.
		/// </summary>
		void PreHandle();
	}
}
