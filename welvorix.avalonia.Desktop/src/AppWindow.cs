using System;

namespace welvorix.avalonia
{
	/// <summary>
	/// Texts shown to the user for failures of the window's background jobs.
	/// </summary>
	public static class AppWindow
	{
		/// <summary>
		/// The "UnableToCheck" text followed by the exception's message.
		/// </summary>
		public static string GetErrorMsg(core.IStringResource stringResource, Exception ex)
		{
			return (stringResource.GetString("UnableToCheck") ?? "Unable To Check") + ": " + ex.Message;
		}
	}
}
