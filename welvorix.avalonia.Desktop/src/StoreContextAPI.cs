/*
 * Loads the Store license of the running app and reloads it whenever offline licenses change.
 * InitializeLicense gets the default StoreContext once, binds it to the main window's native
 * handle, fetches the license, logs its active and trial state, and subscribes to
 * OfflineLicensesChanged. That handler writes the reloaded license into the same appLicense field.
 * Because the method is async void, callers cannot await it, and its exceptions are only logged to
 * the console.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System;
using Windows.Services.Store;
using WinRT.Interop;

namespace welvorix.avalonia
{
	public class StoreContextAPI : services.interfaces.IStoreContextAPI
	{
		private Windows.Services.Store.StoreContext? context;
		private Windows.Services.Store.StoreAppLicense? appLicense;

		public async void InitializeLicense()
		{
			try
			{
				if (context == null)
				{
					context = Windows.Services.Store.StoreContext.GetDefault();
				}

				if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
				{
					var nativeHwnd = lifetime.MainWindow?.TryGetPlatformHandle()?.Handle;
					if (nativeHwnd.HasValue && context != null)
					{
						// A desktop app must bind StoreContext to a window handle before Store
						// operations that show UI; without a main window handle this step is
						// skipped.
						InitializeWithWindow.Initialize(context, nativeHwnd.Value);
					}
				}

				// get the app's license
				appLicense = await context.GetAppLicenseAsync();

				Console.WriteLine($"License is {(appLicense.IsActive ? "Active" : "Not Active")}");
				if (appLicense.IsActive && appLicense.IsTrial)
				{
					Console.WriteLine($"This is the trial version. Expiration date: {appLicense.ExpirationDate}");
				}
				context.OfflineLicensesChanged += context_OfflineLicensesChanged;
			} catch (Exception ex)
			{
				Console.WriteLine($"InitalizeLicense exception: {ex.Message}");
			}
		}

		private async void context_OfflineLicensesChanged(StoreContext sender, object args)
		{
			// The handler is subscribed only after context has been set, so context is non-null
			// here.
			appLicense = await context!.GetAppLicenseAsync();

			if (appLicense.IsActive)
			{
				if (appLicense.IsTrial)
				{
				}
			}
		}
	}
}
