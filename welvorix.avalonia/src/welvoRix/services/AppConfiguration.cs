/*
 * Reads settings once from a JSON resource embedded in the assembly, binds its "Settings" section
 * to an AppSettings object and serves each value through a getter. AppVersion instead reads
 * assembly attributes on each call. If loading fails in the constructor, the exception is caught,
 * its stack trace goes to the console, and _settings stays unassigned.
 */
using System;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvoRix.services;

/// <summary>
/// Settings come from a JSON file embedded in the assembly under
/// "welvorix.avalonia.appsettings.json", read once at construction; getters never reread it.
/// </summary>
public class AppConfiguration : IAppConfiguration
{
    /// <summary>
    /// Set only by the constructor; every getter reads from this one bound object.
    /// </summary>
    private AppSettings _settings;
    
    public AppConfiguration()
    {
        try
        {
            // Load from embedded resource
            var assembly = Assembly.GetExecutingAssembly();
            // The stream stays open until the try block ends, after Build has read the JSON from
            // it.
            using var stream = assembly.GetManifestResourceStream("welvorix.avalonia.appsettings.json");

            IConfigurationRoot configuration = new ConfigurationBuilder()
                .AddJsonStream(stream)
                .Build();

            // GetRequiredSection throws if "Settings" is absent, which sends control to the catch
            // below; Get binds JSON keys to AppSettings properties by name.
            _settings = configuration.GetRequiredSection("Settings").Get<AppSettings>();
        }
        catch (Exception e)
        {
            // Only the stack trace is printed, not the exception message.
            Console.WriteLine(e.StackTrace);
        }
    }
    
    public bool SessionCloud()
    {
        return _settings.SessionCloud;
    }
    
    public string SessionCloudType()
    {
        return _settings.SessionCloudType;
    }

    public string UpdateUrl()
    {
        return _settings.UpdateUrl;
    }

    public string UpdatePublicKey()
    {
        return _settings.UpdatePublicKey;
    }

    public string AccountName()
    {
        return _settings.AccountName;
    }

    public string ProductName()
    {
        return _settings.ProductName;
    }

    public bool ExternalProvisioning()
    {
        return _settings.ExternalProvisioning;
    }

    public bool LocalProvisioning()
    {
        return _settings.LocalProvisioning;
    }

    public bool QRCode()
    {
        return _settings.QRCode;
    }
    
    public string ProvisioningBackgroundColor()
    {
        return _settings.ProvisioningBackgroundColor;
    }
    
    public string ProvisioningSignInColor()
    {
        return _settings.ProvisioningSignInColor;
    }

    public string ProvisioningTextColor()
    {
        return _settings.ProvisioningTextColor;
    }

    public string ProvisioningSignInTextColor()
    {
        return _settings.ProvisioningSignInTextColor;
    }

    public string UsernamePlaceholder()
    {
        return _settings.UsernamePlaceHolder;
    }

    public string PasswordPlaceholder()
    {
        return _settings.PasswordPlaceHolder;
    }
    
    public string Language()
    {
        return _settings.Language;
    }

    public string AppVersion()
    {
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The informational version comes first; if it is null or empty, the assembly version
            // is used, and if that is also null the result is an empty string.
            var infoVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            // fallback
            return !string.IsNullOrEmpty(infoVersion) ? infoVersion : (assembly.GetName().Version?.ToString() ?? string.Empty);
        }
        catch
        {
            // Any failure while reading the attributes yields an empty string instead of throwing.
            return string.Empty;
        }
    }
    
    
}
