/*
 * Asks the Windows package update service about this app's package and reports the outcome in a
 * modal dialog. CheckIfUpdateAvailable maps each availability state to a localized string from
 * IStringResource and passes it to ShowUpdateDialog, which hands it to Prism's dialog service.
 * Exceptions from the query or the dialog are swallowed, so a failed check shows nothing.
 */
using Prism.Services.Dialogs;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Prism.Common;
using System.Windows;
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;

namespace WelvoRix.Windows
    {
    public class CheckForUpdates : ICheckForUpdates
        {
        private IDialogService _dialogService;
        private IStringResource _stringResource;

        public CheckForUpdates(IDialogService dialogService, IStringResource stringResource)
            {
            _dialogService = dialogService;
            _stringResource = stringResource;
            }

        /// <summary>
        /// Each availability state handled below shows exactly one dialog; an exception before the
        /// switch shows none.
        /// </summary>
        public async Task CheckIfUpdateAvailable()
            {

            try
                {
                var pkgUpdate = await Package.Current.CheckUpdateAvailabilityAsync();
                switch (pkgUpdate.Availability)
                    {
                    case global::Windows.ApplicationModel.PackageUpdateAvailability.Unknown:
                        {
                        ShowUpdateDialog(_stringResource.GetString("UnableToCheck"));
                        break;
                        }
                    case global::Windows.ApplicationModel.PackageUpdateAvailability.NoUpdates:
                        {
                        ShowUpdateDialog(_stringResource.GetString("ApplicationIsCurrent"));
                        break;
                        }
                    case global::Windows.ApplicationModel.PackageUpdateAvailability.Available:
                        {
                        ShowUpdateDialog(_stringResource.GetString("NewVersionAvailable"));
                        break;
                        }
                    // Required uses the same NewVersionAvailable text as Available, so the dialog
                    // does not tell a mandatory update apart.
                    case global::Windows.ApplicationModel.PackageUpdateAvailability.Required: 
                        {
                        ShowUpdateDialog(_stringResource.GetString("NewVersionAvailable"));
                        break;
                        }
                    case global::Windows.ApplicationModel.PackageUpdateAvailability.Error:
                        {
                        // ExtendedError may be null; the null-conditional then adds nothing to the
                        // UnableToCheck text.
                        ShowUpdateDialog(_stringResource.GetString("UnableToCheck") + pkgUpdate.ExtendedError?.ToString());
                        break;
                        }

                    }
                }
            catch (Exception ex)
                { 
                }
            }

        /// <summary>
        /// Passes the message under the "text" key to the dialog registered as UpdatesStatus,
        /// hosted in the NoLogoWindow window. The close callback ignores the result.
        /// </summary>
        private void ShowUpdateDialog(string updateMsg)
            {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("text", updateMsg);

            _dialogService.ShowDialog("UpdatesStatus", parameters, (r) =>
            {
            }, "NoLogoWindow");

            }
        }
    }
