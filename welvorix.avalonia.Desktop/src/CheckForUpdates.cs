/*
 * Asks Windows whether a newer version of the installed app package exists and reports the outcome
 * in a dialog. Each availability status maps to a localized message, with English fallback text
 * when the string lookup returns null. Any exception is turned into a message by
 * AppWindow.GetErrorMsg and shown only when that message is non-null. The dialog service and
 * string resource are resolved from the Prism container in the constructor, so the container must
 * be built before this class is created.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Prism.Dialogs;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace welvorix.avalonia
{
	public class CheckForUpdates : services.interfaces.ICheckForUpdates
	{
		IDialogService _dialogService;
		core.IStringResource _stringResource;

		public CheckForUpdates()
		{
			Prism.Ioc.IContainerProvider container = Prism.Ioc.ContainerLocator.Container;
			_dialogService = container.Resolve<IDialogService>();
			_stringResource = container.Resolve<core.IStringResource>();
		}

		public async Task CheckIfUpdateAvailable()
		{
			try
			{
				var result = await global::Windows.ApplicationModel.Package.Current
				.CheckUpdateAvailabilityAsync();

				switch (result.Availability)
				{
					case global::Windows.ApplicationModel.PackageUpdateAvailability.Unknown:
						ShowUpdateDialog(_stringResource.GetString("UnableToCheck") ?? "unknown");
						break;

					case global::Windows.ApplicationModel.PackageUpdateAvailability.NoUpdates:
						ShowUpdateDialog(_stringResource.GetString("ApplicationIsCurrent")  ?? "No updates");
						break;

					case global::Windows.ApplicationModel.PackageUpdateAvailability.Available:
						ShowUpdateDialog(_stringResource.GetString("NewVersionAvailable") ?? "Update available");
						break;

					case global::Windows.ApplicationModel.PackageUpdateAvailability.Required:
						// Required is reported with the same message as Available.
						ShowUpdateDialog(_stringResource.GetString("NewVersionAvailable") ?? "Update available");
						break;

					case global::Windows.ApplicationModel.PackageUpdateAvailability.Error:
						// The extended error text is appended with no separator; a null
						// ExtendedError adds nothing to the message.
						ShowUpdateDialog((_stringResource.GetString("UnableToCheck") ?? "Unable To Check") +
								  result.ExtendedError?.ToString());
						break;
				}
			} catch (Exception ex)
			{
				string errorMsg = AppWindow.GetErrorMsg(_stringResource, ex);
				if (errorMsg != null)
					ShowUpdateDialog(errorMsg);
			}
		}

		private void ShowUpdateDialog(string updateMsg)
		{
			DialogParameters dialogParameters = new DialogParameters();
			// "NoLogoWindow" selects the host window used for the dialog, and "text" carries the
			// message shown in it.
			dialogParameters.Add("WindowName", "NoLogoWindow");
			dialogParameters.Add("text", updateMsg);
			// The callback takes no action for any button result.
			_dialogService.ShowDialog("UpdatesStatus", dialogParameters, r =>
			{
				switch (r.Result)
				{
					case ButtonResult.None:
					case ButtonResult.OK:
						break;

					default:
						break;
				}
			});
		}
	}
}
