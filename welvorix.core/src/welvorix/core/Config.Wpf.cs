/*
 * Holds branding, licensing, provisioning and feature-switch settings. A default constructor fills
 * in starting values, and a copy constructor carries over a chosen subset from another Config.
 * Only CallBtnColor, ThemeColor and the three image properties raise PropertyChanged, and only
 * when the new value differs from the stored one; the rest are plain auto-properties. Accessor
 * methods such as UseLog() or Version() return the matching field and add no logic. brandProfile
 * must hold at least one Profile before GetProfile or the copy constructor is used, because both
 * call First().
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace WelvoRix.Core
{
    public class Config: INotifyPropertyChanged
    {
        private string callbtncolor;
        private string  themecolor;
        /// <summary>
        /// The image setters compare arrays by reference. Assigning a new array with identical
        /// contents still raises PropertyChanged, while changing the stored array in place raises
        /// nothing.
        /// </summary>
        private byte[] _logoimage;
        private byte[] _incallimage;
        private byte[] _aboutimage;
        
        public event PropertyChangedEventHandler? PropertyChanged;
        
        public int Id { get; set; }
        public int brandedConfig{get; set;}
        public bool licensed { get; set; }
        public bool initialised { get; set; }
        public bool useSMS { get; set; }
        public bool useTunnel { get; set; }
        public bool useEncryption { get; set; }
        public bool useLog { get; set; }
        public bool useG729 { get; set; }
        public bool usesubdomains { get; set; }
        public bool unlimitedLicense { get; set; }
        public bool sessioncloud { get; set; }
        public bool externalProvisioning { get; set; }
        public bool allowVideo { get; set; }
        public int preconfiguredType { get; set; }
        public string operatorcode { get; set; }
        public string cloudid { get; set; }
        public string softwareversion { get; set; }
        /// <summary>
        /// MaxLength(5000) is a data-annotations limit; the property itself accepts any length on
        /// assignment.
        /// </summary>
        [MaxLength(5000)]
        public string DeviceToken { get; set; }
        public string logotextcolor { get; set; }
        public string logobackgroundcolor { get; set; }
        public string contactemail { get; set; }
        public string accountName { get; set; }
        public string pushserverIP { get; set; }
        public string provisioningURL { get; set; }
        public string passwordPlaceholder { get; set; }
        public string usernamePlaceholder { get; set; }
        public string provisionButtonColor { get; set; }
        public string provisionBackgroundColor { get; set; }
        public string provisionTextColor { get; set; }
        public string incomingCallMode { get; set; }
        public string provisioningpassword { get; set; }
        public string provisioningusername { get; set; }
        public bool privatePush { get; set; }
        public bool allowRecording { get; set; }
        public bool externalPush { get; set; }
        public int version { get; set; }
        public bool tlsverify { get; set; }
        public bool updateprovisioning { get; set; }
        public string provisioning_errmsg { get; set; }
        public bool useQRCode { get; set; }
        public string qrCodeText { get; set; }
        public string qrCodeTextColor { get; set; }
        public bool remotePhoneBookEnabled { get; set; }
        public string remotePhoneBookDisplayName { get; set; }

        public string CallBtnColor
        {
            get => callbtncolor;
            set
            {
                // The string != operator compares by value, so setting the same colour text again
                // neither stores nor notifies.
                if (value != callbtncolor)
                {
                    callbtncolor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CallBtnColor)));
                }
            }

        }
        
        public string ThemeColor
        {
            get => themecolor;
            set
            {
                if (value != themecolor)
                {
                    themecolor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ThemeColor)));
                }
            }
        }
        
        public byte[] LogoImage
        {
            get => _logoimage;
            set
            {
                if (value != _logoimage)
                {
                    _logoimage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogoImage)));
                }
            }
        }

        public byte[] IncallImage
        {
            get => _incallimage;
            set
            {
                if (value != _incallimage)
                {
                    _incallimage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IncallImage)));
                }
            }
        }

        public byte[] AboutImage
        {
            get => _aboutimage;
            set
            {
                if (value != _aboutimage)
                {
                    _aboutimage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AboutImage)));
                }
            }
        }
        /// <summary>
        /// Navigation collections start as empty ObservableCollections, so a new Config has no
        /// profile until one is added, and calling GetProfile in that state throws from First().
        /// </summary>
        public virtual ICollection<Profile> brandProfile { get; set; } = new ObservableCollection<Profile>();
        public virtual ICollection<HelpLink> helplinks { get; set; } = new ObservableCollection<HelpLink>();
        public virtual ICollection<PushServer> pushservers { get; set; } = new ObservableCollection<PushServer>();
        /// <summary>
        /// A public field rather than a property, holding each external SIP entry as a string-keyed
        /// dictionary; both constructors replace it with a fresh empty collection.
        /// </summary>
        public ICollection<Dictionary<string, object>> externalsip = new ObservableCollection<Dictionary<string,object>>();
        
        /// <summary>
        /// These are static fields rather than constants, so their values can be reassigned at run
        /// time and cannot be used as switch case labels or attribute arguments.
        /// </summary>
        public static int BASIC = 0;
        public static int ADVANCED = 1;
        public static int PREMIUM = 2;
        
        /// <summary>
        /// Shares the source's brandProfile collection instead of cloning it, so a profile added or
        /// removed through either Config shows up in both. Most branding and feature flags are
        /// copied. cloudid, contact email, push server, provisioning credentials and error text, QR
        /// settings and call button colour are reset, and sessioncloud and allowRecording are
        /// forced true. Id, DeviceToken, the images, helplinks, pushservers, externalPush and
        /// remotePhoneBookEnabled are not copied and keep their type defaults or initializers.
        /// </summary>
        public Config(Config c)
        {
            licensed = c.licensed;
            cloudid = "";
            brandProfile = c.brandProfile;
            brandProfile.First().Config = c.brandProfile.First().Config;
            brandedConfig = c.brandedConfig;
            initialised = c.initialised;
            useSMS = c.useSMS;
            useTunnel = c.useTunnel;
            useEncryption = c.useEncryption;
            tlsverify = c.tlsverify;
            usesubdomains = c.usesubdomains;
            useLog = c.useLog;
            useG729 = c.useG729;
            allowVideo = c.allowVideo;
            unlimitedLicense = c.unlimitedLicense;
            sessioncloud = true;
            preconfiguredType = c.preconfiguredType;
            incomingCallMode = c.incomingCallMode;
            externalProvisioning = c.externalProvisioning;
            provisioningURL = c.provisioningURL;
            usernamePlaceholder = c.usernamePlaceholder;
            passwordPlaceholder = c.passwordPlaceholder;
            provisionBackgroundColor = c.provisionBackgroundColor;
            provisionButtonColor = c.provisionButtonColor;
            provisionTextColor = c.provisionTextColor;
            operatorcode = c.operatorcode;
            accountName = c.accountName;
            softwareversion = c.softwareversion;
            // themecolor and callbtncolor are written to their backing fields directly, so
            // construction raises no PropertyChanged for them.
            themecolor = c.themecolor;
            logotextcolor = c.logotextcolor;
            logobackgroundcolor = c.logobackgroundcolor;
            version = c.version;
            externalsip = new ObservableCollection<Dictionary<string, object>>();
            contactemail = "";
            privatePush = false;
            pushserverIP = "";
            provisioningusername = "";
            provisioningpassword = "";
            provisioning_errmsg = "";
            remotePhoneBookDisplayName = "";
            updateprovisioning = false;
            useQRCode = false;
            qrCodeText = "";
            qrCodeTextColor = "";
            callbtncolor = "#27aa1f";
            allowRecording = true;
        }
        
        /// <summary>
        /// A new Config starts unlicensed and uninitialised with most features off. Video and
        /// recording are allowed, incoming call mode is "Standard", theme colour is #000000 and
        /// call button colour is #27aa1f. Unlike the copy constructor, this one sets DeviceToken to
        /// an empty string.
        /// </summary>
        public Config()
        {
            licensed = false;
            cloudid = "";
            brandedConfig = 0;
            initialised = false;
            useSMS = false;
            useTunnel = false;
            useEncryption = false;
            tlsverify = false;
            usesubdomains = false;
            useLog = false;
            useG729 = false;
            allowVideo = true;
            unlimitedLicense = false;
            sessioncloud = true;
            preconfiguredType = 0;
            incomingCallMode = "Standard";
            externalProvisioning = false;
            provisioningURL = "";
            usernamePlaceholder = "Username";
            passwordPlaceholder = "Password";
            provisionBackgroundColor = "";
            provisionButtonColor = "";
            provisionTextColor = "";
            operatorcode = "";
            accountName = "";
            softwareversion = "";
            DeviceToken = "";
            themecolor = "#000000";
            logotextcolor = "";
            logobackgroundcolor = "";
            version = 0;
            externalsip = new ObservableCollection<Dictionary<string, object>>();
            contactemail = "";
            privatePush = false;
            pushserverIP = "";
            provisioningusername = "";
            provisioningpassword = "";
            provisioning_errmsg = "";
            updateprovisioning = false;
            useQRCode = false;
            qrCodeText = "";
            qrCodeTextColor = "";
            callbtncolor = "#27aa1f";
            allowRecording = true;
        }

        public bool PrivatePush()
        {
            return privatePush;
        }
        
        public string Opcode() 
        {
            return operatorcode;
        }

        /// <summary>
        /// These return the raw ints as stored; nothing in this class maps them to BASIC, ADVANCED
        /// or PREMIUM.
        /// </summary>
        public int BrandedConfig() { return brandedConfig; }
        public int PreconfiguredType() { return preconfiguredType; }
        public string AccountName() { return accountName; }

        public bool Initialised()
        {
            return initialised;
        }
        
        public bool VideoAllowed()
        {
            return allowVideo;
        }

        public bool UseLog()
        {
            return useLog;
        }

        public bool UseSMS()
        {
            return useSMS;
        }
        
        public bool UseG729()
        {
            return useG729;
        }

        public bool UseEncryption()
        {
            return useEncryption;
        }

        public bool UseTunnel()
        {
            return useTunnel;
        }

        public int Version()
        {
            return version;
        }

        /// <summary>
        /// Writes the auto-property directly, so no PropertyChanged is raised for the change.
        /// </summary>
        public void SetInit(bool init)
        {
            this.initialised = init;
        }

        /// <summary>
        /// Returns the first profile in the collection's enumeration order; First() throws
        /// InvalidOperationException when brandProfile is empty.
        /// </summary>
        public Profile GetProfile()
        {
            return brandProfile.First();
        }

    }
}
