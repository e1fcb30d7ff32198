/*
 * Presents either a SIP profile or an XMPP profile as one bindable item, so a single account list
 * can show both kinds; AccountType chooses which backing object each property reads. Only
 * IsEnabled and IsSelected raise PropertyChanged, and the other properties are recomputed on every
 * read without notifying.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using NetSparkleUpdater.Enums;

using welvorix.core;
using welvorix.dbcontext;
using welvorix.services.interfaces;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Material.Icons;
using System.Net.NetworkInformation;
using welvorix.services;
using Avalonia.Platform;
using System.Net.Http;
using System.Web;

namespace welvorix.avalonia
{
    // Unified view model for account lists
    public class UnifiedAccountItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        
        public Profile? SipProfile { get; set; }
        public XmppProfile? XmppProfile { get; set; }
        public AccountInfo? SipAccountInfo { get; set; }
        
        /// <summary>
        /// XMPP items show the Jid; otherwise the SIP account name is used, falling back to the
        /// profile Username and then to empty.
        /// </summary>
        public string DisplayName => AccountType == "XMPP" 
            ? XmppProfile?.Jid ?? string.Empty 
            : SipAccountInfo?.accountName ?? SipProfile?.Username ?? string.Empty;
            
        /// <summary>
        /// Computed properties treat any value other than "XMPP", including empty, as SIP, while
        /// IsSip is true only for exactly "SIP".
        /// </summary>
        public string AccountType { get; set; } = string.Empty; // "SIP" or "XMPP"
        
        public bool IsActive => AccountType == "XMPP" 
            ? XmppProfile?.Active ?? false 
            : SipProfile?.active ?? false;
        
        public bool IsEnabled
        {
            get => AccountType == "XMPP"
                ? XmppProfile?.AccountEnabled ?? false
                : SipProfile?.AccountEnabled ?? false;
            // Writes through to the backing profile, so the flag lives on the profile object; the
            // notification fires even when neither profile is set.
            set
            {
                if (AccountType == "XMPP" && XmppProfile != null)
                {
                    XmppProfile.AccountEnabled = value;
                }
                else if (SipProfile != null)
                {
                    SipProfile.AccountEnabled = value;
                }

                // notify UI
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
        
        public int ProfileId => AccountType == "XMPP" 
            ? XmppProfile?.Id ?? 0 
            : SipProfile?.ProfileId ?? 0;
        
        /// <summary>
        /// For example, SIP profile 7 gives "SIP_7", so a SIP id and an XMPP id with the same
        /// number stay distinct.
        /// </summary>
        public string UniqueKey => $"{AccountType}_{ProfileId}";

        public bool IsSip => AccountType == "SIP";
        public bool IsXmpp => AccountType == "XMPP";

        /// <summary>
        /// An item without account info reports NOT_REGISTERED.
        /// </summary>
        public RegistrationDisplayState RegState => SipAccountInfo?.state ?? RegistrationDisplayState.NOT_REGISTERED;
        public bool Connected => XmppProfile?.Connected ?? false;

        private bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Raises the notification on every set, even when the value is unchanged.
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
