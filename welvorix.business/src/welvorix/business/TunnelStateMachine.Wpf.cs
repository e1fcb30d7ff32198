using System;
using Parse;
using WelvoRix.Business;
using WelvoRix.Core;
using Prism.Events;
using WelvoRix.Services.Interfaces;
using Microsoft.Extensions.Logging;
using static WelvoRix.Core.Events;
using EventId = WelvoRix.Core.EventId;

namespace WelvoRix.Business
{
    /**
     * Any SIP profile may be indicated for Tunneling. The TunnelStateMachine
     * tracks, per profile, the progress of the tunnel registration and reports
     * the resulting display state to the registration control's observer.
     */

    public class TunnelStateMachine {
        /// <summary>
        /// Holds no per-profile data; state lives in the IBase objects and in control.DisplayState.
        /// </summary>
        public TunnelStateMachine() {}

	    /// <summary>
	    /// Each state returns the next state, or null to stay in the current one.
	    /// </summary>
	    public interface IBase {
		    /// <summary>
		    /// p indexes control.DisplayState, so it must be a valid profile index.
		    /// </summary>
		    IBase OnEvent(RegistrationControl control, int p, TunnelStateEvent ev);
		    /// <summary>
		    /// Runs when the state becomes current; a non-null result would be a further
		    /// transition.
		    /// </summary>
		    IBase OnEnter(RegistrationControl control, int p);
	    };

        static string TSM_TAG = "TSM";

	/**
	* The TunnelRegister class Child states represent the state of register 
	* progress for the profile using the "tunnel".
	* 
	* The idea of a state machine is to capture state within the state machine
	* object code rather than by implicitly by checking conditions.
	*/		        
    public class StateTunnelInit : IBase {
		/// <summary>
		/// Even the initial state shows the profile as in progress, not as unregistered.
		/// </summary>
		public IBase OnEnter(RegistrationControl control, int p) {
			control.DisplayState[p].state = RegistrationDisplayState.REGISTERING;
			control.InformObserverOfStatus(RegistrationDisplayState.REGISTERING, p);
			return null;
		}
		public IBase OnEvent (RegistrationControl control, int p, TunnelStateEvent ev) {
			IBase s = null;
			try {
				switch (ev.Id()) {
				case EventId.TUNNEL_REG_INIT:
					// Moves on only when both tunneling and incoming calls are enabled; otherwise
					// the profile stays in Init.
					if (control.UsingTunneling(p))
					{
						if (control.EnabledIncomingCalls (p)) {
							s = new StateTunnelNotRegistered ();
						}
					}
					break;
				default:
					// this may see many uninteresting events
					break;
				}
			} catch (Exception e) {
				// not much we can do here
			}

			// Exceptions are swallowed, so a failure while handling an event leaves the state
			// unchanged (null).
			return s;
		}
    }


	/**
	* Represent entry into a state where the Profile is not yet registered
	* through the tunnel. On entry, when tunneling and incoming calls are
	* enabled for the profile, the profile is prepared and a push connect
	* is sent through the tunnel.
	*/
		    
	public class StateTunnelNotRegistered : IBase {

		/// <summary>
		/// The display is set to in progress before the connect attempt, so the observer sees it
		/// even if the attempt throws.
		/// </summary>
		public IBase OnEnter(RegistrationControl control, int p) {
			IBase s = null;
			try {
				control.DisplayState[p].state = RegistrationDisplayState.REGISTERING;
				control.InformObserverOfStatus(RegistrationDisplayState.REGISTERING, p);
				// Attempt to connect to the SIP tunnel
				if (control.UsingTunneling(p))
				{
					if (control.EnabledIncomingCalls (p)) {
						// The profile is prepared before the push connect is sent, and the
						// registration check follows the send.
						control.PrepProfile (p);
						// Passes "tunnel" as the call id and null as the push URI.
						control.SendPushConnectMessage (p, "tunnel",null);
						control.CheckTunnelRegistered (p);
					}
				}
			} catch (Exception e) {
				// not much we can do here
			}

			return s;
		}

		public IBase OnEvent (RegistrationControl control, int p, TunnelStateEvent ev) {
			IBase s = null;
			try {
				switch (ev.Id()) {
				case EventId.TUNNEL_REGISTRATION:
					{
						// The cast relies on every EVENT_TUNNEL_REGISTRATION event being a
						// TunnelRegistration.
						RegistrationDisplayState ds = ((TunnelRegistration)ev).RegDisplayState ();

						// Other display states leave the profile in NotRegistered.
						if (ds == RegistrationDisplayState.REGISTERED) {
							s = new StateTunnelRegistered ();
						}
					}
					break;

				case EventId.TUNNEL_REGISTER_RETRY:
					// failure to dispatch a register, try it again
					s = new StateTunnelRegisterRetry();
					break;

				case EventId.TUNNEL_REG_INIT:
					// Re-entering this state repeats the push connect attempt.
					s = new StateTunnelNotRegistered();
					break;

				case EventId.TUNNEL_REG_RESET:
					// Unregistering returns the profile to Init, which waits for the next release.
					s = new StateTunnelInit();
					break;
				
				default:
					// this may see many uninteresting events
					break;
				}
			} catch (Exception e) {
				// not much we can do here
			}

			return s;
		}


		/**
		* The StateTunnelRegistered is entered once the tunnel registration
		* reports the profile as registered; the display state of the profile
		* is then set to REGISTRATION_REGISTERED.
		*/
                
		public class StateTunnelRegistered : IBase {
		    /// <summary>
		    /// Entering again on a repeated registered report re-sends the same status to the
		    /// observer.
		    /// </summary>
		    public IBase OnEnter(RegistrationControl control, int p) {
		   		control.DisplayState[p].state = RegistrationDisplayState.REGISTERED;
		   		control.InformObserverOfStatus(RegistrationDisplayState.REGISTERED, p);
       			return null;
		    }
		    public IBase OnEvent (RegistrationControl control, int p, TunnelStateEvent ev) {
                    IBase s = null;
                    try {
                        switch (ev.Id()) {

				case EventId.TUNNEL_REGISTRATION:
				{
					RegistrationDisplayState ds = ((TunnelRegistration)ev).RegDisplayState();
					if (ds == RegistrationDisplayState.REGISTERED) {
						s = new StateTunnelRegistered ();
					}
					// An in-progress report drops back to NotRegistered, which starts a new
					// connect attempt.
					if (ds == RegistrationDisplayState.REGISTERING) {
						s = new StateTunnelNotRegistered();
					}
					break;
				}

				case EventId.TUNNEL_REGISTER_RETRY:
					// failure to dispatch a register, try it again
					s = new StateTunnelRegisterRetry();
					break;

				case EventId.TUNNEL_REG_INIT:
					s = new StateTunnelNotRegistered();
					break;

				case EventId.TUNNEL_REG_RESET:
					s = new StateTunnelInit();
					break;
				
				default:
					// this may see many uninteresting events
					break;
				}
			} catch (Exception e) {
				// not much we can do here
			}

			return s;
                    }
                }
		    	
	/*
		* Handling the retry of tunnel registrations occur in this state.
		*/

	public class StateTunnelRegisterRetry : IBase {
		/// <summary>
		/// Only asks for a push register; the display state is left as it was.
		/// </summary>
		public IBase OnEnter(RegistrationControl control, int p) {
		   	// The call takes no profile index, unlike the other actions on control.
		   	control.PushRegister();
		   	return null;
	    }
	    public IBase OnEvent (RegistrationControl control, int p, TunnelStateEvent ev) {
            	IBase s = null;
            	try {
            			switch (ev.Id()) {
					case EventId.TUNNEL_REGISTRATION:
					{
						RegistrationDisplayState ds = ((TunnelRegistration)ev).RegDisplayState();

						if (ds == RegistrationDisplayState.REGISTERED) {
							s = new StateTunnelRegistered ();
						}
						if (ds == RegistrationDisplayState.REGISTERING) {
							s = new StateTunnelNotRegistered();
						}
						break;
					}

					case EventId.TUNNEL_REG_INIT:
					// Falls back to Init when tunneling or incoming calls are now disabled for the
					// profile, and retries the connect otherwise.
					if ((!control.UsingTunneling(p)) || (!control.EnabledIncomingCalls(p))) { 
						s = new StateTunnelInit();
					}
					else {
						s = new StateTunnelNotRegistered();
					}
					break;
					
				case EventId.TUNNEL_REG_RESET:
					s = new StateTunnelInit();
					break;
				
					default:
						// this may see many uninteresting events
					break;
				}
			} catch (Exception e) {
				// not much we can do here
			}

			return s;
		}
	    }
	}
}
}
