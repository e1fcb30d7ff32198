/*
 * Provides inert implementations of the scanner, contact import, call integration and store
 * database interfaces. Every void member does nothing, and every query returns a fixed value, so
 * callers get predictable answers with no platform service behind them.
 */
using Material.Icons;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using System.Threading.Tasks;


namespace welvorix.avalonia
{
    public class BarcodeScanner : IBarCodeScanner
    {
        public BarcodeScanner()
        {
        }
        /// <summary>
        /// Returns an already completed task holding a new plain object.
        /// </summary>
        public Task<object> ScanAsync()
        {
            return Task.FromResult<object>(new());
        }
    }

    public class DummyAppleContacts : IAppleContacts
    {
        public void ImportAppleContacts(Group group)
        {
        }
    }

    public class DummyCallKit : ICallKit
    {
        public DummyCallKit()
        {
        }

        public void SetHold(CallDisplayInfo info)
        {
        }

        public void SetActive(CallDisplayInfo info)
        {
        }

        public void SetDisconnected(CallDisplayInfo info, DisconnectReason reason)
        {
        }

        /// <summary>
        /// Always reports the account as disabled.
        /// </summary>
        public bool CheckAccountEnabled()
        {
            return false;
        }

        public void StartIncomingCall(CallDisplayInfo info, string remote)
        {
        }

        public void StartOutgoingCall(int callId, string number)
        {
        }

        public void CreateAccount()
        {
        }
        /// <summary>
        /// The argument is discarded, so CallKitIncomingState keeps returning true whatever is set
        /// here.
        /// </summary>
        public void SetCallKitIncomingState(bool state)
        {
        }

        public bool CallKitIncomingState()
        {
            return true;
        }

        public void EndCalls()
        {
        }
        public void EndUICall(string uuid)
        {
        }

        public void TriggerAnswer(string uuid)
        {
        }

        public void SendTriggerAnswerNotification()
        {
        }

        /// <summary>
        /// Reports success without placing any call.
        /// </summary>
        public bool MakeCall(string number, bool video, string uuid)
        {
            return true;
        }

        public void FinishCall(string uuid)
        {
        }

        public void DidMuteCall(string uuid, bool muted)
        {
        }

        public void DidHoldCall(string uuid, bool hold)
        {
        }

        public void DidEndCall(string uuid)
        {
        }

        public void DidAnswerCall(string uuid)
        {
        }

        public void DidDTMFDigits(string uuid, string digits)
        {
        }

        public void DidGroupCall(string uuid, string groupuuid)
        {
        }

        /// <summary>
        /// No push call is ever pending, and the pending caller name is always empty.
        /// </summary>
        public bool IsPushCallPendingAnswer => false;

        public string PendingPushCallerName => string.Empty;
    }

    public class DummyDB : IStoreDB
    {
        public void QueryTable()
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// Always reports that no database exists.
        /// </summary>
        public bool IsDatabasePresent()
        {
            return false;
        }

        public void DeleteDatabase()
        {
        }

        /// <summary>
        /// OpenRead, QueryTable and Close all do nothing, so the order in which they are called has
        /// no effect.
        /// </summary>
        public void OpenRead()
        {
        }
    }
}
