/*
 * Holds application-wide settings as a mix of auto-properties and public fields whose starting
 * values are set in the parameterless constructor. The second constructor runs the first and then
 * seeds six default shortcut bindings, taking their display labels from an IStringResource.
 * ShortcutKeys is the only member that raises PropertyChanged, and it does so only when the whole
 * collection is assigned. Adding items or changing any other setting does not raise this class's
 * event. Each audio and camera device selection starts as a new MediaDeviceInfo, and echo
 * cancellation starts on.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelvoRix.Core
{
    public class Preferences : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public bool siplog { get; set; }
        public bool playRingtone { get; set; }
        /// <summary>
        /// Public fields like this one are not properties, so writing them raises no notification
        /// and WPF binding or property-based reflection will not see them.
        /// </summary>
        public string ringtone;
        public bool awake;
        public bool singletouch;
        public bool contactImage;
        public string audiomode;
        public bool autoStart;
        public bool lowbitrate;
        public bool proversion;
        public bool enableIPV6;
        public bool SpeakerMode { get; set; }
        public string defaultpush;
        public bool verifytls { get; set; }
        public bool usecustomringtone;
        public bool enableGlobalVideo { get; set; }
        public bool enableGlobalSMS { get; set; }
        public string videoQuality { get; set; }
        public bool licensed { get; set; }
        public string incomingCallsMode { get; set; }
        public string TelecomMode { get; set; }
        public string nonVoIPdeviceToken { get; set; }
        public string resolvedpush { get; set; }
        /// <summary>
        /// Untyped list, so items are stored as object and readers must cast them; the constructor
        /// starts it empty rather than null.
        /// </summary>
        public ArrayList pushservers;
        public bool customdns { get; set; }
        public string nameserver1 { get; set; }
        public string nameserver2 { get; set; }
        public string language { get; set; }
        public bool StartupEnabled { get; set; }
        public bool EnterSendMessage { get; set; }
        public bool EnterNewLine { get; set; }
        public bool IncomingCallsAlerts { get; set; }
        public bool MessageAlerts { get; set; }
        public bool CallWaitingSounds { get; set; }
        public bool IncomingCallSounds { get; set; }
        public bool MessageSounds { get; set; }
        public bool ShowFullScreenNotif { get; set; }

        public MediaDeviceInfo HeadsetPlayoutSelection { get; set; } = new MediaDeviceInfo();
        public MediaDeviceInfo HeadsetRecordSelection { get; set; } = new MediaDeviceInfo();
        public MediaDeviceInfo SpeakerPlayoutSelection { get; set; } = new MediaDeviceInfo();
        public MediaDeviceInfo SpeakerRecordSelection { get; set; } = new MediaDeviceInfo();
        public MediaDeviceInfo CameraDeviceSelection { get; set; } = new MediaDeviceInfo();
        public MediaDeviceInfo OnRingPlayoutSelection { get; set; } = new MediaDeviceInfo();
        public bool EchoCancellation { get; set; } = true;

        /// <summary>
        /// The constructor replaces this initializer's collection, so the instance seen after
        /// construction is the one created there.
        /// </summary>
        private ICollection<ShortcutKey> _shortcutKeys = new System.Collections.ObjectModel.ObservableCollection<ShortcutKey>();

        public Preferences()
        {
            // Goes through the setter, which raises PropertyChanged, but nothing can have
            // subscribed during construction. Leaving the collection empty is what lets the second
            // constructor's Count check pass.
            ShortcutKeys = new System.Collections.ObjectModel.ObservableCollection<ShortcutKey>();

            verifytls = true;
            siplog = false;
            contactImage = false;
            playRingtone = true;
            // Modes, quality and language are kept as plain strings with no validation in this
            // class, so other code must match these exact spellings.
            videoQuality = "Low";
            incomingCallsMode = "Push";
            nonVoIPdeviceToken = "";
            resolvedpush = "";
            pushservers = new ArrayList();
            customdns = false;
            nameserver1 = "";
            nameserver2 = "";
            autoStart = true;
            TelecomMode = "Default";
            singletouch = false;
            lowbitrate = true;
            language = "English";
            enableGlobalVideo = false;
            enableGlobalSMS = true;
            licensed = true;
            enableIPV6 = false;
            verifytls = true;

            EnterSendMessage = false;
            EnterNewLine = true;
            IncomingCallsAlerts = true;
            MessageAlerts = true;
            CallWaitingSounds = true;
            IncomingCallSounds = true;
            MessageSounds = true;
        }

        /// <summary>
        /// With the base ShortcutKeys, this() has just left the collection empty, so all six
        /// defaults are added. An override of the virtual property that returns a filled collection
        /// would skip them.
        /// </summary>
        public Preferences(IStringResource stringResource) : this()
        {
            if (ShortcutKeys.Count == 0)
            {
                // The arguments are enabled, action id, label, Shift, Ctrl, Alt, Win and key.
                // Every default therefore starts disabled as Shift plus Alt plus a letter, and for
                // this one CreateCombination yields "Shift + Alt + A". The action id is fixed,
                // while the label depends on the string resource.
                ShortcutKeys.Add(new ShortcutKey(false, "AnswerCall", stringResource.GetString("AnswerCall"), true, false, true, false, "A"));
                ShortcutKeys.Add(new ShortcutKey(false, "DeclineCall", stringResource.GetString("Decline"), true, false, true, false, "D"));
                ShortcutKeys.Add(new ShortcutKey(false, "EndCallOp", stringResource.GetString("EndCall"), true, false, true, false, "E"));
                ShortcutKeys.Add(new ShortcutKey(false, "MuteUnmute", stringResource.GetString("MuteOrUnmute"), true, false, true, false, "M"));
                ShortcutKeys.Add(new ShortcutKey(false, "MuteSpeaker", stringResource.GetString("MuteSpeaker"), true, false, true, false, "S"));
                ShortcutKeys.Add(new ShortcutKey(false, "LaunchAccounts", stringResource.GetString("LaunchAccounts"), true, false, true, false, "L"));
            }
        }
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the same collection is
        /// assigned again.
        /// </summary>
        public virtual ICollection<ShortcutKey> ShortcutKeys
        {
            get { return _shortcutKeys; }
            set { _shortcutKeys = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShortcutKeys")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
