/*
 * Carries the result of an email change: a success flag and an email string.
 */
namespace GalsaNia.Quatatia.Modules.Settings.DataTransfer
{
	public class ChangeEmailResponse
	{
		public bool Result { get; set; }
		public string Email { get; set; }
	}
}
