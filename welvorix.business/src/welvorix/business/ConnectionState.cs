/*
 * Drives SIP registration through states that implement IBase. OnEvent handles one event through
 * RegistrationControl and returns the next state, or null to stay; OnEnter does a state's entry
 * work with the same convention. Normally idle goes to not-connected on APPSTART, and
 * not-connected's entry posts NetworkConnected when the network is up. That event creates the SIP
 * user agent and moves to connected, whose entry creates the connection and posts a registration
 * delay event. Much of the progress comes from events posted back through control.Service and
 * handled by whichever state is then current. A push wake-up sends the push connect message before
 * full PBX registration.
 */
using System;
using Prism.Events;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System.Web;
using Microsoft.Extensions.Logging;
using Parse;
using Parse.Infrastructure.Control;
using Parse.Infrastructure.Execution;
using Parse.Infrastructure.Utilities;
using Prism.Ioc;
using Avalonia;

namespace welvorix.business
{
	//state machine to manage SIP registering / unregistering etc.
	//state machine will indirectly interact with netstate machine to ensure any update to IP addreess will cause re-regiser with SIP
	public class ConnectionState
	{
		public ConnectionState()
		{
		}

		public interface IBase
		{
			IBase OnEvent(RegistrationControl control,WelvoRixEvent ev);
			IBase OnEnter(RegistrationControl control);
		}

		/// <summary>
		/// Starting and resting state, and every SHUTDOWN in every state leads back here. Only the
		/// listed events have effects; any other event leaves state null and so keeps this state.
		/// </summary>
		public class StateConnectionIdle : IBase
		{
			public IBase OnEnter(RegistrationControl control)
			{
				return null;
			}

			public IBase OnEvent(RegistrationControl control,WelvoRixEvent ev)
			{
				IBase state = null;
				try {
					switch (ev.Id())
					{
						case EventId.APPSTART:
							// On Android and iOS the push unregister, profile sync and push server
							// resolution run first, and an initial NETWORK_UNAVAILABLE status is
							// reported; on other platforms only the transition happens.
							if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
								control.PushUnregister();
								control.SyncPushProfiles();
								control.ResolvePushServer();
								control.InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE,0); // Backend ready, send initial status
							}
						
							state = new StateNotConnected();
							break;
						
						// A push wake-up can arrive before APPSTART. The profile, call id and push
						// address travel into StateNotConnected so the push connect message can be
						// sent once the user agent exists.
						case EventId.PUSH_APPSTART:
							int profId = ((PushAppStartEvent)ev).ProfId();
							string callId = ((PushAppStartEvent)ev).CallId();
							string puship = ((PushAppStartEvent)ev).PushIp();
						
							// Store server info so it survives registration delay
							control.PushIPList.Add(callId, puship);

							// Re-emit immediately (don't wait for registration)
							// Backend isn't ready yet, but this ensures frontend gets it
							control.InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE,0);

							// Start registration process
							state = new StateNotConnected(true, profId, callId, puship);
							break;
						
						// Timer, push expiry and push registration events only start timers or
						// registrations and never change state here.
						case EventId.TIMER_EVENT:
							ev.SetProcessTask(false);
							control.StartShutdownTimer((TimerEvent)ev);
							break;

						case EventId.PUSH_EXPIRY:
							control.StartPushExpiryTimer((PushExpiryEvent)ev);
							break;
						case EventId.PUSH_REGISTER:
							control.PushRegister();
							break;

						case EventId.PUSH_PROFILE_REGISTER:
						{
							PushProfileRegisterEvent pe = (PushProfileRegisterEvent)ev;
							control.PushProfileRegister(pe.Profile(), false);
							break;
						}

						case EventId.TEXT_MESSAGE:
						{
							TextMessageEvent te = (TextMessageEvent)ev;
							break;
						}
					
						// SHUTDOWN destroys the user agent and returns a fresh idle state; EXIT
						// only forwards and stays.
						case EventId.SHUTDOWN:
							control.DestroyUserAgent();
							state = new StateConnectionIdle();
							break;
						case EventId.EXIT:
							control.SendExitEvent();
							break;
					}
				} catch (Exception e) {
					control.NativeLogger.LogInfo($"StateConnectionIdle.OnEvent EXCEPTION: {e.GetType().Name}: {e.Message}");
					control.NativeLogger.LogInfo($"StateConnectionIdle.OnEvent StackTrace: {e.StackTrace}");
				}
				return state;
			}
		}

		/// <summary>
		/// Waits for a usable network before creating the SIP user agent. push_ and the profile,
		/// call id and push address fields come from the four-argument constructor and select the
		/// push wake-up path on NETWORK_CONNECTED.
		/// </summary>
		public class StateNotConnected : IBase
		{
			public StateNotConnected() { push_ = false; }
			public StateNotConnected(bool push, int p, string callId, string puship_)
			{
				push_ = push;
				profile_ = p;
				callId_ = callId;
				this.puship_ = puship_;
			}

			public IBase OnEnter(RegistrationControl control)
			{
				IBase state = null;
				try {
					control.InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE,0);
					// When the network is down nothing is posted, so the state stays until a
					// NETWORK_CONNECTED event arrives.
					bool networkAvailable = control.NetworkConnectivity.IsNetworkAvailable();
					control.NativeLogger.LogInfo($"StateNotConnected.OnEnter: networkAvailable={networkAvailable}");
					if (networkAvailable) {
						String ipaddress = control.GetIPAddress();
						control.NativeLogger.LogInfo($"StateNotConnected.OnEnter: ip={ipaddress}, sending NetworkConnected");
						NetworkConnected event1 = new NetworkConnected(ipaddress);
						control.Service.SendConnectionEvent(event1);
					}
				} catch(Exception e) {
					control.NativeLogger.LogInfo($"StateNotConnected.OnEnter EXCEPTION: {e.GetType().Name}: {e.Message}");
					// A failure during entry returns a fresh non-push StateNotConnected as the
					// next state, dropping any push data.
					state = new StateNotConnected();
				}
				return state;
			}

			public IBase OnEvent(RegistrationControl control,WelvoRixEvent ev)
			{
				IBase state = null;
				try {
				switch (ev.Id())
				{
					case EventId.APPSTART:
						break;

					case EventId.NETWORK_CONNECTED:
					{
						control.NativeLogger.LogInfo("StateNotConnected.OnEvent: NETWORK_CONNECTED, calling CreateSIPUserAgent");
						// Outcomes: created with push goes to StateConnected(true) after the push
						// connect message; created without push goes to StateConnected; failure
						// with push returns another push StateNotConnected with the same data;
						// failure without push falls back to idle.
						bool uacreated = control.CreateSIPUserAgent();
						control.NativeLogger.LogInfo($"StateNotConnected.OnEvent: CreateSIPUserAgent returned {uacreated}, push={push_}");
						if (uacreated) {
							if (push_) {
								// Direct UDP: send push connect BEFORE full PBX registration
								// to minimize endpoint 410 re-registration delay
								control.CreateSIPConnection();
								control.NativeLogger?.LogInfo($"[Push] StateNotConnected: SendPushConnectMessage DIRECTLY prof={profile_}, callId={callId_}, puship={puship_}");
								PushExpiryEvent.Expired = true;
								control.SendPushConnectMessage(profile_, callId_, puship_, null);
								state = new StateConnected(true);
								push_ = false;
							} else {
								state = new StateConnected();
							}
						}
						else {
							// Registration failed — retry or go idle
							if (push_) {
								control.NativeLogger?.LogInfo("[Push] StateNotConnected: CreateSIPUserAgent FAILED, retrying with push=true");
								state = new StateNotConnected(true, profile_, callId_, puship_);
							} else {
								state = new StateConnectionIdle();
							}
						}
					}
					break;

						// A later push wake-up replaces this state with one carrying the newest
						// profile, call id and push address; unlike idle, the address is not added
						// to PushIPList here.
						case EventId.PUSH_APPSTART:
							int profId = ((PushAppStartEvent)ev).ProfId();
							string callId = ((PushAppStartEvent)ev).CallId();
							string puship = ((PushAppStartEvent)ev).PushIp();
						
							// Re-emit status (picked up by frontend listeners)
							control.InformObserverOfStatus(RegistrationDisplayState.NETWORK_UNAVAILABLE,0);
						
							push_ = true; // Mark that we should use push mode
						
							state = new StateNotConnected(true, profId, callId, puship);
							break;
					
						case EventId.PUSH_EXPIRY:
							control.StartPushExpiryTimer((PushExpiryEvent)ev);
							break;
					
						case EventId.TIMER_EVENT:
							ev.SetProcessTask(false);
							control.StartShutdownTimer((TimerEvent)ev);
							break;

						case EventId.PUSH_REGISTER:
							control.PushRegister();
							break;

						case EventId.PUSH_PROFILE_REGISTER:
						{
							PushProfileRegisterEvent pe = (PushProfileRegisterEvent)ev;
							control.PushProfileRegister(pe.Profile(), false);
							break;
						}

						case EventId.TEXT_MESSAGE:
						{
							TextMessageEvent te = (TextMessageEvent)ev;
							break;
						}
					
						case EventId.SHUTDOWN:
							control.DestroyUserAgent();
							state = new StateConnectionIdle();
							break;
						case EventId.EXIT:
							control.SendExitEvent();
							break;
					}
				} catch(Exception e) {
						control.NativeLogger.LogInfo($"StateNotConnected.OnEvent EXCEPTION: {e.GetType().Name}: {e.Message}");
						control.NativeLogger.LogInfo($"StateNotConnected.OnEvent StackTrace: {e.StackTrace}");
						// An exception while handling returns a plain StateNotConnected, so push
						// mode and its stored data are lost.
						state = new StateNotConnected();
					}
					return state;
				}

private int profile_;
			private bool push_;
			private string callId_;
			private string puship_;
		}

		/// <summary>
		/// Reached once the SIP user agent exists; handles registration, subscriptions, presence,
		/// transports and push messages. pushWake_ is true only when entered from the push path in
		/// StateNotConnected, and the first APPSTART clears it.
		/// </summary>
		public class StateConnected : IBase
		{
			public StateConnected(bool pushWake = false) { pushWake_ = pushWake; }

			public IBase OnEnter(RegistrationControl control)
			{
				IBase ret = null;
				if (pushWake_) {
					// Push wakeup: skip RegDelayTimer. The AppStart handler will
					// call CreateSIPConnection after PushUnregister so the push
					// INVITE ref isn't disrupted by simultaneous un-registration.
					control.NativeLogger?.LogInfo("[Push] StateConnected: pushWake=true, profiles already added, skipping RegDelayTimer");
					return ret;
				}
				Console.WriteLine("StateConnected.OnEnter: calling CreateSIPConnection");
				bool cs = control.CreateSIPConnection();
				Console.WriteLine($"StateConnected.OnEnter: CreateSIPConnection returned {cs}");
				// The registration delay event is posted only when the connection is created; if
				// CreateSIPConnection returns false, the state stays with no registration pending.
				if (cs) {
					RegDelayTimerEvent event1 = new RegDelayTimerEvent();
					control.Service.SendConnectionEvent(event1);
				}
				return ret;
			}

			public IBase OnEvent(RegistrationControl control,WelvoRixEvent ev)
			{
				IBase state = null;
				try {
				Console.WriteLine($"StateConnected.OnEvent: received {ev.Id()}");
				switch (ev.Id())
				{
					case EventId.APPSTART:
					{
						if (pushWake_) {
							// Push wakeup: profiles were pre-seeded so registration
							// is already in progress. Re-register after the push INVITE
							// has completed. Do NOT call PushUnregister — it would
							// remove the push-connect profile while the async INVITE
							// operation is in-flight, causing INVITE ref 0.
							control.NativeLogger?.LogInfo("[Push] StateConnected: APPSTART after pushWake, starting deferred PBX registration (skipping PushUnregister — push INVITE in flight)");
							// Clearing the flag first makes any later APPSTART take the normal
							// branch, which runs PushUnregister.
							pushWake_ = false;
							control.SyncPushProfiles();
							control.ResolvePushServer();
							// Create the full connection and its Register delay timer
							bool csConn = control.CreateSIPConnection();
							if (csConn) {
								RegDelayTimerEvent regEvent = new RegDelayTimerEvent();
								control.Service.SendConnectionEvent(regEvent);
							}
						} else {
							// Normal return to the foreground: on mobile the push registration is
							// undone, then registration restarts through a new delay event, with
							// no change of state.
							if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
								// unregister push MWI profiles and add Native profile before re-registering with PBX
								control.PushUnregister();
							}
							control.NativeLogger?.LogInfo("[Push] StateConnected: APPSTART, re-registering with PBX");
							RegDelayTimerEvent event1 = new RegDelayTimerEvent();
							control.Service.SendConnectionEvent(event1);
						}
						break;
					}

					// On network loss a ShutdownEvent and then an AppStart are posted, and the
					// state becomes StateConnectionNetworkShutdown. That state turns the shutdown
					// into idle, and idle turns the following APPSTART into a new
					// StateNotConnected, which restarts registration once the network is back. If
					// the events came in the other order, the shutdown state would ignore
					// APPSTART.
					case EventId.NETWORK_UNAVAIL:
					{
						ShutdownEvent event1 = new ShutdownEvent();
						control.Service.SendConnectionEvent(event1);

						AppStart event2 = new AppStart();
						control.Service.SendConnectionEvent(event2);

						state = new StateConnectionNetworkShutdown();
						break;
					}

					// A new address while connected does not start registration over: the stored
					// IP is updated and a target refresh is sent.
					case EventId.NETWORK_CONNECTED:
					{
						string ipaddress = ((NetworkConnected)ev).IpAddress();
						control.SetIPAddress(ipaddress);
						control.SendTargetRefresh();
						break;
					}

					// PUSH_CONNECT and PUSH_APPSTART are handled the same way here. The second
					// case reuses the locals declared in the first, since C# switch sections share
					// one scope.
					case EventId.PUSH_CONNECT:
						int profId = ((PushConnectEvent)ev).ProfId();
						string callId = ((PushConnectEvent)ev).CallId();
						string puship = ((PushConnectEvent)ev).PushIp();
						PushExpiryEvent.Expired = true; // Explicitly set
						control.SendPushConnectMessage(profId, callId, puship, null);
						break;

					case EventId.PUSH_APPSTART:
						profId = ((PushAppStartEvent)ev).ProfId();
						callId = ((PushAppStartEvent)ev).CallId();
						puship = ((PushAppStartEvent)ev).PushIp();
						PushExpiryEvent.Expired = true; // Explicitly set
						control.SendPushConnectMessage(profId, callId, puship, null);
						break;

					case EventId.TIMER_EVENT:
						ev.SetProcessTask(false);
						control.StartShutdownTimer((TimerEvent)ev);
						break;
					
					// Unlike idle and background, shutdown here stops the connection rather than
					// destroying the user agent, after adding the event as a shutdown observer.
					case EventId.SHUTDOWN:
						ev.SetProcessTask(false);
						control.AddShutdownObserver((ShutdownEvent)ev);
						control.StopConnection();
						state = new StateConnectionIdle();
						break;

					// The delay event posted on entry or on APPSTART lands here and only starts
					// the registration init delay timer.
					case EventId.REG_DELAY_TIMER:
						Console.WriteLine("StateConnected: REG_DELAY_TIMER received, starting reg init delay");
						ev.SetProcessTask(false);
						control.StartRegInitDelayTimer((RegDelayTimerEvent)ev);
						break;

					// In this state push registration requests run only on Android and iOS, unlike
					// idle and not-connected, where they run on every platform.
					case EventId.PUSH_REGISTER:
						if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
							control.PushRegister();
						}
						break;

					case EventId.PUSH_PROFILE_REGISTER:
					{
						if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
							PushProfileRegisterEvent pe = (PushProfileRegisterEvent)ev;
							control.PushProfileRegister(pe.Profile(), false);
						}
						break;
					}

					case EventId.TEXT_MESSAGE:
					{
						TextMessageEvent te = (TextMessageEvent)ev;
						break;
					}

					case EventId.BUSY_LAMP_SUBSCRIBE:
					{
						BusyLampSubscribeEvent be = (BusyLampSubscribeEvent)ev;
						control.SubscribeBusyLamp(be.Aor(), be.Subscribe());
						break;
					}

					case EventId.PRESENCE_SUBSCRIBE:
					{
						PresenceSubscribeEvent pe = (PresenceSubscribeEvent)ev;
						control.SubscribePresence(pe.Aor(), pe.Subscribe());
						break;
					}

					case EventId.PRESENCE_PUBLISH:
					{
						PresencePublishEvent pe = (PresencePublishEvent)ev;
						control.PublishPresence(pe.Status(), pe.Activity(), pe.Note());
						break;
					}

			case EventId.ADD_TRANSPORTS:
				control.AddTransports();
				break;
			case EventId.REMOVE_TRANSPORTS:
				control.RemoveTransports();
				break;

			case EventId.EXIT:
				control.SendExitEvent();
				break;

			// Apart from shutdown and network loss, this is the only way out of StateConnected.
			case EventId.BACKGROUND_EVENT:
				state = new StateBackground();
				break;
				}
			} catch (Exception e) {
			}
				return state;
			}

			private bool pushWake_;
		}

		/// <summary>
		/// App in background: push wake-ups get a push connect message at once and the address is
		/// kept in PushIPList, while APPSTART goes back to StateConnected through the normal
		/// registration delay.
		/// </summary>
		public class StateBackground : IBase
		{
			public IBase OnEnter(RegistrationControl control)
			{
				return null;
			}

			public IBase OnEvent(RegistrationControl control,WelvoRixEvent ev)
			{
				IBase state = null;
				try {
				Console.WriteLine($"StateBackground.OnEvent: received {ev.Id()}");
				switch (ev.Id())
				{
					case EventId.APPSTART:
					{
						Console.WriteLine("StateBackground: APPSTART received, transitioning to StateConnected");
						if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
							control.PushUnregister();
						}
						RegDelayTimerEvent event1 = new RegDelayTimerEvent();
						control.Service.SendConnectionEvent(event1);
						state = new StateConnected();
						break;
					}

					case EventId.PUSH_APPSTART:
						int profId = ((PushAppStartEvent)ev).ProfId();
						string callId = ((PushAppStartEvent)ev).CallId();
						string puship = ((PushAppStartEvent)ev).PushIp();
						control.PushIPList.Add(callId,puship);
						control.SendPushConnectMessage(profId,callId,puship,null);
						break;

					case EventId.TIMER_EVENT:
						ev.SetProcessTask(false);
						control.StartShutdownTimer((TimerEvent)ev);
						break;
					case EventId.PUSH_PROFILE_REGISTER:
					{
						if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
							PushProfileRegisterEvent pe = (PushProfileRegisterEvent)ev;
							control.PushProfileRegister(pe.Profile(), false);
						}
						break;
					}

					case EventId.PUSH_REGISTER:
						if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS()) {
							control.PushRegister();
						}
						break;
					// Shutdown in background destroys the user agent rather than stopping the
					// connection as StateConnected does.
					case EventId.SHUTDOWN:
						control.DestroyUserAgent();
						state = new StateConnectionIdle();
						break;
				}
				} catch (Exception e) {
					Console.WriteLine($"StateBackground.OnEvent EXCEPTION: {e.Message}");
				}
				return state;
			}
		}

		/// <summary>
		/// Holding state after network loss. It ignores every event except SHUTDOWN, which stops
		/// the connection and moves to idle; the NETWORK_UNAVAIL case in StateConnected posts the
		/// AppStart that follows.
		/// </summary>
		public class StateConnectionNetworkShutdown : IBase
		{
			public IBase OnEnter(RegistrationControl control)
			{
				return null;
			}

			public IBase OnEvent(RegistrationControl control,WelvoRixEvent ev)
			{
				IBase state = null;
				try {
				switch (ev.Id())
				{
					case EventId.SHUTDOWN:
						ev.SetProcessTask(false);
						control.AddShutdownObserver((ShutdownEvent)ev);
						control.StopConnection();
						state = new StateConnectionIdle();
						break;	
				}
				} catch (Exception e) {
				}
				return state;
			}
		}
	}
}
