/*
 * Drives the dial pad and the in-call screen through their view models over BusinessHarness, whose
 * far end is scripted with Far commands and whose engine updates arrive asynchronously, so tests
 * wait on them with WaitFor. Each test builds a Screens, which wires DialPadViewModel and
 * InCallScreenViewModel to the same harness and the same call control, then registers the account.
 * Call and Incoming bring a call to a known state, and Shown renders MultiInCallScreenTablet in a
 * headless window to read its texts. The "engine" collection keeps these tests from running in
 * parallel with CallCollectionTests.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Microsoft.Extensions.Logging.Abstractions;
using System.Collections.ObjectModel;
using Xunit;
using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.Tests;

/// <summary>
/// The call screens' jobs through their view models as App joins them: the dial pad (DialPadViewModel)
/// and the in-call screen (InCallScreenViewModel over the call control's CallCollections), on the
/// real business layer and the engine stand-in (BusinessHarness).
/// </summary>
[Collection("engine")]
public class CallScreenTests
{
    /// <summary>
    /// Owns the harness, and disposing it disposes the harness, so each test holds a Screens in a
    /// using.
    /// </summary>
    sealed class Screens : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so H is ready when the view models
        /// are built from it.
        /// </summary>
        public readonly BusinessHarness H = new();
        public readonly DialPadViewModel Pad;
        public readonly InCallScreenViewModel InCall;

        /// <summary>
        /// The recents become the settings' CallSummaries, which is where the pad's recall of the
        /// last number dialled finds its numbers.
        /// </summary>
        public Screens(params CallSummary[] recents)
        {
            // UserPreferences and Config return the harness's own Prefs and Config, so a
            // preference the screens change can be checked on H.Prefs, as
            // SpeakerIsSwitchedAndSaved does.
            var settings = Fake.Of<ISettingsService>(new()
            {
                ["UserPreferences"] = _ => new ObservableCollection<Preferences> { H.Prefs },
                ["Config"] = _ => new ObservableCollection<Config> { H.Config },
                ["CallSummaries"] = _ => new ObservableCollection<CallSummary>(recents),
            });
            var contacts = Fake.Of<IContactsService>(new() { ["Contacts"] = _ => new ObservableCollection<PersonModel>() });
            // Both view models share H.Calls, so a call placed from the pad shows up in
            // InCall.Calls.
            Pad = new DialPadViewModel(H.Bs, contacts, H.Ea, settings, H.Dial, H.Calls, Fake.Of<IPlatformNavigation>(new()));
            InCall = new InCallScreenViewModel(H.Calls, settings, H.Ea, NullLogger<InCallScreenViewModel>.Instance);
            H.StartRegistered();
        }

        /// <summary>The number typed on the pad and the call button pressed; the far end answers.</summary>
        public CallCollection Call(string number)
        {
            // Counting first lets a second call be placed while one is listed: in
            // AddCallSwapMergeAndSplit the second Call waits for a count of 2.
            int before = InCall.Calls.Count;
            Pad.DialNum = number;
            Pad.MakeCallCommand.Execute("Voice");
            H.WaitFor(() => InCall.Calls.Count == before + 1, "call listed");
            // The new group is taken as the last one listed.
            var cc = InCall.Calls.Last();
            // The far end answers by engine call id, which Id reads from the group.
            H.Far("answer " + Id(cc));
            H.WaitFor(() => cc.State == CallDisplayState.ESTABLISHED, "connected");
            return cc;
        }

        public CallCollection Incoming()
        {
            // Incoming waits for a count of exactly one, so it expects no other call to be listed.
            H.Far("incoming 1002 Bob");
            H.WaitFor(() => InCall.Calls.Count == 1, "incoming call listed");
            return InCall.Calls.Single();
        }

        /// <summary>The in-call screen in a window, and the texts it shows.</summary>
        public List<string?> Shown(Action act)
        {
            // The view is bound and shown before the action, so it follows every change the action
            // makes.
            var view = new MultiInCallScreenTablet { DataContext = InCall };
            new Window { Content = view }.Show();
            act();
            // Lets pending UI work run, so the texts read below show the final state.
            H.Pump();
            return view.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();
        }

        /// <summary>
        /// The first call's first engine id; for a merged group, this is the id of whichever call
        /// is listed first.
        /// </summary>
        public static int Id(CallCollection cc) => cc.CallList.First().callId.First();

        public void Dispose() => H.Dispose();
    }

    [AvaloniaFact]
    public void TypedNumberIsCalledAndTheScreenShowsStateAndTimer()
    {
        using var s = new Screens();

        var texts = s.Shown(() =>
        {
            var cc = s.Call("1002");
            // Waits until the timer reads 00:01, which is one second after the call connected.
            s.H.WaitFor(() => cc.inCallTimeString == "00:01", "timer", 5);
        });

        Assert.Equal(CallDisplayState.ESTABLISHED, s.InCall.Calls.Single().State);
        Assert.Contains("1002", texts);
        Assert.Contains("00:01", texts);
    }

    [AvaloniaFact]
    public void PadDigitsAreDialledThroughTheDialRule()
    {
        using var s = new Screens();
        s.H.Accounts[0].DialRules.Add(new DialRule { MatchPattern = "9xxx", PrefixRemove = "9", PrefixAdd = "0" });

        // Each digit goes through the pad's key command, as a press on the pad would.
        foreach (var digit in new[] { "9", "1", "2", "3" })
            s.Pad.ProcessDialCommand.Execute(digit);
        s.Pad.MakeCallCommand.Execute("Voice");

        s.H.WaitFor(() => s.InCall.Calls.Count == 1, "call listed");
        Assert.Equal("0123", s.InCall.Calls.Single().CallList.Single().dialledNumber);
        Assert.Contains("sip:0123@127.0.0.1", s.H.Far("list"));
    }

    [AvaloniaFact]
    public void EmptyNumberPlacesNoCall()
    {
        using var s = new Screens();

        // The pad is empty and there are no recents to recall, so no call is listed and the far
        // end's list holds no call.
        s.Pad.MakeCallCommand.Execute("Voice");
        s.H.Pump();

        Assert.Empty(s.InCall.Calls);
        Assert.DoesNotContain("call ", s.H.Far("list"));
    }

    /// <summary>The call button on an empty pad fills it with the newest number called out, here a call
    /// out within a newer incoming conversation, and places no call.</summary>
    [AvaloniaFact]
    public void EmptyPadRecallsTheNewestNumberCalled()
    {
        // The older summary is an outgoing call to 1002 from an hour ago. The newer one is
        // incoming, but its details hold an outgoing call to 1003. The newest number called out is
        // therefore 1003, not 1002 and not the incoming 1004.
        var older = new CallSummary { Number = "1002", Type = CallType.OUTGOING, Date = DateTime.Now.AddHours(-1) };
        var newer = new CallSummary { Number = "1004", Type = CallType.INCOMING, Date = DateTime.Now };
        newer.CallDetailList.Add(new CallDetail { number = "1003", callType = CallType.OUTGOING });
        newer.CallDetailList.Add(new CallDetail { number = "1004", callType = CallType.INCOMING });
        using var s = new Screens(older, newer);

        s.Pad.MakeCallCommand.Execute("Voice");
        s.H.Pump();

        Assert.Equal("1003", s.Pad.DialNum);
        Assert.Empty(s.InCall.Calls);
    }

    [AvaloniaFact]
    public void EndCallLeavesTheScreen()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        cc.EndCallCommand.Execute();

        s.H.WaitFor(() => s.InCall.Calls.Count == 0, "call ended");
    }

    [AvaloniaFact]
    public void HoldAndResume()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        // Hold and resume are each confirmed by the engine, so each state is waited on.
        cc.HoldBtnCommand.Execute();
        s.H.WaitFor(() => cc.State == CallDisplayState.LOCALHOLD, "held");
        cc.ResumeBtnCommand.Execute();
        s.H.WaitFor(() => cc.State == CallDisplayState.ESTABLISHED, "resumed");
    }

    [AvaloniaFact]
    public void MuteToggles()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        // MuteState changes as soon as the command runs, so no wait is needed.
        cc.MuteBtnCommand.Execute();
        Assert.True(cc.MuteState);
        cc.MuteBtnCommand.Execute();
        Assert.False(cc.MuteState);
    }

    [AvaloniaFact]
    public void KeyboardToneGoesToTheCall()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        // The screen's key command takes the call and the tone as a pair, and the call's own
        // button takes a string; both tones go into the same DTMFString, giving "5#".
        s.InCall.DTMFKeyCommand.Execute(new object[] { cc.CallList.Single(), '5' });
        cc.DTMFBtnCommand.Execute("#");

        Assert.Equal("5#", cc.DTMFString);
    }

    [AvaloniaFact]
    public void PadTonesShowInTheCallCard()
    {
        using var s = new Screens();

        var texts = s.Shown(() =>
        {
            var cc = s.Call("1002");
            // The keypad is shown first, so the tones string appears among the card's texts.
            cc.HideShowDTMFCommand.Execute();
            cc.DTMFBtnCommand.Execute("5");
            cc.DTMFBtnCommand.Execute("#");
        });

        Assert.Contains("5#", texts);
    }

    [AvaloniaFact]
    public void RecordStartsAndStops()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        // The same "Record" option toggles recording: the first press sets both the group's
        // RecordState and the call's recording flag.
        cc.ShowMoreOptionsCommand.Execute("Record");
        Assert.True(cc.RecordState);
        Assert.True(cc.CallList.Single().recording);
        cc.ShowMoreOptionsCommand.Execute("Record");
        Assert.False(cc.RecordState);
    }

    [AvaloniaFact]
    public void SpeakerIsSwitchedAndSaved()
    {
        using var s = new Screens();
        s.Call("1002");

        // The speaker belongs to the whole screen, and switching it also writes SpeakerMode into
        // the preferences.
        s.InCall.SpeakerBtnCommand.Execute();

        Assert.True(s.InCall.SpeakerState);
        Assert.True(s.H.Prefs.SpeakerMode);
    }

    [AvaloniaFact]
    public void AddCallSwapMergeAndSplit()
    {
        using var s = new Screens();
        var first = s.Call("1002");

        // AddCall comes before the second number is dialled, as the screen's add-call button
        // would.
        first.AddCallCommand.Execute();
        s.H.Pump();
        var second = s.Call("1003");
        Assert.Equal(2, s.InCall.Calls.Count);

        // Selecting the held first call swaps the two calls: the second goes to LOCALHOLD and the
        // first to ESTABLISHED.
        s.InCall.SelectCallCommand.Execute(first);
        s.H.WaitFor(() => second.State == CallDisplayState.LOCALHOLD && first.State == CallDisplayState.ESTABLISHED, "swapped");

        // Merge leaves one group holding both calls, and Split brings back two groups of one call
        // each.
        first.ShowMoreOptionsCommand.Execute("Merge");
        s.H.WaitFor(() => s.InCall.Calls.Count == 1 && first.CallList.Count == 2, "merged");

        first.ShowMoreOptionsCommand.Execute("Split");
        s.H.WaitFor(() => s.InCall.Calls.Count == 2 && first.CallList.Count == 1, "split");
    }

    [AvaloniaFact]
    public void EndingOneOfTwoMergedCallsLeavesASingleRow()
    {
        using var s = new Screens();
        var view = new MultiInCallScreenTablet { DataContext = s.InCall };
        new Window { Content = view }.Show();
        s.Call("1002");
        var second = s.Call("1003");

        second.ShowMoreOptionsCommand.Execute("Merge");
        // The test waits until both calls in the merged group are talking before one of them is
        // ended.
        s.H.WaitFor(() => s.InCall.Calls.Count == 1 && second.CallList.All(i => i.state == CallDisplayState.ESTABLISHED), "merged, both talking");
        second.EndCallSingleCommand!.Execute(second.CallList.Last());
        s.H.WaitFor(() => second.CallList.Count == 1, "one call left");
        s.H.Pump();

        // The split button is found by its CallSplit icon; once one call is left, no visible
        // button may show it.
        Assert.DoesNotContain(view.GetVisualDescendants().OfType<Button>(),
            b => b.IsVisible && b.Content is Material.Icons.Avalonia.MaterialIcon { Kind: Material.Icons.MaterialIconKind.CallSplit });
    }

    [AvaloniaFact]
    public void BlindTransferFromThePad()
    {
        using var s = new Screens();
        var cc = s.Call("1002");
        int id = Screens.Id(cc);

        // The transfer panel is opened before the target number is typed on the pad.
        cc.HideShowTransferCommand.Execute();
        s.H.Pump();
        s.Pad.DialNum = "1003";
        s.Pad.TransferCallCommand.Execute();

        // A blind transfer marks the call REFERRED and then removes it from the screen.
        s.H.WaitFor(() => s.H.StatesOf(id).Contains(CallDisplayState.REFERRED), "transferred");
        s.H.WaitFor(() => s.InCall.Calls.Count == 0, "call left");
    }

    [AvaloniaFact]
    public void AttendedTransferToTheOtherCall()
    {
        using var s = new Screens();
        s.Call("1002");
        var second = s.Call("1003");
        int id = Screens.Id(second);

        // With two calls, the attended transfer refers the second call to the other one.
        second.HideShowAttnTransferCommand.Execute();

        s.H.WaitFor(() => s.H.StatesOf(id).Contains(CallDisplayState.REFERRED), "transferred");
    }

    [AvaloniaFact]
    public void IncomingCallIsForwardedFromThePad()
    {
        using var s = new Screens();
        var cc = s.Incoming();
        var info = cc.CallList.Single();

        // Forwarding sets the call's forwarded flag and then removes it from the screen.
        cc.HideShowForwardCommand.Execute();
        s.H.Pump();
        s.Pad.DialNum = "1003";
        s.Pad.ForwardCallCommand.Execute();

        s.H.WaitFor(() => s.InCall.Calls.Count == 0, "call left");
        Assert.True(info.forwarded);
    }

    [AvaloniaFact]
    public void IncomingCallIsAnswered()
    {
        using var s = new Screens();
        var cc = s.Incoming();

        cc.AnswerCallCommand.Execute();

        s.H.WaitFor(() => cc.State == CallDisplayState.ESTABLISHED, "answered");
    }

    /// <summary>The Answer shortcut, enabled in the settings, answers from the keyboard.</summary>
    [AvaloniaFact]
    public void TheAnswerShortcutAnswersAnIncomingCall()
    {
        using var s = new Screens();
        var window = new Window { Content = new MultiInCallScreenTablet { DataContext = s.InCall } };
        window.Show();
        // An Answer shortcut (Shift+Alt+A) is added to the preferences. UpdateShortcutEvent is
        // published so that the screen takes the new shortcut before the call arrives.
        s.H.Prefs.ShortcutKeys.Add(new ShortcutKey(true, KeyActions.AnswerCall, "Answer", true, false, true, false, "A"));
        s.H.Ea.GetEvent<UpdateShortcutEvent>().Publish();
        var cc = s.Incoming();
        s.H.Pump();

        window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.Shift | RawInputModifiers.Alt);

        s.H.WaitFor(() => cc.State == CallDisplayState.ESTABLISHED, "answered");
    }

    [AvaloniaFact]
    public void IncomingCallIsDeclined()
    {
        using var s = new Screens();
        var cc = s.Incoming();

        cc.EndCallCommand.Execute();

        s.H.WaitFor(() => s.InCall.Calls.Count == 0, "declined");
    }

    /// <summary>An incoming call's group stands in INCOMINGCALL: ending it declines it (603), not cancels it.</summary>
    [AvaloniaFact]
    public void EndingAnIncomingCallSendsDecline()
    {
        var sent = new List<object>();
        // Every SendCallEvent argument is recorded, and exactly one is expected.
        var bs = Fake.Of<IBackgroundService>(new() { ["SendCallEvent"] = a => { sent.Add(a[0]); return null; } });
        var info = new CallDisplayInfo();
        info.callId.Add(7);
        // The group is built directly over fakes and holds a single call with engine id 7; no
        // harness is involved.
        var cc = new CallCollection(bs, Fake.Of<ICallControl>(new()), Fake.Of<IMakeCall>(new()), Fake.Of<IAudioService>(new()),
            new Prism.Events.EventAggregator(), Fake.Of<IStringResource>(new()), info);
        // The state is set by hand to INCOMINGCALL, which is the case that makes ending the call a
        // decline.
        cc.State = CallDisplayState.INCOMINGCALL;

        cc.EndCallCommand.Execute();

        Assert.Equal("DeclineCallEvent", Assert.Single(sent).GetType().Name);
    }

    [AvaloniaFact]
    public void AddVideoAsksTheEngineForVideo()
    {
        using var s = new Screens();
        var cc = s.Call("1002");

        // VideoState is set as soon as the command runs.
        cc.AddVideoCommand.Execute();

        Assert.True(cc.VideoState);
    }

    /// <summary>The video window as the dialog service opens it: VideoControls in VideoWindow.</summary>
    [AvaloniaFact]
    public void VideoControlsOpenInTheVideoWindow()
    {
        // One event aggregator is shared by the view model, the controls and the window, as the
        // dialog service would share it.
        var ea = new Prism.Events.EventAggregator();
        var vm = new VideoControlsViewModel(Fake.Of<IBackgroundService>(new()), Fake.Of<ISettingsService>(new()),
            Fake.Of<Prism.Dialogs.IDialogService>(new()), Fake.Of<IStringResource>(new()), ea);
        var controls = new VideoControls(Fake.Of<IBackgroundService>(new()), Fake.Of<Prism.Dialogs.IDialogService>(new()), ea) { DataContext = vm };
        var window = new VideoWindow(ea, NullLogger<VideoWindow>.Instance) { Content = controls };

        window.Show();
        // Running the UI jobs lets the shown window lay out and load its content.
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        Assert.True(controls.IsLoaded);
    }
}
