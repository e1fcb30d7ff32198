/*
 * Drives per-profile SIP registration as a state machine whose states each implement IBase.
 * OnEnter runs when a state becomes current, and OnEvent maps an incoming RegMachineEvent to the
 * next state, with null meaning no transition. Every state works through the RegistrationControl
 * it is given: it writes the DisplayState entry whose profileId equals p, informs observers and
 * sets the desktop taskbar overlay icon. The flow starts in StateInit and moves to
 * StateUnregistered once the SIP stack runs. From there it goes to registered, errored,
 * unregistering or background-unregistered states as registration results and user requests
 * arrive.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using WelvoRix.Core;
using static WelvoRix.Core.Events;

namespace WelvoRix.Business;

/// <summary>
/// RSM has no members of its own; it only groups the state classes as nested types.
/// </summary>
public class RSM
{
    // Registration State Machine implementation
    //
    // Note the event names are misnomers - RegisterStatus are programmatic power-state changes
    // via UX buttons for the most part whereas register events are those received from SIP
    public class StateInit : IBase
    {
        /// <summary>
        /// The initial state does nothing on entry and waits for REG_INIT.
        /// </summary>
        public IBase OnEnter(RegistrationControl control, int p)
        {
            return null;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;
            
            // An exception thrown here, including one from ev.Id() or from control, is caught and
            // discarded, so the method returns null and the machine stays in StateInit.
            try
            {
                switch (ev.Id())
                {
                    // REG_INIT moves on only while the stack reports SIP_STACK_RUNNING; a REG_INIT
                    // with the stack in any other state returns null, so a later REG_INIT is
                    // needed to leave StateInit.
                    case EventId.REG_INIT:
                        if (control.CurrentSipStackState() == SipStackState.SIP_STACK_RUNNING)
                            s = new StateUnregistered();
                        break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return s;
        }
    }

    public class StateUnregistered : IBase
    {
        public IBase OnEnter(RegistrationControl control, int p)
        {
            IBase s = null;
            
            try
            {
                // The bool from DetermineRegistration(p) picks the shown status: false gives
                // NOT_REGISTERED and true gives REGISTERING. Either way the machine stays in
                // StateUnregistered until an event moves it.
                if (!control.DetermineRegistration(p))
                {
                    // Single throws if DisplayState has no entry for p, or more than one, and the
                    // catch below then skips the notify and the icon update.
                    control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.NOT_REGISTERED;
                    control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, p);
                }
                else
                {
                    control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTERING;
                    control.InformObserverOfStatus(RegistrationDisplayState.REGISTERING, p);
                }
                
                // update our taskbar icon
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var desktop = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                    if(desktop != null)
                    {
                        // A null MainWindow or a null result from TryGetPlatformHandle makes this
                        // dereference throw, and the catch below absorbs it.
                        IntPtr platformHandle = desktop.MainWindow.TryGetPlatformHandle().Handle;
                        control.SetOverlayIcon(platformHandle, OverlayIconType.kOIT_Regamber, null);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // s is never assigned in this method, so entering StateUnregistered never chains into
            // another state.
            return s;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;
            
            try
            {
                if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    s = new StateBackgroundUnregistered();
                else if (ev.Id() == EventId.UNREGISTER)
                    s = new StateUnregistering();
                else if (ev.Id() == EventId.REG_INIT)
                {
                    // REG_INIT repeats the same display choice as OnEnter without a transition, so
                    // the shown status follows a fresh DetermineRegistration result.
                    if (!control.DetermineRegistration(p))
                    {
                        control.DisplayState.Single(x => x.profileId == p).state =
                            RegistrationDisplayState.NOT_REGISTERED;
                        control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, p);
                    }
                    else
                    {
                        control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTERING;
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTERING, p);
                    }
                 }
                else if (ev.Id() == EventId.REGISTRATION)
                {
                    // The cast assumes every REGISTRATION event is a Registration; an
                    // InvalidCastException is swallowed below and leaves the state unchanged.
                    var regState = ((Registration)ev).RegDisplayState();
                    // REGISTERED moves to StateRegistered. NOT_REGISTERED goes to
                    // StateUnregistering, whose OnEnter calls control.Unregister(p).
                    if (regState == RegistrationDisplayState.REGISTERED)
                        s = new StateRegistered();
                    else if (regState == RegistrationDisplayState.NOT_REGISTERED)
                        s = new StateUnregistering(); // this is the exception! registrations can arrive even though unregistered
                    else if (regState == RegistrationDisplayState.REGISTER_ERROR)
                    {
                        // consider this a rogue registration from another device or restart
                        int reason = ((Registration)ev).Error();
                        // Observers get the error code here, before the transition, because
                        // StateRegisterErrored.OnEnter only sets the display state and the icon.
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, reason);
                        // Both branches enter StateRegisterErrored, so 401, 403 or any other code
                        // ends in the same state.
                        if (reason == 403 || reason == 401)
                            s = new StateRegisterErrored();
                        else
                            s = new StateRegisterErrored();
                    }
                }
                else if (ev.Id() == EventId.SUBSCRIPTION)
                {
                    // The subscription's own ProfileId is passed on, not p, and SUBSCRIPTION never
                    // changes state.
                    var store = ((SubscriptionEvent)ev).Store();
                    int profile = ((SubscriptionEvent)ev).ProfileId();
                    control.UpdateNotificationView(store, profile);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return s;
        }
    }

    public class StateRegisterErrored : IBase
    {
        /// <summary>
        /// The field is static, so one value is shared by every StateRegisterErrored instance and
        /// every profile; it is set to 0 when a NOT_REGISTERED result leaves this state.
        /// </summary>
        private static int mRetry;

        public IBase OnEnter(RegistrationControl control, int p)
        {
            // No try block wraps this OnEnter, nor those of the later states, so failures from
            // Single or the window lookup reach the caller.
            control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTER_ERROR;
            
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                var desktop = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if(desktop != null)
                {
                    IntPtr platformHandle = desktop.MainWindow.TryGetPlatformHandle().Handle;
                    control.SetOverlayIcon(platformHandle, OverlayIconType.kOIT_Regamber, null);
                }
            }
                
            return null;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;
            
            try
            {
                // BACKGROUND_UNREGISTER, UNREGISTER and REG_INIT all leave the error state.
                // REG_INIT here passes through StateUnregistering, which calls
                // control.Unregister(p), instead of going straight to StateUnregistered.
                if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    s = new StateBackgroundUnregistered();
                else if (ev.Id() == EventId.UNREGISTER)
                    s = new StateUnregistering();
                else if (ev.Id() == EventId.REG_INIT)
                    s = new StateUnregistering();
                else if (ev.Id() == EventId.REGISTRATION)
                {
                    var registrationChange = ((Registration)ev).RegDisplayState();
                    if (registrationChange == RegistrationDisplayState.REGISTERED)
                        s = new StateRegistered();
                    else if (registrationChange == RegistrationDisplayState.NOT_REGISTERED)
                    {
                        s = new StateUnregistering();
                        mRetry = 0;
                    }
                    else if (registrationChange == RegistrationDisplayState.REGISTER_ERROR)
                    {
                        // A repeated error keeps this state and returns null. For example, Error()
                        // 503 informs observers with 503, calls ReloadDNS and stays in
                        // StateRegisterErrored, while 408 only informs.
                        int reason = ((Registration)ev).Error();
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, reason);
                        if(reason == 503)
                            control.ReloadDNS();
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return s;
        }
    }

    public class StateRegistered : IBase
    {
        public IBase OnEnter(RegistrationControl control, int p)
        {
            // The display entry and the green icon are set before observers are told, so an
            // observer reading DisplayState already sees REGISTERED.
            control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTERED;
            
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                var desktop = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if(desktop != null)
                {
                    IntPtr platformHandle = desktop.MainWindow.TryGetPlatformHandle().Handle;
                    control.SetOverlayIcon(platformHandle, OverlayIconType.kOIT_Reggreen, null);
                }
            }
            
            control.InformObserverOfStatus(RegistrationDisplayState.REGISTERED, p);
            
            return null;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;

            try
            {
                // Case guards are tested in order and the first match wins. A REGISTRATION event
                // with any other display state, such as REGISTERING, matches no case and keeps the
                // state.
                switch (ev.Id())
                {
                    // user control of network
                    case EventId.REGISTRATION when (((Registration)ev).RegDisplayState() == RegistrationDisplayState.NOT_REGISTERED):
                        s = new StateUnregistering();
                        break;
                    case EventId.BACKGROUND_UNREGISTER:
                        s = new StateBackgroundUnregistered();
                        break;
                    case EventId.UNREGISTER:
                        s = new StateUnregistering();
                        break;
                    case EventId.REGISTRATION when (((Registration)ev).RegDisplayState() == RegistrationDisplayState.REGISTER_ERROR):
                        // An error while registered is reported with its code and always moves to
                        // StateRegisterErrored, whereas StateRegisterErrored itself stays put on
                        // repeated errors.
                        int reason = ((Registration)ev).Error();
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, reason);
                        s = new StateRegisterErrored();
                        break;
                    case EventId.REGISTRATION when ((((Registration)ev).RegDisplayState() == RegistrationDisplayState.NOT_REGISTERED)):
                        s = new StateUnregistering();
                        break;
                    case EventId.SUBSCRIPTION:
                        var store = ((SubscriptionEvent)ev).Store();
                        int profile = ((SubscriptionEvent)ev).ProfileId();
                        control.UpdateNotificationView(store, profile);
                        break;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            
            return s;
        }
    }
    
    public class StateUnregistering : IBase
    {
        
        /// <summary>
        /// The field is static and shared by all instances and profiles; it is reset to 0 when the
        /// unregister completes with NOT_REGISTERED.
        /// </summary>
        private static int mUnregisterRetry = 0;

        public IBase OnEnter(RegistrationControl control, int p)
        {
            // UNREGISTERING is written before control.Unregister(p) runs, so anything reading
            // DisplayState during that call sees the new value.
            control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.UNREGISTERING;

            control.Unregister(p);
            control.InformObserverOfStatus(RegistrationDisplayState.UNREGISTERING, p);
                
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                var desktop = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if(desktop != null)
                {
                    IntPtr platformHandle = desktop.MainWindow.TryGetPlatformHandle().Handle;
                    control.SetOverlayIcon(platformHandle, OverlayIconType.kOIT_Regamber, null);
                }
            }
            
            return null;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;

            try
            {
                // Only REGISTRATION results and BACKGROUND_UNREGISTER are acted on; UNREGISTER,
                // REG_INIT and SUBSCRIPTION are ignored while in this state.
                if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.NOT_REGISTERED)
                {
                    mUnregisterRetry = 0;
                    s = new StateUnregistered();
                }
                else if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.REGISTER_ERROR)
                {
                    // A failed unregister is reported with its code but still ends in
                    // StateUnregistered, whose OnEnter evaluates DetermineRegistration again.
                    int reason = ((Registration)ev).Error();
                    control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, reason);
                    s = new StateUnregistered();
                }
                else if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                {
                    s = new StateBackgroundUnregistered();
                }            
            }
            catch (Exception)
            {
                // ignored
            }

            return s;
        }
    }

    public class StateBackgroundUnregistered : IBase
    {
        public IBase OnEnter(RegistrationControl control, int p)
        {
            // AppTerminateRegister(p) runs first, before the display entry changes.
            control.AppTerminateRegister(p);
            
            // First() throws if UserPreferences is empty. The comparison with "Push" is exact and
            // case-sensitive, so any other value, including null, shows NOT_REGISTERED.
            string mode = control.SettingsService.UserPreferences.First().incomingCallsMode;
            var state = control.DisplayState.Single(x => x.profileId == p);
            
            if (mode == "Push")
            {
                state.state = RegistrationDisplayState.PUSH;
                control.InformObserverOfStatus(RegistrationDisplayState.PUSH, p);
                // Only the push branch publishes UpdateDisplayStateNotification as well as
                // informing the observer.
                control.EventAggregator.GetEvent<UpdateDisplayStateNotification>().Publish();
            }
            else
            {
                state.state = RegistrationDisplayState.NOT_REGISTERED;
                control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, p);
            }
            
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                var desktop = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if(desktop != null)
                {
                    IntPtr platformHandle = desktop.MainWindow.TryGetPlatformHandle().Handle;
                    control.SetOverlayIcon(platformHandle, OverlayIconType.kOIT_Regamber, null);
                }
            }

            return null;
        }

        public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
        {
            IBase s = null;

            try
            {
                // Only REG_INIT leaves this state, going to StateUnregistered; every other event,
                // REGISTRATION results included, is ignored.
                if (ev.Id() == EventId.REG_INIT)
                    s = new StateUnregistered();
            }
            catch (Exception)
            {
                // ignored
            }

            return s;
        }
    }
    
    /// <summary>
    /// Every state gets the control and the profile id on entry and on each event. OnEvent returns
    /// the next state, or null to stay, and every implementation here returns null from OnEnter.
    /// </summary>
    public interface IBase
    {
        IBase OnEnter(RegistrationControl control, int p);
        IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev);
    }
}
