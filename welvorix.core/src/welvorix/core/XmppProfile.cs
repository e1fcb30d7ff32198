/*
 * Stores one XMPP account's settings as a bindable object and converts them to an
 * InteropXmppProfile. Every property setter goes through SetField, which ignores equal values and
 * raises PropertyChanged for the changed property. For AccountName or Jid it also raises it for
 * DisplayLabel. Connected and DisplayLabel are NotMapped, so only the other properties take part
 * in database mapping.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace welvorix.core
{
    public class XmppProfile : INotifyPropertyChanged       // XMPP profiles
    {
        public event PropertyChangedEventHandler? PropertyChanged;


        private int _id;
        [Key]
        public int Id
        {
            get { return _id; }
            set { SetField(ref _id, value); }
        }

        private bool _active = false;
        public bool Active
        {
            get { return _active; }
            set { SetField(ref _active, value); }
        }

        private string _accountName = string.Empty;
        public string AccountName
        {
            get { return _accountName; }
            set { SetField(ref _accountName, value); }
        }


        private string _jid = string.Empty;
        public string Jid
        {
            get { return _jid; }
            set { SetField(ref _jid, value); }
        }

        private string _password = string.Empty;
        public string Password
        {
            get { return _password; }
            set { SetField(ref _password, value); }
        }

        private string _domain = string.Empty;
        public string Domain
        {
            get { return _domain; }
            set { SetField(ref _domain, value); }
        }

        private string _resource = string.Empty;
        public string Resource
        {
            get { return _resource; }
            set { SetField(ref _resource, value); }
        }

        private string _displayName = string.Empty;
        public string DisplayName
        {
            get { return _displayName; }
            set { SetField(ref _displayName, value); }
        }

        private string _server = string.Empty;
        public string Server
        {
            get { return _server; }
            set { SetField(ref _server, value); }
        }

        /// <summary>
        /// 5222 is the standard XMPP client port; ToInterop falls back to it too.
        /// </summary>
        private int _port = 5222;
        public int Port
        {
            get { return _port; }
            set { SetField(ref _port, value); }
        }

        private bool _useTLS = true;
        public bool UseTLS
        {
            get { return _useTLS; }
            set { SetField(ref _useTLS, value); }
        }

        private bool _verifyCert = true;
        public bool VerifyCert
        {
            get { return _verifyCert; }
            set { SetField(ref _verifyCert, value); }
        }

        /// <summary>
        /// No range check is applied here or in ToInterop; the value is copied as set.
        /// </summary>
        private int _priority = 5;
        public int Priority
        {
            get { return _priority; }
            set { SetField(ref _priority, value); }
        }

        private bool _accountEnabled = true;
        public bool AccountEnabled
        {
            get { return _accountEnabled; }
            set { SetField(ref _accountEnabled, value); }
        }


        private bool _connected = false;

        [NotMapped]
        public bool Connected
        {
            get { return _connected; }
            set { SetField(ref _connected, value); }
        }

       /// <summary>
       /// Falls back to Jid when AccountName is null or empty: AccountName "" with Jid "user" gives
       /// "user".
       /// </summary>
       [NotMapped]
        public string DisplayLabel => string.IsNullOrEmpty(AccountName) ? Jid : AccountName;

            /// <summary>
            /// Returns true only when the value changed. CallerMemberName fills propertyName with
            /// the calling property's name, so it must be called from that property's setter to
            /// raise the right notification.
            /// </summary>
            private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // DisplayLabel has no setter and is computed from these two properties, so it must be
            // announced whenever either one changes.
            if (propertyName == nameof(AccountName) || propertyName == nameof(Jid))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayLabel)));
            return true;
        }

        /// <summary>
        /// Null strings become empty, and a Port of 0 or below becomes 5222, while 5223 is kept. Id
        /// is copied into ProfileId. AccountEnabled and Connected are not copied. p must not be
        /// null, since its members are read directly.
        /// </summary>
        public static InteropXmppProfile ToInterop(XmppProfile p) => new()
        {
                active = p.Active,
              AccountName = p.AccountName ?? string.Empty,
            Jid = p.Jid ?? string.Empty,
            Password = p.Password ?? string.Empty,
            Domain = p.Domain ?? string.Empty,
            Resource = p.Resource ?? string.Empty,
            DisplayName = p.DisplayName ?? string.Empty,
            Server = p.Server ?? string.Empty,
            Port = p.Port > 0 ? p.Port : 5222,
            ProfileId = p.Id,
            UseTLS = p.UseTLS,
            VerifyCert = p.VerifyCert,
            Priority = p.Priority,

        };
    }
}
