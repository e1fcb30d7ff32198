/*
 * Shows Windows toast notifications for incoming calls and messages, and turns the user's button
 * clicks back into call or message actions. The needed services come from the Prism container at
 * construction. The first stored preferences record decides whether each kind of toast is shown.
 * Each call-toast button carries the call id and an action argument; on activation those arguments
 * are parsed and HandleToastArgs dispatches to answering, declining, replying or dismissing. The
 * last message passed in is kept so that a reply can be sent against it.
 */
using Prism.Events;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Reflection;
using System.Linq;
using System.IO;
using Microsoft.Extensions.Logging;

namespace welvorix.avalonia;

using Microsoft.Toolkit.Uwp.Notifications;
using Prism.Ioc;

public class ToastNotificationService : IToastNotificationService
{
    private IBackgroundService? _backgroundService;
    private ICallControl? _callcontrol;
    private IEventAggregator? _ea;
    private ISettingsService _settingsService;
    private ILogger<ToastNotificationService>? _log;
    private IMessageUtility? _messageUtility;
    private IStringResource? _stringResource;
    /// <summary>
    /// Set on every call to ShowIncomingMessageToastNotification, even when message alerts are off,
    /// and passed by ref to SendMessage.
    /// </summary>
    private MessageSummary messageSummary;

    public Preferences? UserPreferences { get; set; }

    /// <summary>
    /// Dependencies are resolved through the static ContainerLocator, so the container must be
    /// built before this is constructed. If there are no preference records, UserPreferences is
    /// null and no toasts are shown.
    /// </summary>
    public ToastNotificationService()
    {
        var container = ContainerLocator.Container;
        _backgroundService = container.Resolve<IBackgroundService>();
        _settingsService = container.Resolve<ISettingsService>();
        _callcontrol = container.Resolve<ICallControl>();
        _messageUtility = container.Resolve<IMessageUtility>();
        _stringResource = container.Resolve<IStringResource>();
        _ea = container.Resolve<IEventAggregator>();
        _log = container.Resolve<ILogger<ToastNotificationService>>();
        UserPreferences = _settingsService.UserPreferences?.FirstOrDefault();
    }

    public void ShowIncomingCallToastNotification(CallDisplayInfo info)
    {
        // A null preferences record counts as alerts turned off.
        if (UserPreferences?.IncomingCallsAlerts ?? false)
        {
            _log.LogInformation("ShowIncomingCallToastNotification " + info.callId);

            // Button icons are looked up in an Images folder beside the executing assembly; if the
            // folder is null, the relative path is used as is.
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Uri answerUri = new Uri(String.Format("file:///{0}",
                                    Path.Combine(folder ?? string.Empty, "Images/answer.png")));

            _log.LogInformation("path to answer png " + Path.GetFullPath("Images/answer.png"));

            Uri videoUri = new Uri(String.Format("file:///{0}",
                                    Path.Combine(folder ?? string.Empty, "Images/video.png")));


            Uri declineUri = new Uri(String.Format("file:///{0}",
                                    Path.Combine(folder ?? string.Empty, "Images/decline.png")));

            string answerstr = _stringResource!.GetString("Answer");
            string declinestr = _stringResource!.GetString("Decline");
            string videostr = _stringResource!.GetString("Video");

            // Only the first element of callId goes into the toast argument, and HandleToastArgs
            // later parses that single value as an int.
            var toast = new ToastContentBuilder()
                   .AddArgument("callId", info.callId.First())
                   .AddText(info.calledPartyString)
                   .AddText(info.dialledNumber)
                   .AddButton(new ToastButton()
                            .SetContent(answerstr)
                            .AddArgument("action", "answer")
                            .SetImageUri(answerUri));

            // Buttons appear in the order Answer, Video, Decline, and Video is added only when the
            // call has video active.
            if (info.videoActive)
            {
                toast
                   .AddButton(new ToastButton()
                            .SetContent(videostr)
                            .AddArgument("action", "video")
                            .SetImageUri(videoUri));
            }

            toast
                   .AddButton(new ToastButton()
                            .SetContent(declinestr)
                            .AddArgument("action", "decline")
                            .SetImageUri(declineUri))
                            .Show();

            // Activation is raised for the whole app rather than for this toast alone, so the
            // handler reads the call id back from the toast arguments instead of from info.
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                ToastArguments args = ToastArguments.Parse(toastArgs.Argument);

                HandleToastArgs(args, toastArgs);
            };
        }
    }

    private void HandleToastArgs(ToastArguments args, ToastNotificationActivatedEventArgsCompat toastArgs)
    {
        // int.Parse throws if the callId argument is missing or not numeric, so the toast must
        // have been built with a numeric first callId.
        int callId = int.Parse(args["callId"]);

        switch (args["action"])
        {

            case "answer":
                AnswerCall(callId, false);
                break;
            // Answers the same call as "answer" does, but with the video flag set in the
            // AcceptCallEvent.
            case "video":
                AnswerCall(callId, true);
                break;
            case "decline":
                SendDeclineEvent(callId);
                break;
            case "reply":

                // Only the first user input value is used, and an empty string sends nothing.
                if (toastArgs.UserInput.Values.ToList()[0].ToString() is not null &&
                    toastArgs.UserInput.Values.ToList()[0].ToString() != "")
                {
                    string message = toastArgs.UserInput.Values.ToList()[0].ToString();
                    SendReplyMessage(message ?? string.Empty);
                }
                break;
            case "dismiss":
                DismissMessage();
                break;
        }
    }

    public void ShowIncomingMessageToastNotification(MessageSummary message)
    {
        // Stored before the alert check so that a later reply goes against this message.
        messageSummary = message;

        if (UserPreferences?.MessageAlerts ?? false)
        {
            _log.LogInformation("ShowIncomingMessageToastNotification " + message.Id);

            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            new ToastContentBuilder()
                .AddText(message.Name)
                .AddText(message.Text)
                .Show();

            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                ToastArguments args = ToastArguments.Parse(toastArgs.Argument);
            };
        }
    }

    private void SendDeclineEvent(int callId)
    {
        _log.LogInformation("ShowIncomingCallToastNotification::SendDeclineEvent " + callId);

        var ev = new DeclineCallEvent(callId);
        // Declining goes through the background service as a DeclineCallEvent, the counterpart of
        // the AcceptCallEvent sent by AnswerCall.
        _backgroundService.SendCallEvent(ev);
    }

    private void AnswerCall(int callId, bool video)
    {
        try
        {
            _log.LogInformation("ShowIncomingCallToastNotification::AnswerCall " + callId);

            var ev = new AcceptCallEvent(callId, video);
            _backgroundService.SendCallEvent(ev);
        }
        catch (Exception)
        {
        }
    }

    private void SendReplyMessage(string text)
    {
        try
        {
            _messageUtility.SendMessage(text, ref messageSummary);
        }
        catch (Exception )
        {
        }
    }

    private void DismissMessage()
    {
        // Removes toasts tagged "IncomingAlert" from the notification history.
        ToastNotificationManagerCompat.History.Remove("IncomingAlert");
    }

}
