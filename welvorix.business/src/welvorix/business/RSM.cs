/*
 * Runs a per-profile registration state machine in which each nested state implements IBase.
 * OnEnter performs a state's side effects, and OnEvent maps an incoming RegMachineEvent to a new
 * state, or to null to stay put. States record the profile's status in its single AccountInfo
 * entry in control.DisplayState and report it through InformObserverOfStatus. On desktop systems
 * they also set the main window's overlay icon. Every OnEnter shown returns null, so entering a
 * state never chains straight into another. Each OnEvent body swallows exceptions, leaving the
 * machine in its current state.
 */
using System;
using System.Linq;
using welvorix.core;
using static welvorix.core.Events;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using welvorix.core.Navigation;
using Avalonia.Controls.Notifications;

using Avalonia.Threading;
using System.Runtime.Versioning;

namespace welvorix.business
{
    /// <summary>
    /// Only a container for the state types; it holds no state of its own and its constructor does
    /// no work.
    /// </summary>
    public class RSM
    {
        public RSM()
        {

        }

        /// <summary>
        /// Starting state that waits for REG_INIT and leaves only if the SIP stack reports
        /// SIP_STACK_RUNNING at that moment; otherwise the event is dropped and the machine stays
        /// here.
        /// </summary>
        public class StateInit : IBase
        {
            public IBase OnEnter(RegistrationControl control, int p)
            {
                // no action
                return null;
            }
            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {
                IBase result = null;
                try
                {
                    // Both conditions must hold together, so a REG_INIT that arrives before the
                    // stack is running is lost rather than queued.
                    if (ev.Id() == EventId.REG_INIT && control.CurrentSipStackState() == SipStackState.SIP_STACK_RUNNING)
                    {
                        result = new StateUnregistered();
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }
        }

        /// <summary>
        /// Idle state for a profile that is not registered, reached from Init, from Unregistering
        /// and from BackgroundUnregistered on REG_INIT.
        /// </summary>
        public class StateUnregistered : IBase
        {
            public IBase OnEnter(RegistrationControl control, int p)
            {
                IBase result = null;
                try
                {
                    // The boolean from DetermineRegistration picks the displayed status: false
                    // shows NOT_REGISTERED, true shows REGISTERING. Single throws if DisplayState
                    // has no entry, or more than one, for p; the catch then skips the remaining
                    // steps, including the icon update.
                    if (control.DetermineRegistration(p) == false)
                    {
                        control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.NOT_REGISTERED;
                        control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, p);
                    }
                    else
                    {
                        control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTERING;
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTERING, p);
                    }
                    // The icon is NotRegistered in both branches above, even while REGISTERING.
                    // MainWindow and its platform handle are dereferenced with the null-forgiving
                    // operator, so a missing window throws here and is swallowed by the catch.
                    if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    {
                        var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                        if (desktop != null)
                        {

                            nint windowHandle = desktop.MainWindow!.TryGetPlatformHandle()!.Handle;
                            control.SetOverlayIcon(windowHandle, OverlayIconType.NotRegistered, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }

            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {

                IBase result = null;
                try
                {
                    // Unregister requests are checked before registration reports, so they win
                    // whenever both could apply.
                    if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    {
                        result = new StateBackgroundUnregistered();
                    }
                    else if (ev.Id() == EventId.UNREGISTER)
                    {
                        // attempt to unregister cleanly 
                        result = new StateUnregistering();
                    }
                    else if (ev.Id() == EventId.REG_INIT)
                    {
                        // A repeated REG_INIT re-runs the same check as OnEnter and refreshes the
                        // displayed status, but keeps the machine in this state.
                        if (control.DetermineRegistration(p) == false)
                        {
                            control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.NOT_REGISTERED;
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
                        // The cast assumes every REGISTRATION event is a Registration; any other
                        // type raises InvalidCastException, which is swallowed, so no transition
                        // happens.
                        RegistrationDisplayState state = ((Registration)ev).RegDisplayState();

                        if (state == RegistrationDisplayState.REGISTERED)
                        {
                            result = new StateRegistered();
                        }
                        else if (state == RegistrationDisplayState.UNREGISTERING)
                        {
                            result = new StateUnregistering();
                        }
                        else if (state == RegistrationDisplayState.REGISTER_ERROR)
                        {
                            // The observer gets the error code before the transition, which is why
                            // StateRegisterErrored.OnEnter does not report it again.
                            int error = ((Registration)ev).Error();
                            control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, error);
                            // Both branches pick the same state, so a 401 or 403 ends up exactly
                            // where any other error code does.
                            if (error == 403 || error == 401)
                            {
                                result = new StateRegisterErrored();
                            }
                            else
                            {
                                result = new StateRegisterErrored();
                            }
                        }
                    }
                    // subscription received
                    else if (ev.Id() == EventId.SUBSCRIPTION)
                    {
                        // A subscription only refreshes the notification view for the event's own
                        // profile id, which may differ from p, and never changes state.
                        var store = ((SubscriptionEvent)ev).Store();
                        var profileId = ((SubscriptionEvent)ev).ProfileId();
                        control.UpdateNotificationView(store, profileId);
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }
        }

        /// <summary>
        /// Error state, entered after a failed registration has already been reported to observers
        /// with its code.
        /// </summary>
        public class StateRegisterErrored : IBase
        {
            /// <summary>
            /// Unlike OnEvent, this method has no try/catch, so a failing Single lookup or a
            /// missing main window propagates to the caller.
            /// </summary>
            public IBase OnEnter(RegistrationControl control, int p)
            {
                control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTER_ERROR;
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                    if (desktop != null)
                    {

                        nint windowHandle = desktop.MainWindow!.TryGetPlatformHandle()!.Handle;
                        control.SetOverlayIcon(windowHandle, OverlayIconType.NotRegistered, null);
                    }
                }

                return null;
            }

            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {

                IBase result = null;
                try
                {
                    if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    {
                        result = new StateBackgroundUnregistered();
                    }
                    else if (ev.Id() == EventId.UNREGISTER)
                    {
                        // attempt to unregister cleanly 
                        result = new StateUnregistering();
                    }
                    else if (ev.Id() == EventId.REG_INIT)
                    {
                        // A further REG_INIT is ignored here; leaving this state takes a
                        // REGISTERED, UNREGISTERING or unregister event.
                        result = null;
                    }
                    else if (ev.Id() == EventId.REGISTRATION)
                    {
                        RegistrationDisplayState state = ((Registration)ev).RegDisplayState();

                        if (state == RegistrationDisplayState.REGISTERED)
                        {
                            result = new StateRegistered();
                        }
                        else if (state == RegistrationDisplayState.UNREGISTERING)
                        {
                            result = new StateUnregistering();
                        }
                        else if (state == RegistrationDisplayState.REGISTER_ERROR)
                        {
                            // A repeated error keeps the machine in this state but reports the new
                            // code again. For example, a 503 sends REGISTER_ERROR with 503 to
                            // observers, calls ReloadDNS, and returns null.
                            int error = ((Registration)ev).Error();
                            control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, error);
                            if (error == 503)
                            {
                                control.ReloadDNS();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }
        }

        /// <summary>
        /// Registered state, reached from Unregistered or RegisterErrored when a Registration event
        /// reports REGISTERED.
        /// </summary>
        public class StateRegistered : IBase
        {
            public IBase OnEnter(RegistrationControl control, int p)
            {
                // DisplayState is updated before observers are told, so an observer that reads
                // DisplayState already sees REGISTERED. There is no try/catch, so exceptions
                // propagate.
                control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.REGISTERED;
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                    if (desktop != null)
                    {

                        nint windowHandle = desktop.MainWindow!.TryGetPlatformHandle()!.Handle;
                        control.SetOverlayIcon(windowHandle, OverlayIconType.Registered, null);
                    }
                }

                control.InformObserverOfStatus(RegistrationDisplayState.REGISTERED, p);
                return null;
            }

            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {
                IBase result = null;
                try
                {
                    // A NOT_REGISTERED report while registered goes through Unregistering, whose
                    // OnEnter calls control.Unregister, instead of going straight to Unregistered.
                    if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.NOT_REGISTERED)
                    {
                        result = new StateUnregistering();
                    }
                    else if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    {
                        result = new StateBackgroundUnregistered();
                    }
                    else if (ev.Id() == EventId.UNREGISTER)
                    {
                        // attempt to unregister cleanly 
                        result = new StateUnregistering();
                    }
                    else if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.REGISTER_ERROR)
                    {
                        // Unlike StateUnregistered, any error code here goes to
                        // StateRegisterErrored with no special handling of 503.
                        int error = ((Registration)ev).Error();
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, error);
                        result = new StateRegisterErrored();

                    }
                    else if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.UNREGISTERING)
                    {
                        result = new StateUnregistering();
                    }
                    else if (ev.Id() == EventId.SUBSCRIPTION)
                    {
                        // Same handling as in StateUnregistered: it refreshes the view and keeps
                        // the state.
                        var store = ((SubscriptionEvent)ev).Store();
                        var profileId = ((SubscriptionEvent)ev).ProfileId();
                        control.UpdateNotificationView(store, profileId);
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }
        }

        /// <summary>
        /// Transitional state that starts an unregister and waits for its outcome.
        /// </summary>
        public class StateUnregistering : IBase
        {
            public IBase OnEnter(RegistrationControl control, int p)
            {
                // The status is set to UNREGISTERING before control.Unregister(p) is called, and
                // observers are told only after that call returns. An exception from any of these
                // steps propagates, because there is no try/catch.
                control.DisplayState.Single(x => x.profileId == p).state = RegistrationDisplayState.UNREGISTERING;
                control.Unregister(p);
                control.InformObserverOfStatus(RegistrationDisplayState.UNREGISTERING, p);
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                    if (desktop != null)
                    {

                        nint windowHandle = desktop.MainWindow!.TryGetPlatformHandle()!.Handle;
                        control.SetOverlayIcon(windowHandle, OverlayIconType.NotRegistered, null);
                    }
                }

                return null;
            }

            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {
                IBase result = null;
                try
                {
                    // Only three events leave this state: NOT_REGISTERED or REGISTER_ERROR
                    // reports, and BACKGROUND_UNREGISTER. Repeated UNREGISTER events and
                    // REGISTERED reports are ignored.
                    if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.NOT_REGISTERED)
                    {
                        result = new StateUnregistered();
                    }
                    else if (ev.Id() == EventId.REGISTRATION && ((Registration)ev).RegDisplayState() == RegistrationDisplayState.REGISTER_ERROR)
                    {
                        // A failed unregister still ends in Unregistered after its code is
                        // reported, so the machine never stays stuck here on an error reply.
                        int error = ((Registration)ev).Error();
                        control.InformObserverOfStatus(RegistrationDisplayState.REGISTER_ERROR, p, error);
                        result = new StateUnregistered();
                    }
                    else if (ev.Id() == EventId.BACKGROUND_UNREGISTER)
                    {
                        result = new StateBackgroundUnregistered();
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }

        }

        /// <summary>
        /// State used when the app goes to the background; it stays here until REG_INIT arrives.
        /// </summary>
        public class StateBackgroundUnregistered : IBase
        {
            public IBase OnEnter(RegistrationControl control, int p)
            {
                // AppTerminateRegister runs first. After it, First throws if UserPreferences is
                // empty, and Single throws if there is not exactly one entry for p; neither is
                // caught in OnEnter.
                control.AppTerminateRegister(p);
                var ip = control.SettingsService.UserPreferences.First().incomingCallsMode;
                AccountInfo acc = control.DisplayState.Single(x => x.profileId == p);
                // The comparison is exact and case-sensitive. Only "Push" selects the PUSH status
                // and publishes UpdateDisplayStateNotification; any other value, including null,
                // selects NOT_REGISTERED without publishing.
                if (ip == "Push")
                {
                    acc.state = RegistrationDisplayState.PUSH;
                    control.InformObserverOfStatus(RegistrationDisplayState.PUSH, p);
                    control.EventAggregator.GetEvent<UpdateDisplayStateNotification>().Publish();
                }
                else
                {
                    acc.state = RegistrationDisplayState.NOT_REGISTERED;
                    control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, p);
                }
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                    if (desktop != null)
                    {

                        nint windowHandle = desktop.MainWindow!.TryGetPlatformHandle()!.Handle;
                        control.SetOverlayIcon(windowHandle, OverlayIconType.NotRegistered, null);
                    }
                }
                return null;
            }

            public IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev)
            {
                IBase result = null;
                try
                {
                    // REG_INIT returns to Unregistered, whose OnEnter calls DetermineRegistration
                    // again to decide the shown status.
                    if (ev.Id() == EventId.REG_INIT)
                    {
                        result = new StateUnregistered();
                    }
                }
                catch (Exception e)
                {
                    // no action
                }
                return result;
            }
        }



        // interface
        public interface IBase
        {
            /// <summary>
            /// Runs the side effects of entering a state for profile p; the result is meant to name
            /// a follow-on state, but every state shown returns null.
            /// </summary>
            IBase OnEnter(RegistrationControl control, int p);
            /// <summary>
            /// Returns the next state for event ev, or null to remain in the current state.
            /// </summary>
            IBase OnEvent(RegistrationControl control, int p, RegMachineEvent ev);
        }

    } // end of class

}
