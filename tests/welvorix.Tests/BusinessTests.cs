/*
 * Drives the telephony classes end to end on Avalonia's headless UI thread. BusinessHarness builds
 * RegistrationControl, MakeCall and CallControl over a SipControl and the native engine, and Fake
 * proxies answer every other service from tables of member names. QueueBackgroundService takes the
 * place of the background thread, so nothing is processed until the test thread pumps it. WaitFor
 * keeps draining the queue, firing the SIP timer handler and running UI jobs until a condition
 * holds. EngineControl chooses a loopback UDP port, publishes it in the process environment for
 * the engine library and sends far-end commands over it. Results are read only from Prism events,
 * which the harness records under locks.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using welvorix.business;
using welvorix.core;
using welvorix.services.interfaces;
using static welvorix.core.Events;

namespace welvorix.Tests;

/// <summary>
/// The telephony jobs of welvorix.business, followed from the app's own entry points (AppStart on the
/// connection queue, MakeCall.DialNumber, the call events the call screen sends) through the
/// registration and call state machines to the engine stand-in and back.
/// </summary>
[Collection("engine")]
public class BusinessTests
{
    /// <summary>
    /// AvaloniaFact runs the test on the headless dispatcher's thread, so Pump's CheckAccess
    /// succeeds and UI jobs queued by the controls are run.
    /// </summary>
    [AvaloniaFact]
    public void AppStartRegistersTheAccount()
    {
        // Disposing the harness queues a ShutdownEvent and pumps it, so each test in the "engine"
        // collection finishes its shutdown before the next test builds its own harness.
        using var h = new BusinessHarness();

        h.StartRegistered();

        // With no mark, HasReg searches every update since the harness was built, so this checks
        // that REGISTERING was published on the way and not only the final state.
        Assert.True(h.HasReg(RegistrationDisplayState.REGISTERING));
        // DisplayState holds one entry per profile, and Single fails if profile 1 is missing or
        // listed twice.
        Assert.Equal(RegistrationDisplayState.REGISTERED, h.Reg.DisplayState.Single(a => a.profileId == 1).state);
    }

    [AvaloniaFact]
    public void RegistrationErrorWhileRegisteredIsRetriedThenRecovers()
    {
        using var h = new BusinessHarness();
        h.StartRegistered();
        // The updates recorded so far include StartRegistered's REGISTERING and REGISTERED;
        // skipping them keeps those from satisfying the later checks.
        int mark = h.RegUpdates.Count;

        // The first failure of a registered account is retried at once; only the retry's failure is shown.
        h.Far("regfail 1 503");
        // The far end's failure reaches the app only while the SIP timer runs, and WaitFor drives
        // the timer through Pump.
        h.WaitFor(() => h.HasReg(RegistrationDisplayState.REGISTER_ERROR, mark), "registration error");
        // The first REGISTER_ERROR after the mark must carry the code the far end was told to
        // send.
        Assert.Equal(503, h.RegUpdates.Skip(mark).First(u => u._state == RegistrationDisplayState.REGISTER_ERROR)._error);

        h.Far("regok 1");
        // Only a REGISTERED published after the mark counts, because the one from StartRegistered
        // is skipped.
        h.WaitFor(() => h.HasReg(RegistrationDisplayState.REGISTERED, mark), "registered again");
        Assert.Equal(RegistrationDisplayState.REGISTERED, h.Reg.DisplayState.Single(a => a.profileId == 1).state);
    }

    [AvaloniaFact]
    public void OutgoingCallRingsConnectsAndEnds()
    {
        using var h = new BusinessHarness();
        h.StartRegistered();

        h.Dial.DialNumber("1002", "", Guid.Empty, "1002", false, false);
        // The group is already in CallDisplayList when DialNumber returns, before any pumping, so
        // it is read without waiting.
        var cc = h.Calls.CallDisplayList.Single();
        // callId holds the engine's call id, which identifies the call both in
        // CallStateNotification and in far-end commands.
        int id = cc.CallList.Single().callId.First();
        h.WaitFor(() => h.StatesOf(id).Contains(CallDisplayState.ALERTING), "ringing");
        Assert.Equal("sip:1002@127.0.0.1", cc.CallList.Single().sipAddress);

        // The far end answers only when told to over the control channel, and Far keeps pumping
        // while it waits for the reply.
        h.Far("answer " + id);
        h.WaitFor(() => h.StatesOf(id).Contains(CallDisplayState.ESTABLISHED), "connected");

        // Hanging up goes through the group's command, as the call screen's button does; the group
        // leaves the list once its call has ended.
        cc.EndCallCommand.Execute();
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 0, "call ended");
        Assert.Contains(CallDisplayState.CALL_ENDED, h.StatesOf(id));
    }

    [AvaloniaFact]
    public void AQuestionMarkDialRuleRewritesOnlyTheNumbersStartingWithItsPrefix()
    {
        using var h = new BusinessHarness();
        // Trace: 01234 matches 0?, loses the leading 0 and gains +44, giving +441234. 1002 does
        // not start with 0, so it is dialled unchanged.
        h.Accounts[0].DialRules.Add(new DialRule { Name = "national", MatchPattern = "0?", PrefixRemove = "0", PrefixAdd = "+44" });
        h.StartRegistered();

        h.Dial.DialNumber("1002", "", Guid.Empty, "1002", false, false);
        h.Dial.DialNumber("01234", "", Guid.Empty, "01234", false, false);

        // dialledNumber holds the number after any rewrite, and the groups keep their dial order.
        Assert.Equal(new[] { "1002", "+441234" }, h.Calls.CallDisplayList.Select(cc => cc.CallList.Single().dialledNumber));
    }

    [AvaloniaFact]
    public void IncomingCallIsAnswered()
    {
        using var h = new BusinessHarness();
        h.StartRegistered();

        // The second word of the far end's reply to "incoming" is the new call's id.
        int id = int.Parse(h.Far("incoming 1002 Bob").Split(' ')[1]);
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "incoming call listed");
        var info = h.Calls.CallDisplayList.Single().CallList.Single();
        // The caller's display name from the far end is shown as calledPartyString.
        Assert.Equal("Bob", info.calledPartyString);
        Assert.Equal(CallType.INCOMING, info.callDirection);

        // The answer is sent on the call queue, as the call screen sends it.
        h.Bs.SendCallEvent(new AcceptCallEvent(id, false));
        h.WaitFor(() => h.StatesOf(id).Contains(CallDisplayState.ESTABLISHED), "answered");
        // The far end's own call list confirms the call on its side as well.
        Assert.Contains($"call {id} in sip:1002@127.0.0.1 state 5", h.Far("list"));
    }

    [AvaloniaFact]
    public void IncomingCallIsDeclined()
    {
        using var h = new BusinessHarness();
        h.StartRegistered();

        int id = int.Parse(h.Far("incoming 1002 Bob").Split(' ')[1]);
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "incoming call listed");

        // The decline must take the call out of both the app's list and the far end's list,
        // without the call ever reaching ESTABLISHED.
        h.Bs.SendCallEvent(new DeclineCallEvent(id));
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 0, "declined call removed");
        Assert.DoesNotContain($"call {id}", h.Far("list"));
        Assert.DoesNotContain(CallDisplayState.ESTABLISHED, h.StatesOf(id));
    }

    [AvaloniaFact]
    public void CallIsHeldAndResumed()
    {
        using var h = new BusinessHarness();
        var (cc, id) = h.ConnectedOutgoingCall("1002");

        cc.HoldBtnCommand.Execute();
        h.WaitFor(() => h.StatesOf(id).Contains(CallDisplayState.LOCALHOLD), "held");
        // The group's State follows the state of its single call.
        Assert.Equal(CallDisplayState.LOCALHOLD, cc.State);

        // The states recorded so far already include ESTABLISHED from connecting, so only the
        // states after this count are searched.
        int mark = h.StatesOf(id).Count;
        cc.ResumeBtnCommand.Execute();
        h.WaitFor(() => h.StatesOf(id).Skip(mark).Contains(CallDisplayState.ESTABLISHED), "resumed");
        Assert.Equal(CallDisplayState.ESTABLISHED, cc.State);
    }

    [AvaloniaFact]
    public void BlindTransferHandsTheCallOverAndLeavesIt()
    {
        using var h = new BusinessHarness();
        var (cc, id) = h.ConnectedOutgoingCall("1002");

        // Setting BlindTransferNumber before the transfer command makes the transfer blind: the
        // call is referred to 1003 and then ends on this side.
        cc.BlindTransferNumber = "1003";
        cc.TransferBtnCommand.Execute();

        h.WaitFor(() => h.StatesOf(id).Contains(CallDisplayState.REFERRED), "transferred");
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 0, "call left");
        Assert.Contains(CallDisplayState.CALL_ENDED, h.StatesOf(id));
    }

    [AvaloniaFact]
    public void ATunnelEventWhoseHandlerThrowsIsDroppedAndTheQueueDrains()
    {
        using var h = new BusinessHarness();
        // The tunnel path is taken only for an account with EnableTunnel, so the flag is set
        // before AppStart reads the account.
        h.Accounts[0].EnableTunnel = true;
        h.Bs.SendConnectionEvent(new AppStart());
        // A single Pump processes AppStart without waiting for registration.
        h.Pump();

        // Entering the registered tunnel state reads DisplayState at the profile id (1), past its
        // only entry, and throws.
        h.Bs.SendTunnelEvent(new StartTunnelRegEvent(1));
        h.Bs.SendTunnelEvent(new TunnelRegistration(1, RegistrationDisplayState.REGISTERED));
        // The queue is drained on a pool thread, so a queue that never empties shows up as Wait
        // returning false after 5 seconds instead of hanging the test.
        var drain = Task.Run(h.Bs.ProcessMessage);
        Assert.True(drain.Wait(TimeSpan.FromSeconds(5)), "tunnel queue drained");
    }

    [AvaloniaFact]
    public void SipMessageIsSentAndItsResultEchoed()
    {
        using var h = new BusinessHarness();
        h.StartRegistered();

        // The handle returned here is the one the echo later reports against. A bare user name
        // gets the account's domain added, as the far end's list shows.
        long ok = h.Reg.SendSimpleMessage("1002", 1, "hello");
        // The handle must be in the message list before the echo is processed, or the echo has no
        // entry to update.
        var okError = h.Pending(ok);
        // A success echo clears Error on the entry whose MessageId matches the handle.
        h.WaitFor(() => !okError.Error, "success echo");
        Assert.Contains("sent sip:1002@127.0.0.1: hello", h.Far("list"));

        // This tells the far end to refuse the next message with code 488.
        h.Far("smsfail 488");
        // A full SIP URI is accepted as the destination as well as a bare number.
        long failed = h.Reg.SendSimpleMessage("sip:1003@127.0.0.1", 1, "again");
        var failedError = h.Pending(failed);
        // The failure echo copies the far end's code into Code and leaves Error set.
        h.WaitFor(() => failedError.Code == 488, "failure echo");
        Assert.True(failedError.Error);
    }
}

/// <summary>
/// The telephony part of the program as App.RegisterTypes joins it (RegistrationControl, CallControl,
/// MakeCall on the plain SipControl and the native engine), with the services they take from the rest of
/// the program answered in memory. The engine is the stand-in libengine.so; the far end is driven
/// through its control channel.
/// </summary>
sealed class BusinessHarness : IDisposable
{
    /// <summary>
    /// One aggregator is shared by all three controls and by the recorders subscribed at the end of
    /// the constructor.
    /// </summary>
    public readonly EventAggregator Ea = new();
    public readonly QueueBackgroundService Bs = new();
    public readonly ObservableCollection<Profile> Accounts = new();
    public readonly ObservableCollection<MessageSummary> Summaries = new();
    /// <summary>
    /// PushProfiles starts empty and is handed out for PushProfileList.
    /// </summary>
    public readonly Dictionary<int, List<int>> PushProfiles = new();
    public readonly Preferences Prefs = new();
    public readonly Config Config = new();
    public readonly SipControl Sip = new();
    public readonly RegistrationControl Reg;
    public readonly CallControl Calls;
    public readonly MakeCall Dial;
    /// <summary>
    /// The three recorder lists are filled from event handlers, so every read and write of them
    /// takes the list's lock.
    /// </summary>
    public readonly List<UpdateReg> RegUpdates = new();
    public readonly List<CallUpdate> CallUpdates = new();
    public readonly List<TextMessageNotification> Texts = new();

    public BusinessHarness()
    {
        // Init runs before the controls are built. Its second and later calls return at once,
        // because the port is already known.
        EngineControl.Init();
        // Every test writes the engine's SIP log to this one file in the temp folder.
        SipEngine.SetSipLogPath(Path.Combine(Path.GetTempPath(), "welvorix-business-tests-siplog.txt"));
        // Push server discovery goes to this machine, where nothing answers.
        Environment.SetEnvironmentVariable("WELVORIX_PUSH_DISCOVERY_URL", "http://127.0.0.1:9/");
        Prefs.resolvedpush = "127.0.0.1";

        Accounts.Add(new Profile
        {
            ProfileId = 1, AccountName = "Test", Username = "1001", Password = "secret",
            Domain = "127.0.0.1", Subdomain = "", Transport = "UDP", AccountEnabled = true, IncomingCalls = true,
        });

        // An empty table makes every IAppConfiguration member return its default.
        var appConfig = Fake.Of<IAppConfiguration>(new());
        // Settings reads return the harness's own objects, so a test that changes Accounts, Prefs
        // or Summaries in place is seen by the controls. GetProfile returns null for an unknown
        // id.
        var settings = Fake.Of<ISettingsService>(new()
        {
            ["SIPAccounts"] = _ => Accounts,
            ["PushProfileList"] = _ => PushProfiles,
            ["UserPreferences"] = _ => new ObservableCollection<Preferences> { Prefs },
            ["Config"] = _ => new ObservableCollection<Config> { Config },
            ["MessageSummaries"] = _ => Summaries,
            ["GetProfile"] = a => Accounts.FirstOrDefault(p => p.ProfileId == (int)a[0]),
            ["ActiveProfile"] = _ => Accounts.FirstOrDefault(),
            ["AppConfig"] = _ => appConfig,
        });
        var network = Fake.Of<INetworkConnectivity>(new() { ["IsNetworkAvailable"] = _ => true });
        // Numbers pass through unchanged, so dial rules and SIP addresses see exactly what the
        // test dialled.
        var numbers = Fake.Of<IPhoneNumberUtils>(new() { ["StripNumberDiallableCharsOnly"] = a => a[0] });
        var logger = Fake.Of<INativeLogger>(new());
        var strings = Fake.Of<IStringResource>(new());
        var errors = Fake.Of<IErrorMessageResource>(new());
        var lookup = Fake.Of<ILookupContact>(new());

        // Reg is built first because MakeCall and CallControl both take it, and CallControl also
        // takes Dial.
        Reg = new RegistrationControl(Bs, Fake.Of<IPushService>(new()), lookup, settings, network, Sip, Ea, numbers,
            appConfig, logger, errors, Fake.Of<IContactsService>(new()),
            NullLogger<RegistrationControl>.Instance);
        Dial = new MakeCall(settings, Bs, Ea, errors, Reg, logger, numbers, strings, Fake.Of<ICallKit>(new()));
        Calls = new CallControl(settings, Bs, Sip, Reg, Ea, strings, Fake.Of<ICallKit>(new()),
            Fake.Of<IAudioService>(new()), Fake.Of<IAudioDetector>(new()), lookup, Fake.Of<IParseService>(new()),
            appConfig, Dial, logger, NullLogger<CallControl>.Instance);

        // keepSubscriberReferenceAlive true holds the lambdas strongly so they live as long as the
        // harness. Prism calls them on the publisher's thread by default, which is why the lists
        // are locked.
        Ea.GetEvent<RegStateNotification>().Subscribe(u => { lock (RegUpdates) RegUpdates.Add(u); }, true);
        Ea.GetEvent<CallStateNotification>().Subscribe(u => { lock (CallUpdates) CallUpdates.Add(u); }, true);
        Ea.GetEvent<IncomingMessageNotification>().Subscribe(t => { lock (Texts) Texts.Add(t); }, true);
    }

    /// <summary>The app's start: AppStart on the connection queue, up to the first profile registered.</summary>
    public void StartRegistered()
    {
        Bs.SendConnectionEvent(new AppStart());
        WaitFor(() => HasReg(RegistrationDisplayState.REGISTERED), "profile 1 registered");
    }

    /// <summary>An outgoing call the far end has answered.</summary>
    public (CallCollection cc, int id) ConnectedOutgoingCall(string number)
    {
        StartRegistered();
        Dial.DialNumber(number, "", Guid.Empty, number, false, false);
        var cc = Calls.CallDisplayList.Single();
        int id = cc.CallList.Single().callId.First();
        // Waiting for ALERTING ensures the far end knows the call before it is told to answer it.
        WaitFor(() => StatesOf(id).Contains(CallDisplayState.ALERTING), "ringing");
        Far("answer " + id);
        WaitFor(() => StatesOf(id).Contains(CallDisplayState.ESTABLISHED), "connected");
        return (cc, id);
    }

    /// <summary>A sent message as the message list keeps it: its handle in a MessageError, pending until the echo.</summary>
    public MessageError Pending(long handle)
    {
        // Error starts true, as for a message not yet confirmed, and only the echo changes it.
        var error = new MessageError { MessageId = handle, Error = true };
        var message = new TextMessage();
        message.MessageErrors.Add(error);
        var summary = new MessageSummary();
        summary.MessageList.Add(message);
        Summaries.Add(summary);
        return error;
    }

    public bool HasReg(RegistrationDisplayState state, int after = 0)
    {
        // Only profile 1's updates count. after skips that many updates across all profiles.
        lock (RegUpdates) return RegUpdates.Skip(after).Any(u => u._profile == 1 && u._state == state);
    }

    public List<CallDisplayState> StatesOf(int callId)
    {
        // The states come back in publish order as a copy taken under the lock, so callers can
        // search the copy while more updates arrive.
        lock (CallUpdates) return CallUpdates.Where(u => u._callId == callId).Select(u => u._state).ToList();
    }

    /// <summary>
    /// Every wait and far-end command goes through the queue service, so the engine and the UI keep
    /// running meanwhile.
    /// </summary>
    public void WaitFor(Func<bool> cond, string what, int seconds = 10) => Bs.WaitFor(cond, what, seconds);
    public void Pump() => Bs.Pump();
    public string Far(string command) => Bs.Far(command);

    public void Dispose()
    {
        Bs.SendConnectionEvent(new ShutdownEvent());
        // Any exception from the shutdown is swallowed, so disposal cannot hide the test's own
        // failure.
        try { Pump(); } catch { }
    }
}

/// <summary>The background service's queue as the program's BackgroundService runs it, driven by the test thread.</summary>
sealed class QueueBackgroundService : IBackgroundService
{
    /// <summary>
    /// Each entry carries the handler that was looked up when the event was sent.
    /// </summary>
    readonly ConcurrentQueue<ConcurrentMessage> _queue = new();
    /// <summary>
    /// There is one handler per id; a later registration for the same id replaces the earlier one.
    /// </summary>
    readonly ConcurrentDictionary<ConcurrentMessage.MessageId, IConcurrentMessageHandler> _handlers = new();
    /// <summary>
    /// Set by StartResipTimer and cleared by StopResipTimer. While it is set, each ProcessMessage
    /// ends with one SipTimer message.
    /// </summary>
    volatile bool _timer;

    public void RegisterMessageHandler(ConcurrentMessage.MessageId[] ids, IConcurrentMessageHandler handler)
    {
        foreach (var id in ids) _handlers[id] = handler;
    }

    void Send(ConcurrentMessage.MessageId id, WelvoRixEvent ev)
    {
        // An event whose id has no handler yet is dropped, not queued.
        if (_handlers.TryGetValue(id, out var h))
            _queue.Enqueue(new ConcurrentMessage { MessageIdentifier = id, Event = ev, MessageHandler = h });
    }

    public void SendConnectionEvent(WelvoRixEvent ev) => Send(ConcurrentMessage.MessageId.Connection, ev);
    public void SendControlEvent(WelvoRixEvent ev) => Send(ConcurrentMessage.MessageId.Control, ev);
    public void SendRegistrationEvent(WelvoRixEvent ev) => Send(ConcurrentMessage.MessageId.Registration, ev);
    public void SendTunnelEvent(WelvoRixEvent ev) => Send(ConcurrentMessage.MessageId.Tunnel, ev);
    public void SendCallEvent(WelvoRixEvent ev) => Send(ConcurrentMessage.MessageId.Call, ev);
    /// <summary>
    /// Unlike Send, this enqueues the message as given, without looking up a handler.
    /// </summary>
    public void SendMessage(ConcurrentMessage msg) => _queue.Enqueue(msg);
    public void StartResipTimer() => _timer = true;
    public void StopResipTimer() => _timer = false;

    public void ProcessMessage()
    {
        // The loop drains everything, including events that handlers enqueue while they run;
        // entries with no handler are skipped. The timer then fires at most once per call.
        while (_queue.TryDequeue(out var m))
            m.MessageHandler?.ProcessEventHandler(m);
        if (_timer && _handlers.TryGetValue(ConcurrentMessage.MessageId.SipTimer, out var sip))
            sip.ProcessEventHandler(new ConcurrentMessage { MessageIdentifier = ConcurrentMessage.MessageId.SipTimer, MessageHandler = sip });
    }

    /// <summary>Runs the queue, the engine (through the SIP timer) and the UI thread until cond holds.</summary>
    public void WaitFor(Func<bool> cond, string what, int seconds = 10)
    {
        // The condition is checked before each round, so a condition that already holds returns
        // without pumping. The 5 ms sleep gives engine threads time between rounds, and after
        // about seconds of rounds a TimeoutException names what was awaited.
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!cond())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("waiting for " + what);
            Pump();
            Thread.Sleep(5);
        }
    }

    public void Pump()
    {
        ProcessMessage();
        // UI jobs run only when this is called on the UI thread; on any other thread only the
        // queue is drained.
        if (Dispatcher.UIThread.CheckAccess()) Dispatcher.UIThread.RunJobs();
    }

    /// <summary>A command to the engine's far end; the engine reads it while the SIP timer runs.</summary>
    public string Far(string command)
    {
        string answer = null;
        // Send blocks until the UDP reply arrives, and the engine reads commands only while its
        // timer is pumped. So the send runs on a pool thread while this thread keeps pumping.
        var t = Task.Run(() => answer = EngineControl.Send(command));
        WaitFor(() => t.IsCompleted, "engine answer to " + command);
        return answer;
    }

    /// <summary>
    /// The hosted-service entry point and the thread controls do nothing, because the test thread
    /// does all processing through Pump.
    /// </summary>
    public Task ProcessMessage(CancellationToken stoppingToken) => Task.CompletedTask;
    public void StopThread() { }
    public void FlushStaleBackgroundEvents() { }
    public void EnsureDefaults() { }
}

/// <summary>The engine stand-in's control channel (WELVORIX_ENGINE_CONTROL, read by the library with getenv).</summary>
static class EngineControl
{
    /// <summary>
    /// These are called through libc so that native code in the same process sees the variable in
    /// the process environment.
    /// </summary>
    [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] static extern IntPtr getenv(string name);

    /// <summary>
    /// Zero until Init has run.
    /// </summary>
    static int _port;

    public static void Init()
    {
        if (_port != 0) return;
        var set = Marshal.PtrToStringAnsi(getenv("WELVORIX_ENGINE_CONTROL"));
        if (!string.IsNullOrEmpty(set))
        {
            _port = int.Parse(set.Substring(set.LastIndexOf(':') + 1));
            return;
        }
        // Binding to port 0 on loopback lets the system choose a free port. The port is read and
        // the socket closed, which leaves the port for the channel.
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            _port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        // Passing 1 as overwrite replaces any earlier value.
        setenv("WELVORIX_ENGINE_CONTROL", "127.0.0.1:" + _port, 1);
    }

    public static string Send(string command)
    {
        using var client = new UdpClient();
        // If no reply arrives within 10 seconds, Receive throws instead of blocking.
        client.Client.ReceiveTimeout = 10000;
        client.Connect(IPAddress.Loopback, _port);
        // A command is ASCII text ending in a newline, and its reply is one datagram, read whole.
        var bytes = Encoding.ASCII.GetBytes(command + "\n");
        client.Send(bytes, bytes.Length);
        IPEndPoint from = null;
        return Encoding.ASCII.GetString(client.Receive(ref from));
    }
}

/// <summary>An interface answered from a table of member names; members not in it return their default.</summary>
class Fake : DispatchProxy
{
    Dictionary<string, Func<object[], object>> _members;

    public static T Of<T>(Dictionary<string, Func<object[], object>> members) where T : class => (T)Of(typeof(T), members);

    public static object Of(Type type, Dictionary<string, Func<object[], object>> members)
    {
        // Create builds a Fake-derived proxy that implements the interface. The table is attached
        // afterwards because DispatchProxy constructs the instance itself.
        var proxy = Create(type, typeof(Fake));
        ((Fake)proxy)._members = members;
        return proxy;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        // A property getter get_X is looked up as X, so properties and methods share one table;
        // setters and events keep their full names.
        var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
        // Only the name is matched, so overloads share one entry, and args holds the call's
        // arguments.
        if (_members.TryGetValue(name, out var member)) return member(args);
        var type = method.ReturnType;
        if (type == typeof(void)) return null;
        // Async members complete at once: Task is already completed, and Task<T> completes with
        // T's default, so Task<int> gives 0 and Task<string> gives null.
        if (type == typeof(Task)) return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var inner = type.GetGenericArguments()[0];
            var value = inner.IsValueType ? Activator.CreateInstance(inner) : null;
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, new[] { value });
        }
        // Other members return their type's default: 0 or false for value types, null for anything
        // else.
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
