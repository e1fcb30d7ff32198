/*
 * Shows live statistics for one call, either as a Prism dialog or as a view navigated into a
 * region. Opening or navigating in stores the call id and display info, fills the sections at once
 * and starts a one-second DispatcherTimer. On each tick the native stats are re-read through
 * ICallControl and every section is rebuilt. Rows fall back to the stored display info or to "-"
 * when no stats exist. Closing, closing the dialog or navigating away stops the timer.
 */
using Avalonia.Threading;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Navigation.Regions;
using welvorix.core;
using System.Collections.ObjectModel;
using System.Globalization;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Because the DispatcherTimer ticks on the UI thread, Sections and CallTime are changed only on
/// that thread.
/// </summary>
public class CallStatisticsViewModel : ViewModelBase, IDialogAware
{
    private readonly ICallControl _callControl;
    private readonly IRegionManager _regionManager;
    private readonly IStringResource _stringResource;
    private readonly DispatcherTimer _timer;

    /// <summary>
    /// A value of -1, or any negative id, means no call, so RefreshStats skips GetCallStats.
    /// </summary>
    private int _callId = -1;
    private CallDisplayInfo? _info;
    private string _callTime = string.Empty;
    /// <summary>
    /// Set by whichever entry point ran last; CloseStats uses it to choose between closing the
    /// dialog and navigating the region.
    /// </summary>
    private bool _openedAsDialog;

    public ObservableCollection<CallStatisticSection> Sections { get; } = new();

    public string CallTime
    {
        get => _callTime;
        set => SetProperty(ref _callTime, value);
    }

    public DelegateCommand CloseCommand { get; }
    public DialogCloseListener RequestClose { get; } = new();

    public CallStatisticsViewModel(ICallControl callControl, IRegionManager regionManager,
        IStringResource stringResource)
    {
        _callControl = callControl;
        _regionManager = regionManager;
        _stringResource = stringResource;
        CloseCommand = new DelegateCommand(CloseStats);
        // The timer is created here but started only in ApplyParameters, so nothing refreshes
        // before a call id is supplied.
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += (_, _) => RefreshStats();
    }

    /// <summary>
    /// Stopping the timer first keeps ticks from rebuilding sections for a view that is leaving. A
    /// dialog reports Cancel to its host. Otherwise the "MainView" region is sent to
    /// "MultiInCallScreen".
    /// </summary>
    private void CloseStats()
    {
        _timer.Stop();

        if (_openedAsDialog)
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            return;
        }

        _regionManager.RequestNavigate("MainView", "MultiInCallScreen");
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        _openedAsDialog = false;

        // Missing parameters fall back to -1 and null, which leave every stats row as "-" and the
        // peer as "-".
        var callId = navigationContext.Parameters.ContainsKey("CallId")
            ? navigationContext.Parameters.GetValue<int>("CallId")
            : -1;
        var info = navigationContext.Parameters.ContainsKey("Info")
            ? navigationContext.Parameters.GetValue<CallDisplayInfo>("Info")
            : null;
        ApplyParameters(callId, info);
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed() => _timer.Stop();

    public void OnDialogOpened(IDialogParameters parameters)
    {
        _openedAsDialog = true;
        ApplyParameters(parameters.GetValue<int>("CallId"), parameters.GetValue<CallDisplayInfo>("Info"));
    }

    /// <summary>
    /// Shared by both entry points. RefreshStats runs once before the timer starts, so the first
    /// values appear at once instead of one second later.
    /// </summary>
    private void ApplyParameters(int callId, CallDisplayInfo? info)
    {
        _callId = callId;
        _info = info;
        Title = _info?.calledPartyString ?? string.Empty;
        CallTime = _info?.inCallTimeString ?? string.Empty;

        RefreshStats();
        _timer.Start();
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext) => _timer.Stop();

    private void RefreshStats()
    {
        // The string fields start empty so that FormatPeerIp and FormatCodecWithRate still see
        // empty strings if GetCallStats does not fill them. valid is not set here, so without a
        // call it keeps its default and is never 1.
        var stats = new InteropCallStats
        {
            callId = _callId,
            codecName = string.Empty,
            localRtpAddress = string.Empty,
            remoteRtpAddress = string.Empty
        };

        if (_callId >= 0)
        {
            _callControl.GetCallStats(_callId, ref stats);
        }

        CallTime = _info?.inCallTimeString ?? string.Empty;

        BuildSections(stats);
    }

    private void BuildSections(InteropCallStats stats)
    {
        // Only valid == 1 enables the traffic rows. Any other value shows "-" for them, while the
        // call, codec and peer rows still use their own fallbacks.
        var valid = stats.valid == 1;
        // The whole list is cleared and rebuilt on every tick rather than updated row by row.
        Sections.Clear();
        Sections.Add(new CallStatisticSection(Text("Call"),
            new CallStatisticRow(Text("RemotePeer"), FormatRemotePeer()),
            new CallStatisticRow(Text("CallTime"), FormatCallDuration())));

        Sections.Add(new CallStatisticSection(Text("Audio"),
            new CallStatisticRow(Text("Codec"), FormatCodecWithRate(stats)),
            new CallStatisticRow(Text("PeerIP"), FormatPeerIp(stats)),
            new CallStatisticRow(Text("Encryption"), Text("NotAvailable"))));

        Sections.Add(new CallStatisticSection(Text("DataReceived"),
            new CallStatisticRow(Text("Packets"), valid ? FormatCount(stats.rxPackets) : "-"),
            new CallStatisticRow(Text("TotalSize"), valid ? FormatSize(stats.rxBytes) : "-"),
            new CallStatisticRow(Text("Throughput"), valid ? FormatThroughput(stats.rxBytes) : "-"),
            new CallStatisticRow(Text("Lost"),
                valid ? FormatCountAndPercent(stats.rxLoss, stats.rxPackets) : "-"),
            new CallStatisticRow(Text("Discarded"),
                valid ? FormatCountAndPercent(stats.rxDiscard, stats.rxPackets) : "-"),
            new CallStatisticRow(Text("Jitter"), valid ? FormatJitter(stats.rxJitterMs) : "-")));

        Sections.Add(new CallStatisticSection(Text("DataSent"),
            new CallStatisticRow(Text("Packets"), valid ? FormatCount(stats.txPackets) : "-"),
            new CallStatisticRow(Text("TotalSize"), valid ? FormatSize(stats.txBytes) : "-"),
            new CallStatisticRow(Text("Throughput"), valid ? FormatThroughput(stats.txBytes) : "-"),
            new CallStatisticRow(Text("Lost"),
                valid ? FormatCountAndPercent(stats.txLoss, stats.txPackets) : "-"),
            new CallStatisticRow(Text("Jitter"), valid ? FormatJitter(stats.txJitterMs) : "-")));

        Sections.Add(new CallStatisticSection(Text("RoundTrip"),
            new CallStatisticRow(Text("RoundTrip"), valid ? $"{stats.rttMs}{Text("MillisecondsAbbreviation")}" : "-")));
    }

    private string FormatCallState()
    {
        if (!string.IsNullOrWhiteSpace(_info?.stateString))
            return _info.stateString;

        return _info?.state switch
        {
            CallDisplayState.INCOMINGCALL => Text("IncomingCall"),
            CallDisplayState.ESTABLISHED => Text("Established"),
            CallDisplayState.LOCALHOLD => Text("LocalHold"),
            CallDisplayState.REMOTEHOLD => Text("RemoteHold"),
            CallDisplayState.INACTIVE => Text("Inactive"),
            CallDisplayState.CALL_ENDING or CallDisplayState.CALL_ENDED => Text("EndCall"),
            CallDisplayState.CALLING or CallDisplayState.ALERTING or CallDisplayState.OTHERPROGRESS => Text("Calling"),
            _ => "-"
        };
    }

    /// <summary>
    /// Tries, in order: the SIP address, a "sip:user@domain" built only when both parts are
    /// present, the called party string, the dialled number, and finally "-".
    /// </summary>
    private string FormatRemotePeer()
    {
        if (!string.IsNullOrWhiteSpace(_info?.sipAddress))
            return _info.sipAddress;

        if (!string.IsNullOrWhiteSpace(_info?.remoteUser) &&
            !string.IsNullOrWhiteSpace(_info?.remoteDomain))
        {
            return string.Format(CultureInfo.InvariantCulture, "sip:{0}@{1}", _info.remoteUser,
                _info.remoteDomain);
        }

        if (!string.IsNullOrWhiteSpace(_info?.calledPartyString))
            return _info.calledPartyString;

        if (!string.IsNullOrWhiteSpace(_info?.dialledNumber))
            return _info.dialledNumber;

        return "-";
    }

    /// <summary>
    /// The hours use TotalHours cast to int, so they do not wrap at 24. For example, 3725 seconds
    /// gives "01", "02" and "05" with the localized hour, minute and second abbreviations, and
    /// 90000 seconds gives 25 hours. Negative values are clamped to zero.
    /// </summary>
    private string FormatCallDuration()
    {
        var elapsed = GetElapsedSeconds();
        var duration = TimeSpan.FromSeconds(Math.Max(0, elapsed));
        return string.Format(CultureInfo.CurrentCulture, "{0:00}{1}:{2:00}{3}:{4:00}{5}", (int)duration.TotalHours,
            Text("HourAbbreviation"), duration.Minutes, Text("MinuteAbbreviation"), duration.Seconds,
            Text("SecondAbbreviation"));
    }

    /// <summary>
    /// The hours, minutes and seconds counters take priority. For example, 0, 2 and 5 give 125.
    /// Only when they sum to zero is the time since startDate used, and only if startDate is set
    /// and already past.
    /// </summary>
    private double GetElapsedSeconds()
    {
        if (_info == null)
            return 0;

        var seconds = _info.hours * 3600 + _info.minutes * 60 + _info.seconds;

        if (seconds > 0)
            return seconds;

        if (_info.startDate != default && DateTime.Now > _info.startDate)
            return (DateTime.Now - _info.startDate).TotalSeconds;

        return 0;
    }

    private static string FormatNetwork(InteropCallStats stats)
    {
        if (!string.IsNullOrWhiteSpace(stats.localRtpAddress))
            return stats.localRtpAddress;

        if (!string.IsNullOrWhiteSpace(stats.remoteRtpAddress))
            return stats.remoteRtpAddress;

        return "-";
    }

    /// <summary>
    /// Only the remote RTP address is shown, and "-" when it is empty.
    /// </summary>
    private static string FormatPeerIp(InteropCallStats stats)
    {
        if (!string.IsNullOrWhiteSpace(stats.remoteRtpAddress))
            return stats.remoteRtpAddress;

        return "-";
    }

    private string FormatCodecs(InteropCallStats stats)
    {
        if (!string.IsNullOrWhiteSpace(stats.codecName))
            return NormalizeCodecName(stats.codecName);

        if (!string.IsNullOrWhiteSpace(_info?.codecDisplayrecv) &&
            !string.IsNullOrWhiteSpace(_info?.codecDisplaysend))
        {
            if (string.Equals(_info.codecDisplayrecv, _info.codecDisplaysend, StringComparison.OrdinalIgnoreCase))
                return _info.codecDisplayrecv;

            return string.Format(CultureInfo.CurrentCulture, "{0} {1} / {2} {3}", Text("ReceiveAbbreviation"),
                _info.codecDisplayrecv, Text("TransmitAbbreviation"), _info.codecDisplaysend);
        }

        if (!string.IsNullOrWhiteSpace(_info?.codecName))
            return _info.codecName;

        return "-";
    }

    /// <summary>
    /// Priority: the stats codec, then the info receive/send pair, then info.codecName. The pair
    /// collapses to one value when both formatted parts match case-insensitively. Otherwise it
    /// shows as receive and transmit abbreviations around a slash.
    /// </summary>
    private string FormatCodecWithRate(InteropCallStats stats)
    {
        if (!string.IsNullOrWhiteSpace(stats.codecName))
            return FormatCodecPart(stats.codecName, GetActiveStatsCodecRate(stats.codecName));

        if (!string.IsNullOrWhiteSpace(_info?.codecDisplayrecv) &&
            !string.IsNullOrWhiteSpace(_info?.codecDisplaysend))
        {
            var receive = FormatCodecPart(_info.codecDisplayrecv, _info.recvrate);
            var send = FormatCodecPart(_info.codecDisplaysend, _info.sendrate);

            if (string.Equals(receive, send, StringComparison.OrdinalIgnoreCase))
                return receive;

            return string.Format(CultureInfo.CurrentCulture, "{0} {1} / {2} {3}", Text("ReceiveAbbreviation"),
                receive, Text("TransmitAbbreviation"), send);
        }

        if (!string.IsNullOrWhiteSpace(_info?.codecName))
            return FormatCodecPart(_info.codecName, ParseCodecRate(_info.codecName));

        return "-";
    }

    /// <summary>
    /// The rate in the stats name wins. For example, "PCMU/8000" gives 8000. Otherwise the rate
    /// comes from the info receive codec, then the send codec, but only if the normalized names
    /// match and the rate is positive. If nothing matches, the result is 0.
    /// </summary>
    private int GetActiveStatsCodecRate(string codecName)
    {
        var statsRate = ParseCodecRate(codecName);

        if (statsRate > 0)
            return statsRate;

        var normalizedStatsName = NormalizeCodecName(codecName);

        if (string.Equals(NormalizeCodecName(_info?.codecDisplayrecv), normalizedStatsName,
                StringComparison.OrdinalIgnoreCase) && _info?.recvrate > 0)
        {
            return _info.recvrate;
        }

        if (string.Equals(NormalizeCodecName(_info?.codecDisplaysend), normalizedStatsName,
                StringComparison.OrdinalIgnoreCase) && _info?.sendrate > 0)
        {
            return _info.sendrate;
        }

        return 0;
    }

    private string FormatCodecPart(string codec, int rate)
    {
        var normalized = NormalizeCodecName(codec);

        if (string.IsNullOrWhiteSpace(normalized))
            return "-";

        if (rate <= 0)
            rate = ParseCodecRate(codec);

        if (rate <= 0)
            return normalized;

        return string.Format(CultureInfo.CurrentCulture, "{0} @{1}", normalized, FormatKilohertz(rate));
    }

    /// <summary>
    /// Text after the first slash is dropped only when the slash is not at index 0. Known aliases
    /// map to one spelling, so "pcmu/8000" becomes "G711U". Unknown names come back trimmed with
    /// their case unchanged.
    /// </summary>
    private static string NormalizeCodecName(string? codec)
    {
        if (string.IsNullOrWhiteSpace(codec))
            return string.Empty;

        var normalized = codec.Trim();
        var slashIndex = normalized.IndexOf('/');

        if (slashIndex > 0)
            normalized = normalized[..slashIndex];

        return normalized.ToUpperInvariant() switch
        {
            "PCMU" or "G711U" or "G.711U" => "G711U",
            "PCMA" or "G711A" or "G.711A" => "G711A",
            "G722" or "G.722" => "G722",
            "ILBC" => "iLBC",
            "GSM" => "GSM",
            "G729" or "G.729" => "G729",
            "OPUS" => "Opus",
            _ => normalized
        };
    }

    /// <summary>
    /// Reads the integer after the first slash using invariant culture. "PCMU/8000" gives 8000. No
    /// slash, or a part that does not parse, gives 0.
    /// </summary>
    private static int ParseCodecRate(string? codec)
    {
        if (string.IsNullOrWhiteSpace(codec))
            return 0;

        var parts = codec.Split('/');

        return parts.Length > 1 &&
               int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var rate)
            ? rate
            : 0;
    }

    /// <summary>
    /// For example, 8000 becomes "8" and 44100 becomes "44.1", each followed by the localized
    /// kilohertz abbreviation.
    /// </summary>
    private string FormatKilohertz(int rate)
    {
        var kHz = rate / 1000.0;
        return string.Format(CultureInfo.CurrentCulture, "{0:0.#}{1}", kHz, Text("KilohertzAbbreviation"));
    }

    private static string FormatLoss(long lost, long received)
    {
        var total = lost + received;

        if (total <= 0)
            return "0%";

        var percentage = lost * 100.0 / total;
        return $"{percentage:0.#}%";
    }

    /// <summary>
    /// Uses decimal scaling. For example, 999 gives "999", 1500 gives "1.5K" and 2345678 gives
    /// "2.3M". The decimal separator follows the current culture.
    /// </summary>
    private static string FormatCount(long value) =>
        value switch
        {
            >= 1000000 => string.Format(CultureInfo.CurrentCulture, "{0:0.#}M", value / 1000000.0),
            >= 1000 => string.Format(CultureInfo.CurrentCulture, "{0:0.#}K", value / 1000.0),
            _ => value.ToString("0", CultureInfo.CurrentCulture)
        };

    /// <summary>
    /// Uses binary scaling. For example, 1536 gives 1.5 with the kilobyte abbreviation, and 1048576
    /// gives 1 with the megabyte abbreviation.
    /// </summary>
    private string FormatSize(long bytes) =>
        bytes switch
        {
            >= 1024L * 1024L => string.Format(CultureInfo.CurrentCulture, "{0:0.#}{1}",
                bytes / 1024.0 / 1024.0, Text("MegabyteAbbreviation")),
            >= 1024L => string.Format(CultureInfo.CurrentCulture, "{0:0.#}{1}", bytes / 1024.0,
                Text("KilobyteAbbreviation")),
            _ => string.Format(CultureInfo.CurrentCulture, "{0}{1}", bytes, Text("ByteAbbreviation"))
        };

    /// <summary>
    /// Averages over the whole call time, not over the last tick. For example, 120000 bytes over 60
    /// seconds gives 120000 × 8 / 1000 / 60 = 16 kbps. Zero elapsed time gives "-" instead of
    /// dividing by zero.
    /// </summary>
    private string FormatThroughput(long bytes)
    {
        var seconds = GetElapsedSeconds();

        if (seconds <= 0)
            return "-";

        var kilobitsPerSecond = bytes * 8.0 / 1000.0 / seconds;
        return string.Format(CultureInfo.CurrentCulture, "{0:0.#}{1}", kilobitsPerSecond,
            Text("KilobitsPerSecondAbbreviation"));
    }

    /// <summary>
    /// The percentage is taken over count plus packets. For example, 5 lost with 95 received gives
    /// 5 / 100, shown as "5 (5.0%)". When both are zero the result is 0%.
    /// </summary>
    private static string FormatCountAndPercent(long count, long packets)
    {
        var total = count + packets;
        var percentage = total > 0 ? count * 100.0 / total : 0;
        return string.Format(CultureInfo.CurrentCulture, "{0} ({1:0.0}%)", FormatCount(count), percentage);
    }

    private string FormatJitter(int jitterMs) =>
        string.Format(CultureInfo.CurrentCulture, "{0:0.0}{1}", jitterMs, Text("MillisecondsAbbreviation"));

    private static string FormatSignalStrength(InteropCallStats stats)
    {
        if (stats.valid != 1)
            return "-";

        var totalPackets = stats.rxPackets + stats.rxLoss;
        var lossPercentage = totalPackets > 0 ? stats.rxLoss * 100.0 / totalPackets : 0;
        var quality = 100.0;
        quality -= lossPercentage * 4;
        quality -= Math.Max(0, stats.rxJitterMs - 20) * 1.5;
        quality -= Math.Max(0, stats.rttMs - 150) / 4.0;
        quality = Math.Clamp(quality, 0, 100);
        return $"{quality:0}%";
    }

    /// <summary>
    /// A missing resource returns the key itself, so an untranslated label still shows something
    /// readable.
    /// </summary>
    private string Text(string resourceKey) => _stringResource.GetString(resourceKey) ?? resourceKey;
}

/// <summary>
/// The rows are copied into a new collection when the section is built. Because BuildSections
/// replaces whole sections, each section stays fixed after construction.
/// </summary>
public class CallStatisticSection
{
    public CallStatisticSection(string title, params CallStatisticRow[] rows)
    {
        Title = title;
        Rows = new ObservableCollection<CallStatisticRow>(rows);
    }

    public string Title { get; }
    public ObservableCollection<CallStatisticRow> Rows { get; }
}

/// <summary>
/// A label/value pair that is never changed after construction. Updates arrive as new row objects
/// on the next rebuild.
/// </summary>
public class CallStatisticRow
{
    public CallStatisticRow(string label, string value)
    {
        Label = label;
        Value = value;
    }

    public string Label { get; }
    public string Value { get; }
}
