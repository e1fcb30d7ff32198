/*
 * Drives the business library's registration, dialling and call control objects end to end against
 * the native engine, all created by reflection in the load context of Core so that their types
 * match. WpfCallsHarness takes the background service's part: the handlers the libraries register
 * are kept by message id, Send wraps each event in a ConcurrentMessage and queues it, and WaitFor
 * drains that queue on the test thread, queues id 0 while the timer flag is set and runs the
 * Avalonia UI jobs. Call states published on CallStateNotification are collected into one list
 * that StatesOf filters by call id.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The WPF program's calls, through its business library (WelvoRix.Business: RegistrationControl,
/// CallControl, MakeCall on the plain SipControl and the engine stand-in) as its App.RegisterTypes joins
/// them; the screens' steps are the events and calls their view models make.
/// </summary>
public partial class WelvoRixLibraryTests
{
    [AvaloniaFact]
    public void BlindTransferFromThePadReachesTheEnginesTransfer()
    {
        using var h = new WpfCallsHarness();
        // Each harness method that waits pumps the queue itself, so every call made from the test
        // runs to its result before the next line.
        int id = h.ConnectedOutgoingCall("1002");

        // In-call screen, Transfer with one call: the tabs turn to transfer mode (no call named).
        h.Publish("WelvoRix.Services.Interfaces.CallModeNotification", h.CallMode(1));
        // Dial pad in transfer mode.
        h.Dial.DialNumber("1003", "1003", Guid.Empty, "1003", true, false, null, null);

        // ReferCall's first answer: REFERRING (the engine then drops the call).
        h.WaitFor(() => h.StatesOf(id).Contains(13), "referring");
        // The engine's own call list names no call to 1003, so the transfer opened no second call.
        Assert.DoesNotContain("1003", h.Far("list"));
        // The display still holds only the one call entry.
        Assert.Single(h.Calls.CallDisplayList);
    }

    [AvaloniaFact]
    public void IncomingCallIsAnsweredAsTheCurrentCall()
    {
        using var h = new WpfCallsHarness();
        // The engine's answer is split on spaces, and its second word is read as the id of the
        // incoming call.
        int id = int.Parse(h.Far("incoming 1002 Bob").Split(' ')[1]);
        // The engine's 180: the incoming call screen is shown (IncomingCallCreated).
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1 && h.Calls.CallDisplayList[0].CallList[0].stateString == "Incoming Call", "incoming call");

        // Incoming call screen, Accept.
        h.CallEvent("AcceptCallEvent", (int)h.Calls.GetCurrentCallId(), false);

        // The accepted call must reach state 5, the state that ConnectedOutgoingCall also treats
        // as connected.
        h.WaitFor(() => h.StatesOf(id).Contains(5), "answered");
    }

    [AvaloniaFact]
    public void AddedCallBecomesTheCallTheInCallScreenActsOn()
    {
        using var h = new WpfCallsHarness();
        int first = h.ConnectedOutgoingCall("1002");

        // In-call screen, Add call: the tabs turn to call mode; then the dial pad.
        h.Publish("WelvoRix.Services.Interfaces.CallModeNotification", h.CallMode(0));
        h.Dial.DialNumber("1003", "1003", Guid.Empty, "1003", false, false, null, null);
        // Right after dialling, the current call is the new one, so its id differs from the first
        // call's id.
        int second = h.Calls.GetCurrentCallId();
        Assert.NotEqual(first, second);

        // The far end answers the second call by its id.
        h.Far("answer " + second);
        h.WaitFor(() => h.StatesOf(second).Contains(5), "second call connected");

        // In-call screen, Hold.
        h.CallEvent("HoldEvent", h.Calls.GetCurrentCallId());
        h.WaitFor(() => h.StatesOf(second).Contains(6), "second call held");
        // The first call never reports state 6, so Hold acted on the call that was added, not on
        // the held-back first one.
        Assert.DoesNotContain(6, h.StatesOf(first));
    }

    [AvaloniaFact]
    public void EndCallOnTheInCallScreenEndsTheCurrentCall()
    {
        using var h = new WpfCallsHarness();
        int id = h.ConnectedOutgoingCall("1002");

        // In-call screen, End call: the tabs turn to call mode, then the current call is ended.
        h.Publish("WelvoRix.Services.Interfaces.CallModeNotification", h.CallMode(0));
        // The cast makes the argument a boxed int, so Events+EndCallEvent's constructor can be
        // matched by reflection.
        h.CallEvent("EndCallEvent", (int)h.Calls.GetCurrentCallId());

        // Ending the call must also remove its entry from the display list, not only change its
        // state.
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 0, "call ended and left the list");
        // State 12 must be among the states reported for the call that was ended.
        Assert.Contains(12, h.StatesOf(id));
    }

    [AvaloniaFact]
    public void MuteOnMergedCallsMutesTheWholeGroup()
    {
        using var h = new WpfCallsHarness();
        int first = h.ConnectedOutgoingCall("1002");
        // In-call screen, Hold; then Add call and the dial pad.
        h.CallEvent("HoldEvent", first);
        // The first call must be held before the second one is dialled.
        h.WaitFor(() => h.StatesOf(first).Contains(6), "first call held");
        h.Publish("WelvoRix.Services.Interfaces.CallModeNotification", h.CallMode(0));
        // Dialling now makes the second call current, and the far end answers it.
        int second = h.ConnectedOutgoingCall("1003");

        // In-call screen, Merge on the active call.
        dynamic active = ((IEnumerable)h.Calls.CallDisplayList).Cast<dynamic>().Single(c => (int)c.CallList[0].callId[0] == second);
        active.MergeCallsCommand.Execute();
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "calls merged");
        dynamic merged = h.Calls.CallDisplayList[0];
        // One display entry now holds both calls.
        Assert.Equal(2, (int)merged.CallList.Count);

        // Pressing mute twice toggles MuteState on and then back off for the merged entry.
        merged.MuteBtnCommand.Execute();
        Assert.True((bool)merged.MuteState);
        merged.MuteBtnCommand.Execute();
        Assert.False((bool)merged.MuteState);
    }

    [AvaloniaFact]
    public void AQuestionMarkDialRuleRewritesOnlyTheNumbersStartingWithItsPrefix()
    {
        using var h = new WpfCallsHarness();
        // The rule applies to numbers that match 0?; for these, "0" is removed and "+44" is put in
        // front.
        h.AddDialRule("0?", "0", "+44");

        h.Dial.DialNumber("1002", "1002", Guid.Empty, "1002", false, false, null, null);
        // For example, 01234 matches the rule: removing 0 gives 1234, and adding the prefix gives
        // +441234. The number 1002 does not start with 0 and is left unchanged.
        h.Dial.DialNumber("01234", "01234", Guid.Empty, "01234", false, false, null, null);

        // The list order follows the dialling order, so the first entry is the unmatched number.
        Assert.Equal(new[] { "1002", "+441234" },
            ((IEnumerable)h.Calls.CallDisplayList).Cast<dynamic>().Select(cc => (string)cc.CallList[0].dialledNumber));
    }

    [AvaloniaFact]
    public void ATunnelEventWhoseHandlerThrowsIsDroppedAndTheQueueDrains()
    {
        using var h = new WpfCallsHarness();
        // The account becomes a tunnel account and joins the tunnel machines, as a new one does.
        dynamic profile = h.Reg.Settings.ActiveProfile();
        // The profile returned here is the same object that every settings lookup returns, so this
        // change is seen by RegistrationControl.
        profile.EnableTunnel = true;
        h.Reg.AddProfileToTMList(profile);
        Assert.True(h.TunnelEvent("StartTunnelRegEvent", 1), "tunnel start handled");

        // A tunnel report of REGISTERED (the account's own state): entering the registered tunnel
        // state reads DisplayState at the profile id (1), past its only entry, and throws.
        object registered = h.Reg.DisplayState[0].state;
        // Task.Wait would throw if an exception escaped ProcessEventHandler, so a true result
        // means the handler's exception was caught inside and the loop emptied the queue.
        Assert.True(h.TunnelEvent("TunnelRegistration", 1, registered), "tunnel queue drained");
    }

    sealed class WpfCallsHarness : IDisposable
    {
        /// <summary>
        /// Prism's aggregator is shared by every library object and by the test's own Publish and
        /// subscription.
        /// </summary>
        public readonly dynamic Ea = New("Prism.Core", "Prism.Events.EventAggregator");
        public readonly dynamic Reg, Calls, Dial;
        readonly dynamic _profile;
        /// <summary>
        /// Handler and message pairs wait here until WaitFor or TunnelEvent runs them, so every
        /// handler runs on the draining thread.
        /// </summary>
        readonly ConcurrentQueue<(object Handler, object Message)> _queue = new();
        /// <summary>
        /// Each message id maps to the last handler registered for it; ids with no handler are
        /// dropped by Send.
        /// </summary>
        readonly Dictionary<int, object> _handlers = new();
        readonly List<object> _updates = new();
        /// <summary>
        /// The flag is set and cleared by the background service's StartResipTimer and
        /// StopResipTimer; while it is set, each WaitFor pass queues message 0.
        /// </summary>
        bool _timer;

        // The libraries' context finds no "engine" of its own: it is the stand-in beside the tests.
        static WpfCallsHarness() => AssemblyLoadContext.GetLoadContext(Core)!.ResolvingUnmanagedDll += (_, name) =>
            name == "engine" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libengine.so")) : IntPtr.Zero;

        public WpfCallsHarness()
        {
            // The engine is set up before any library object is made.
            EngineControl.Init();
            dynamic profile = New("WelvoRix.Core", "WelvoRix.Core.Profile");
            profile.ProfileId = 1; profile.AccountName = "Test"; profile.Username = "1001"; profile.Password = "secret";
            profile.Domain = "127.0.0.1"; profile.Subdomain = ""; profile.Transport = "UDP"; profile.AccountEnabled = true;
            dynamic prefs = New("WelvoRix.Core", "WelvoRix.Core.Preferences");
            // The profile is kept so that AddDialRule can add to the same object that GetProfile
            // and ActiveProfile return.
            _profile = profile;
            prefs.resolvedpush = "127.0.0.1";
            object accounts = Collection("Profile", profile), preferences = Collection("Preferences", prefs),
                config = Collection("Config", New("WelvoRix.Core", "WelvoRix.Core.Config"));
            var appConfig = Fake("IAppConfiguration", new());
            // This starts empty and is the same dictionary on every PushProfileList call.
            var pushProfiles = new Dictionary<int, List<int>>();
            var settings = Fake("ISettingsService", new()
            {
                ["SIPAccounts"] = _ => accounts, ["UserPreferences"] = _ => preferences, ["Config"] = _ => config,
                ["PushProfileList"] = _ => pushProfiles,
                ["GetProfile"] = _ => profile, ["ActiveProfile"] = _ => profile, ["AppConfig"] = _ => appConfig,
            });
            // RegisterMessageHandler receives a list of message ids and a handler; the Send
            // members map each kind of event to the id it is queued under.
            var background = Fake("WelvoRix.Core", "WelvoRix.Core.IBackgroundService", new()
            {
                ["RegisterMessageHandler"] = a => { foreach (var m in (IEnumerable)a[0]) _handlers[(int)m] = a[1]; return null; },
                ["SendConnectionEvent"] = a => Send(4, a[0]), ["SendRegistrationEvent"] = a => Send(1, a[0]),
                ["SendTunnelEvent"] = a => Send(3, a[0]), ["SendCallEvent"] = a => Send(6, a[0]),
                ["SendControlEvent"] = a => Send(7, a[0]),
                ["StartResipTimer"] = _ => _timer = true, ["StopResipTimer"] = _ => _timer = false,
            });
            var numbers = Fake("IPhoneNumberUtils", new() { ["StripNumberDiallableCharsOnly"] = a => a[0] });
            var network = Fake("INetworkConnectivity", new() { ["IsNetworkAvailable"] = _ => true });
            object logger = Fake("INativeLogger", new()), errors = Fake("WelvoRix.Core", "WelvoRix.Core.IErrorMessageResource", new()),
                strings = Fake("WelvoRix.Core", "WelvoRix.Core.IStringResource", new()), callKit = Fake("ICallKit", new());
            // One SipControl instance is shared by RegistrationControl and CallControl.
            var sip = New("WelvoRix.Business", "WelvoRix.Business.SipControl");

            Reg = New("WelvoRix.Business", "WelvoRix.Business.RegistrationControl", background, Fake("IPushService", new()),
                Fake("ILookupContact", new()), settings, network, sip, Ea, numbers, appConfig, logger, errors,
                Fake("IContactsService", new()), NullLog("RegistrationControl"));
            // MakeCall is built before CallControl because CallControl takes it as an argument.
            Dial = New("WelvoRix.Business", "WelvoRix.Business.MakeCall", settings, background, Ea, errors, Reg, logger, numbers, strings, callKit);
            Calls = New("WelvoRix.Business", "WelvoRix.Business.CallControl", settings, background, sip, Reg, Ea, strings, callKit,
                Fake("IAudioService", new()), Fake("IAudioDetector", new()), Fake("ILookupContact", new()
                {
                    ["MatchPhoneNumber"] = _ => Array.CreateInstance(T("WelvoRix.Core", "WelvoRix.Core.PersonModel"), 0),
                }), null,
                appConfig, Dial, logger, NullLog("CallControl"));
            // Prism's Subscribe needs an Action of CallUpdate, a type known only at run time, so
            // Sink is made generic over it by reflection and is given the _updates list.
            GetEvent("WelvoRix.Core.CallStateNotification").Subscribe((dynamic)typeof(WpfCallsHarness)
                .GetMethod(nameof(Sink), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(T("WelvoRix.Core", "WelvoRix.Core.CallUpdate")).Invoke(null, [_updates]));

            // AppStart goes to the handler registered for id 4; the constructor returns only when
            // account 1 reaches state 4, and it throws after 10 seconds otherwise.
            Send(4, New("WelvoRix.Core", "WelvoRix.Core.Events+AppStart"));
            WaitFor(() => ((IEnumerable)Reg.DisplayState)?.Cast<dynamic>().Any(a => a.profileId == 1 && (int)a.state == 4) == true, "profile 1 registered");
        }

        /// <summary>An outgoing call from the dial pad that the far end has answered.</summary>
        public int ConnectedOutgoingCall(string number)
        {
            Dial.DialNumber(number, number, Guid.Empty, number, false, false, null, null);
            int id = Calls.GetCurrentCallId();
            // Waits for state 1 before the far end answers.
            WaitFor(() => StatesOf(id).Contains(1), "ringing");
            Far("answer " + id);
            WaitFor(() => StatesOf(id).Contains(5), "connected");
            return id;
        }

        public void AddDialRule(string pattern, string remove, string add)
        {
            dynamic rule = New("WelvoRix.Core", "WelvoRix.Core.DialRule");
            rule.MatchPattern = pattern; rule.PrefixRemove = remove; rule.PrefixAdd = add;
            // Rules added here take effect for later dialling because the profile object is
            // shared.
            _profile.DialRules.Add(rule);
        }

        /// <summary>
        /// The test comments use 0 where the tabs turn to call mode and 1 where they turn to
        /// transfer mode; both other constructor arguments are null.
        /// </summary>
        public object CallMode(int mode) => Activator.CreateInstance(T("WelvoRix.Services.Interfaces", "WelvoRix.Services.Interfaces.CallModeDetails"),
            Enum.ToObject(T("WelvoRix.Services.Interfaces", "WelvoRix.Services.Interfaces.CallMode"), mode), null, null);

        public void CallEvent(string type, params object[] args) => Send(6, New("WelvoRix.Core", "WelvoRix.Core.Events+" + type, args));

        /// <summary>Sends a tunnel event and runs the queue off the UI thread; false if it has not returned within 5 s.</summary>
        public bool TunnelEvent(string type, params object[] args)
        {
            Send(3, New("WelvoRix.Core", "WelvoRix.Core.Events+" + type, args));
            // This drains the queue on a pool thread instead of using WaitFor, so a handler that
            // never returns cannot stall the test thread; the result is false after 5 seconds.
            return Task.Run(() => { while (_queue.TryDequeue(out var m)) ((dynamic)m.Handler).ProcessEventHandler((dynamic)m.Message); })
                .Wait(TimeSpan.FromSeconds(5));
        }

        public void Publish(string type, object payload) => GetEvent(type).Publish((dynamic)payload);

        /// <summary>
        /// Names that start with WelvoRix.Core resolve in that assembly, and the rest resolve in
        /// WelvoRix.Services.Interfaces.
        /// </summary>
        dynamic GetEvent(string type) => ((object)Ea).GetType().GetMethod("GetEvent").MakeGenericMethod(T(type.StartsWith("WelvoRix.Core") ?
            "WelvoRix.Core" : "WelvoRix.Services.Interfaces", type)).Invoke(Ea, null);

        public List<int> StatesOf(int callId)
        {
            // Locks the same list that Sink adds to, and keeps the states in the order they were
            // published.
            lock (_updates) return _updates.Cast<dynamic>().Where(u => (int)u._callId == callId).Select(u => (int)u._state).ToList();
        }

        object Send(int messageId, object ev)
        {
            // With no handler for the id, the event is silently lost.
            if (_handlers.TryGetValue(messageId, out var handler))
            {
                dynamic message = New("WelvoRix.Core", "WelvoRix.Core.ConcurrentMessage");
                message.MessageIdentifier = (dynamic)Enum.ToObject(T("WelvoRix.Core", "WelvoRix.Core.ConcurrentMessage+MessageId"), messageId);
                message.Event = (dynamic)ev;
                _queue.Enqueue((handler, message));
            }
            // Returns null so that it can serve as the result of the service's members.
            return null;
        }

        /// <summary>Runs the background queue, the SIP timer and the UI thread until cond holds.</summary>
        public void WaitFor(Func<bool> cond, string what)
        {
            // The 10 second deadline is checked only after cond fails, so a condition that already
            // holds returns at once.
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!cond())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("waiting for " + what);
                while (_queue.TryDequeue(out var m)) ((dynamic)m.Handler).ProcessEventHandler((dynamic)m.Message);
                // One message 0 is queued on each pass while the flag is set.
                if (_timer) Send(0, null);
                // View model work posted to the Avalonia dispatcher runs here on the test thread.
                Dispatcher.UIThread.RunJobs();
                Thread.Sleep(5);
            }
        }

        public string Far(string command)
        {
            // The engine command runs on a pool thread so that WaitFor keeps draining the queue
            // and the UI jobs until it answers.
            var answer = Task.Run(() => EngineControl.Send(command));
            WaitFor(() => answer.IsCompleted, "engine answer to " + command);
            return answer.Result;
        }

        public void Dispose()
        {
            Send(4, New("WelvoRix.Core", "WelvoRix.Core.Events+ShutdownEvent"));
            // A shutdown that times out or throws is ignored, so Dispose does not hide the outcome
            // of the test.
            try { WaitFor(() => _queue.IsEmpty, "shutdown"); } catch { }
        }

        static Action<TPayload> Sink<TPayload>(List<object> sink) => p => { lock (sink) sink.Add(p); };

        static object Collection(string type, object item)
        {
            // The list is made of the WelvoRix.Core type from the libraries' own context, so the
            // libraries can read it as their own.
            var list = (IList)Activator.CreateInstance(typeof(ObservableCollection<>).MakeGenericType(T("WelvoRix.Core", "WelvoRix.Core." + type)));
            list.Add(item);
            return list;
        }

        static object NullLog(string type) => Activator.CreateInstance(typeof(Microsoft.Extensions.Logging.Abstractions.NullLogger<>)
            .MakeGenericType(T("WelvoRix.Business", "WelvoRix.Business." + type)));

        static object Fake(string iface, Dictionary<string, Func<object[], object>> members) =>
            Fake("WelvoRix.Services.Interfaces", "WelvoRix.Services.Interfaces." + iface, members);

        static object Fake(string assembly, string iface, Dictionary<string, Func<object[], object>> members) =>
            welvorix.Tests.Fake.Of(T(assembly, iface), members);

        static dynamic New(string assembly, string type, params object[] args) => Activator.CreateInstance(T(assembly, type), args);

        /// <summary>
        /// Every type resolves in Core's load context and throws if it is not found; types from
        /// another context would not match the libraries' parameters.
        /// </summary>
        static Type T(string assembly, string type) =>
            AssemblyLoadContext.GetLoadContext(Core)!.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, throwOnError: true);
    }
}
