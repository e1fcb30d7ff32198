/*
 * Defines Prism pub/sub events that publish a call collection or call-mode details to subscribers,
 * plus two holders that each pair a call collection with a System.Threading.Timer.
 */
using System.Threading;
using Prism.Events;

namespace WelvoRix.Services.Interfaces;

public class NavigateMultiTransferCallListEvent : PubSubEvent<CallCollection>
{
}

public class RefreshCallListEvent : PubSubEvent<CallCollection>
{
}

public class CallConnectionTimerNotification : PubSubEvent<CallCollection>
{
}

public class CallModeNotification : PubSubEvent<CallModeDetails>
{
}

public class CallConnectionRecordTimerNotification : PubSubEvent<CallCollection>
{
}
/// <summary>
/// Both fields are public, mutable and taken straight from the constructor arguments, with no null
/// checks.
/// </summary>
public class CallCollectionTimerData(CallCollection cc, Timer t)
{
    public CallCollection _cc = cc;
    public Timer _incalltimer = t;
}
public class CallCollectionRecordTimerData(CallCollection cc, Timer t)
{
    public CallCollection _cc = cc;
    public Timer _recordtimer = t;
}
