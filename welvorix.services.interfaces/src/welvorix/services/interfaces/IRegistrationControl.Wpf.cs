/*
 * Contract for SIP registration and messaging. It creates and destroys the user agent and
 * connection, tracks per-profile push state in PushCallsList, and exposes account DisplayState. It
 * receives registration, BLF, notify and text message callbacks from native code as raw IntPtr and
 * int arguments. State machines are fed through the Process event methods, and profiles are added
 * to or removed from their lists by id or Profile.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using Prism.Events;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IRegistrationControl : IConcurrentMessageHandler
    {
        IBackgroundService Service { get; }

        ISettingsService SettingsService { get; set; }

        ObservableCollection<AccountInfo> DisplayState { get; set; }

        /// <summary>
        /// Maps a profile id to a bool; the Add, Remove, Contains and Clear methods below manage
        /// it.
        /// </summary>
        Dictionary<int, bool> PushCallsList { get; }

        IEventAggregator EventAggregator { get; set; }

        SipStackState CurrentSipStackState();

        DeviceChangedDelegate GetDeviceChangedDelegate();

        void SetAudioService(IAudioService audioService);

        /// <summary>
        /// Same signature as ISipControl.QuerySipStack.
        /// </summary>
        int QuerySipStack(int param);

        /// <summary>
        /// Creation and teardown come in pairs: CreateSIPUserAgent with DestroyUserAgent, and
        /// CreateSIPConnection with StopConnection.
        /// </summary>
        bool CreateSIPUserAgent();

        void DestroyUserAgent();

        bool CreateSIPConnection();

        void StopConnection();

        void LogSipMessage(IntPtr msg);

        void DeviceChanged();

        void IncomingBLFError(IntPtr user, int statusCode);

        void SetPushProfile(int real, int pp);

        void ClearPushCallsList();

        void RemoveFromPushCallsList(int profileId);

        void SyncBlockedRegPushAccounts(int profileId);

        bool PushCallsListContains(int profileId);

        void PushUnregisterBlockedReg();

        void PushProfileRegister(Profile p);

        void PushProfileUnregister(Profile p);

        void IncomingBLFNotify(IntPtr state, IntPtr entity, IntPtr remote, IntPtr local, IntPtr domain, IntPtr from);

        void IncomingNotify(bool showMail, IntPtr IntPtrNewMsg, IntPtr IntPtrOldMsg, IntPtr vmuri, int profile);

        void IncomingTextMessage(int handle, IntPtr textinfoptr, int profile);

        /// <summary>
        /// Returns a long; MessageFailure and MessageSuccess each take an int handle and a code.
        /// </summary>
        long SendSimpleMessage(string dest, int profId, string text);

        void MessageFailure(int handle, int code);

        void MessageSuccess(int handle, int code);

        /// <summary>
        /// Each registration callback takes a profile id and an int code.
        /// </summary>
        void RegisterSuccessCallback(int profile, int code);

        void ReRegisterCallback(int profile, int code);

        void RegisterRetryCallback(int profile, int code);

        void RegisterFailureCallback(int profile, int statuscode);

        void RegisterRemoveCallback(int profile, int code);

        void StartControlledShutdown();

        /// <summary>
        /// The three event processors take registration, tunnel and connection events respectively.
        /// </summary>
        void ProcessEventQueueControl(RegMachineEvent ev);

        void ProcessTunnelEventQueueControl(TunnelStateEvent ev);

        void ProcessConnectionEventQueueControl(ConnectionStateEvent ev);

        void ProcessSIP();

        void StartResipTimerFromNative(bool start);

        void AddToPushCallsList(int profileId, bool value);

        void AddProfileToTMList(Profile p);

        void AddProfileToSMList(Profile p);

        void ClearStateMachines();

        void SetOutgoingProfile(int p);

        void RemoveProfileFromSMList(int profileId);

        void SaveProfiles(Profile p, bool sendNotifications = true);

        void SendAccountEnabledNotification(Profile p);

        void SendAccountDisabledNotification(Profile p);

        void InitNewSIPAccount(Profile p);

        void DeleteSIPAccount(Profile p);

        bool CreateMediaDeviceModule();

        /// <summary>
        /// Same signature as ISipControl.SetOverlayIcon.
        /// </summary>
        void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description);
    }
}
