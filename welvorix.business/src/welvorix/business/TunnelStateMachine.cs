/*
 * Tracks push (tunnel) registration separately for each profile. Each state turns an incoming
 * event into either a new state object or null, and null means the current state stays. On entry,
 * states update the control's DisplayState for the profile and notify observers, and in the
 * not-registered state they may also start push registration. Because transitions always create
 * new instances, returning the same state type re-runs that state's OnEnter. OnEvent swallows
 * every exception and returns null, so a bad event or a failing control call leaves the current
 * state unchanged. Every OnEnter shown here returns null.
 */
using welvorix.core;
using static welvorix.core.Events;
using System;

namespace welvorix.business
{
	public class TunnelStateMachine
	{
		public interface IBase
		{
			/// <summary>
			/// Dispatches an event from above to the current state and returns an optional new state.
			/// </summary>
			/// <param name="profileId">The profile ID.</param>
			/// <param name="ev">The event.</param>
			/// <returns>A new state created by the state transition, or <c>null</c> if no state transition.</returns>
			IBase OnEvent(RegistrationControl control, int profileId, TunnelStateEvent ev); 
			IBase OnEnter(RegistrationControl control, int profileId);
 		}

		public class StateTunnelInit : IBase
		{
			public IBase OnEnter(RegistrationControl control, int profileId)
			{
				// This method has no try block, so a failing DisplayState lookup for profileId
				// propagates, unlike in StateTunnelNotRegistered.OnEnter.
				control.DisplayState[profileId].state = RegistrationDisplayState.NOT_REGISTERED;
				control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profileId);
				return null;
			}

			public IBase OnEvent(RegistrationControl control, int profileId, TunnelStateEvent ev)
			{
				IBase newstate = null;
				try
				{

				if (ev.Id() == EventId.TUNNEL_REG_INIT)
				{
					// Both conditions must hold; otherwise the event is ignored and the profile
					// stays in Init.
					if (control.UsingTunneling(profileId) && control.EnabledIncomingCalls(profileId))
					{ 
						newstate = new StateTunnelNotRegistered();
					}
				}
				}
				catch (System.Exception)
				{ }
				return newstate;
			}

		}

		public class StateTunnelNotRegistered : IBase
		{
			public IBase OnEnter(RegistrationControl control, int profileId)
			{
				IBase newstate = null;
				try
				{
					control.DisplayState[profileId].state = RegistrationDisplayState.NOT_REGISTERED;
					control.InformObserverOfStatus(RegistrationDisplayState.NOT_REGISTERED, profileId);

					// Enable SIP push so the server can wake us on incoming calls,
					// only when tunnelling and incoming calls are enabled.
					if (control.UsingTunneling(profileId) && control.EnabledIncomingCalls(profileId))
					{
						// This runs each time a new instance is entered, so a repeated
						// TUNNEL_REG_INIT prepares the profile again and re-sends the "tunnel"
						// push connect.
						control.PrepProfile(profileId);
						control.SendPushConnectMessage(profileId, "tunnel", null);
						control.CheckTunnelRegistered(profileId);
					}
				}
				catch (System.Exception) { }
				return newstate;
			}

			public IBase OnEvent(RegistrationControl control, int profileId, TunnelStateEvent ev)
			{
				IBase newstate = null;
				try
				{

					if (ev.Id() == EventId.TUNNEL_REGISTRATION)
					{
						// The cast assumes every TUNNEL_REGISTRATION event is a
						// TunnelRegistration; if the cast fails, the exception is swallowed and
						// null is returned. Any display state other than REGISTERED keeps the
						// current state.
						if (((TunnelRegistration)ev).RegDisplayState() == RegistrationDisplayState.REGISTERED)
						{ 
							newstate = new StateTunnelRegistered();
						}
					}
					else
					if (ev.Id() == EventId.TUNNEL_REGISTER_RETRY)
					{
						newstate = new StateTunnelRegisterRetry();
					}
					else
					if (ev.Id() == EventId.TUNNEL_REG_INIT)
					{
						// Returning a fresh instance instead of null deliberately re-runs OnEnter
						// and the push setup.
						newstate = new StateTunnelNotRegistered();
					}
					else
					if (ev.Id() == EventId.TUNNEL_REG_RESET)
					{
						newstate = new StateTunnelInit();
					}
				}
				catch (System.Exception)
				{ }
				return newstate;
			}

			/// <summary>
			/// This class is nested inside StateTunnelNotRegistered, so outside code must name it
			/// StateTunnelNotRegistered.StateTunnelRegistered.
			/// </summary>
			public class StateTunnelRegistered : IBase
			{
				public IBase OnEnter(RegistrationControl control, int profileId)
				{
					control.DisplayState[profileId].state = RegistrationDisplayState.REGISTERED;
					control.InformObserverOfStatus(RegistrationDisplayState.REGISTERED, profileId);
					return null;
				}

				public IBase OnEvent(RegistrationControl control, int profileId, TunnelStateEvent ev)
				{
					IBase newstate = null;
					try
					{

						if (ev.Id() == EventId.TUNNEL_REGISTRATION)
						{
							RegistrationDisplayState regstate = ((TunnelRegistration)ev).RegDisplayState();
							if (regstate == RegistrationDisplayState.REGISTERED)
							{
								// A repeated REGISTERED report creates a fresh state, and its
								// OnEnter notifies the observer again.
								newstate = new StateTunnelRegistered();
							}
							else
							if (regstate == RegistrationDisplayState.NOT_REGISTERED)
							{
								newstate = new StateTunnelNotRegistered();
							}
						}
						else
						if (ev.Id() == EventId.TUNNEL_REGISTER_RETRY)
						{
							newstate = new StateTunnelRegisterRetry();
						}
						else
						if (ev.Id() == EventId.TUNNEL_REG_INIT)
						{
							newstate = new StateTunnelNotRegistered();
						}
						else
						if (ev.Id() == EventId.TUNNEL_REG_RESET)
						{
							newstate = new StateTunnelInit();
						}
					}
					catch (System.Exception)
					{ }
					return newstate;
				}

			}

			public class StateTunnelRegisterRetry : IBase
			{
				public IBase OnEnter(RegistrationControl control, int profileId)
				{
					// Entry here leaves DisplayState untouched, so the previous display state
					// stays visible while retrying. PushRegister is called without the profile id.
					control.PushRegister();														// retry to push register profile
					return null;
				}

				public IBase OnEvent(RegistrationControl control, int profileId, TunnelStateEvent ev)
				{
					IBase newstate = null;
					try
					{

						// This state has no TUNNEL_REGISTER_RETRY branch, so further retry events
						// are ignored until a registration result, an init or a reset arrives.
						if (ev.Id() == EventId.TUNNEL_REGISTRATION)
						{
							RegistrationDisplayState regstate = ((TunnelRegistration)ev).RegDisplayState();
							if (regstate == RegistrationDisplayState.REGISTERED)
							{
								newstate = new StateTunnelRegistered();
							}
							else
							if (regstate == RegistrationDisplayState.NOT_REGISTERED)
							{
								newstate = new StateTunnelNotRegistered();
							}
						}
						else
						if (ev.Id() == EventId.TUNNEL_REG_INIT)
						{
							// if we're done, we might be allowed to unregister if the logoff came between a previous
							// push registration, and a retry push registration.
							if (control.UsingTunneling(profileId) && control.EnabledIncomingCalls(profileId))
							{
								newstate = new StateTunnelNotRegistered();
							}
							else
							{
								newstate = new StateTunnelInit();
							}
						}
						else
						if (ev.Id() == EventId.TUNNEL_REG_RESET)
						{
							newstate = new StateTunnelInit();
						}
					}
					catch (System.Exception)
					{ }
					return newstate;
				}

			}
		}
	}
}
