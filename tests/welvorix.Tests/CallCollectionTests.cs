using Avalonia.Headless.XUnit;
using Xunit;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.Tests;

/// <summary>
/// CallCollection's call grouping as the call screen drives it: each call starts in its own group,
/// Merge folds the held group into the active (ESTABLISHED) one, Split moves one call back into a group
/// of its own, and an ended call leaves its group (an ended group leaves the list).
/// </summary>
[Collection("engine")]
public class CallCollectionTests
{
    [AvaloniaFact]
    public void CallsAreMergedSplitAndRemovedFromTheirGroups()
    {
        using var h = new BusinessHarness();
        var (merged, id1, id2) = MergedCalls(h);
        Assert.Same(merged, h.Calls.CallDisplayList.Single());
        Assert.Equal(new[] { id2, id1 }, merged.CallList.Select(c => c.callId.First()));

        // Split: the first call gets a group of its own again.
        var info1 = merged.CallList.Single(c => c.callId.First() == id1);
        merged.SplitCallCommand.Execute(info1);
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 2, "call split off");
        var split = h.Calls.CallDisplayList.Single(c => c != merged);
        Assert.Same(info1, split.CallList.Single());
        Assert.Equal(id2, merged.CallList.Single().callId.First());

        // Ending the split-off group removes it from the list; the other group stays active.
        split.EndCallCommand.Execute();
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "split-off group removed");
        Assert.Same(merged, h.Calls.CallDisplayList.Single());
        Assert.Contains(CallDisplayState.CALL_ENDED, h.StatesOf(id1));
        Assert.Equal(CallDisplayState.ESTABLISHED, merged.State);
    }

    [AvaloniaFact]
    public void EndingOneCallOfAMergedGroupHangsItUpAndKeepsTheOther()
    {
        using var h = new BusinessHarness();
        var (merged, id1, id2) = MergedCalls(h);

        merged.EndCallSingleCommand.Execute(merged.CallList.Single(c => c.callId.First() == id1));
        h.WaitFor(() => h.StatesOf(id1).Contains(CallDisplayState.CALL_ENDED), "first call hung up");
        h.WaitFor(() => merged.CallList.Count == 1, "first call left the group");
        Assert.Equal(id2, merged.CallList.Single().callId.First());
        Assert.Same(merged, h.Calls.CallDisplayList.Single());
    }

    [AvaloniaFact]
    public void MuteOnAMergedGroupMutesTheWholeGroup()
    {
        using var h = new BusinessHarness();
        var (merged, _, _) = MergedCalls(h);

        merged.MuteBtnCommand.Execute();
        Assert.True(merged.MuteState);
        merged.MuteBtnCommand.Execute();
        Assert.False(merged.MuteState);
    }

    /// <summary>Call 1002 answered and held, call 1003 answered, then Merge on the active group.</summary>
    static (CallCollection merged, int id1, int id2) MergedCalls(BusinessHarness h)
    {
        var (first, id1) = h.ConnectedOutgoingCall("1002");
        first.HoldBtnCommand.Execute();
        h.WaitFor(() => first.State == CallDisplayState.LOCALHOLD, "first call held");

        h.Dial.DialNumber("1003", "", Guid.Empty, "1003", false, false);
        var second = h.Calls.CallDisplayList.Single(c => c != first);
        int id2 = second.CallList.Single().callId.First();
        h.WaitFor(() => h.StatesOf(id2).Contains(CallDisplayState.ALERTING), "second call ringing");
        h.Far("answer " + id2);
        h.WaitFor(() => second.State == CallDisplayState.ESTABLISHED, "second call active");

        second.MergeCallsCommand.Execute();
        h.WaitFor(() => h.Calls.CallDisplayList.Count == 1, "groups merged");
        return (second, id1, id2);
    }
}
