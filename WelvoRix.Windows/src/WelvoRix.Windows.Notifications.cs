using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Windows.UI.Notifications;
using Prism.Events;
using System.IO;
using Microsoft.Extensions.Logging;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using WelvoRix.Services;
using Microsoft.AspNetCore.WebUtilities;

namespace WelvoRix.Windows
{
    #region TOASTNOTIFICATION SERVICE
    /// <summary>
    /// Shows Windows toasts for incoming calls and messages, and turns their buttons into call and
    /// message actions.
    /// </summary>
    public class ToastNotificationService : IToastNotificationService
    {
        #region PRIVATE VARS
        private IBackgroundService _backgroundService = null;
        private ICallControl _callcontrol = null;
        private IEventAggregator _ea = null;
        private ISettingsService _settingsService = null;
        private ILogger<ToastNotificationService> _log = null;
        private IMessageUtility _messageUtility = null;
        #endregion

        #region PUBLIC VARS
        public Preferences UserPreferences { get; set; }
        #endregion

        #region PRIVATE VARS
        /// <summary>
        /// Only the latest toast is kept here. Each new toast replaces it.
        /// </summary>
        ToastNotification _toastNotification = null;
        MessageSummary messageSummary;
        #endregion

        #region CTOR
        public ToastNotificationService(IBackgroundService backgroundService, ISettingsService settingsService, IMessageUtility messageUtility, ICallControl callcontrol, IEventAggregator ea, ILogger<ToastNotificationService> log)
        {
            _settingsService = settingsService;
            _backgroundService = backgroundService;
            _callcontrol = callcontrol;
            _messageUtility = messageUtility;
            _ea = ea;
            _log = log;
            // Preferences are read once, here. If the list is empty this is null, and both Show
            // methods then throw on the alerts check.
            UserPreferences = settingsService.UserPreferences.FirstOrDefault();
        }
        #endregion

        #region PUBLIC METHODS
        public void ShowIncomingCallToastNotification(CallDisplayInfo info)
        {
            if (UserPreferences.IncomingCallsAlerts)
            {
                _log.LogInformation("ShowIncomingCallToastNotification " + info.callId.ToString());

                string titleText = "Incoming Call";

                string avatarPath = string.Format("file:///{0}", Path.GetFullPath("callnotify.png")); ;

                // The launch and button arguments are query strings such as
                // "action=answer&callId=7". "&amp;" becomes "&" once the XML is parsed, and
                // HandleToastActivationEvent reads these two keys.
                string toastXmlString = string.Format(@"<toast launch='action=answer&amp;callId={0}'>
                       <visual>
                    <binding template='ToastGeneric'>
                       <image  placement = 'appLogoOverride' src ='ms-appx:///Images/callnotify.png'  />
                        <text>{1}</text>
                        <text>{2}</text>
                       <text>{3}</text>
                    </binding>
                </visual>
                <actions>
                    <action imageUri='ms-appx:///Images/answer.png' content='Answer' activationType='foreground' arguments='action=answer&amp;callId={4}'/>
                    <action imageUri='ms-appx:///Images/decline.png' content='Decline' activationType='foreground' arguments='action=decline&amp;callId={5}'/>
                </actions>
            </toast>", info.callId, titleText, info.calledPartyString, info.dialledNumber, info.callId, info.callId);


                var xDoc = new global::Windows.Data.Xml.Dom.XmlDocument();
                xDoc.LoadXml(toastXmlString);


                _toastNotification = new ToastNotification(xDoc);
                // Call and message toasts share this tag, so removing by tag affects whichever one
                // is in history. The toast expires from the notification list after three minutes.
                _toastNotification.Tag = "IncomingAlert";
                _toastNotification.ExpirationTime = DateTime.Now.AddMinutes(3);


                // create the toast and attach event listeners
                ToastNotificationManager.CreateToastNotifier().Show(_toastNotification);

                _toastNotification.Activated += HandleToastActivationEvent;
            }
        }
        public void ShowIncomingMessageToastNotification(MessageSummary message)
        {
            // This is stored before the alert check, so a reply goes to the last message received,
            // even one shown while alerts were off.
            messageSummary = message;
            if (UserPreferences.MessageAlerts)
            {
                _log.LogInformation("ShowIncomingMessageToastNotification " + message.Id.ToString());
                string titleText = "Incoming Message";

                string avatarPath = string.Format("file:///{0}", Path.GetFullPath("email.png")); ;

                string toastXmlString = string.Format(@"<toast launch='action=reply&amp;callId={0}'>
                       <visual>
                    <binding template='ToastGeneric'>
                       <image  placement = 'appLogoOverride' src ='ms-appx:///Images/email.png'  />
                        <text>{1}</text>
                        <text>{2}</text>
                       <text>{3}</text>
                    </binding>
                </visual>
                <actions>
 <input id='textBox' type='text' placeHolderContent='Enter Reply' />
                    <action  content='Send' activationType='foreground' arguments='action=reply&amp;callId={4}'/>
                    <action  content='Dismiss' activationType='foreground' arguments='action=dismiss&amp;callId={5}'/>
                </actions>
            </toast>", message.Id, titleText, message.Name, message.Text, message.Id, message.Id);


                var xDoc = new global::Windows.Data.Xml.Dom.XmlDocument();
                xDoc.LoadXml(toastXmlString);


                _toastNotification = new ToastNotification(xDoc);
                _toastNotification.Tag = "IncomingAlert";
                _toastNotification.ExpirationTime = DateTime.Now.AddMinutes(3);


                // create the toast and attach event listeners
                ToastNotificationManager.CreateToastNotifier().Show(_toastNotification);

                _toastNotification.Activated += HandleToastActivationEvent;
            }
        }
        #endregion

        #region PRIVATE METHODS
        private void HandleToastActivationEvent(ToastNotification toast, object sender)
        {
            if (sender is global::Windows.UI.Notifications.ToastActivatedEventArgs)
            {
                var args = sender as global::Windows.UI.Notifications.ToastActivatedEventArgs;
                // For example, "action=decline&callId=7" gives action "decline" and callId "7". A
                // missing key gives null, and an unknown action does nothing.
                var qscollection = QueryHelpers.ParseQuery(args.Arguments);
                var callId = (string)qscollection["callId"];
                var action = (string)qscollection["action"];

                switch (action)
                {
                    case "answer":
                        AnswerCall();
                        break;

                    case "decline":
                        SendDeclineEvent();
                        break;
                    case "reply":
                        {
                            // The first user input is the reply text box. Empty text sends
                            // nothing.
                            var val = args.UserInput.Values.ToList()[0].ToString();
                            if (val != null && val != "")
                            {
                                SendReplyMessage(val);
                            }
                        }
                        break;
                    case "dismiss":
                        DismissMessage();
                        break;

                    default:
                        break;
                }
            }

        }

        void SendDeclineEvent()
        {
            // Acts on the call that call control reports as current, not on the id carried by the
            // toast.
            int callId = _callcontrol.GetCurrentCallId();
            CallDisplayInfo info = _callcontrol.CallDisplayList.FindItem(callId);


            _log.LogInformation("ShowIncomingCallToastNotification::SendDeclineEvent " + callId.ToString());
            // The notification is published about 10 ms later on a thread-pool thread, after the
            // decline below has normally been sent. Subscribers run on that thread unless they
            // asked for the UI thread.
            Task.Run(async () => {

                await Task.Delay(10);
                _ea.GetEvent<DeclineCallNotification>().Publish(info);
            }); 

            var eventData = new DeclineCallEvent(callId);
            _backgroundService.SendCallEvent(eventData);

        }
        void AnswerCall()
        {
            try
            {
                // The call screen is shown before the accept is sent. Any exception is swallowed
                // without logging, so a failed answer is silent.
                int callId = _callcontrol.GetCurrentCallId(); // app logic to get call id
                _log.LogInformation("ShowIncomingCallToastNotification::AnswerCall " + callId.ToString());
                CallDisplayInfo info = _callcontrol.CallDisplayList.FindItem(callId);
                _ea.GetEvent<ShowCallScreenNotification>().Publish(info);

                var eventData = new AcceptCallEvent(callId, false);
                _backgroundService.SendCallEvent(eventData);
            }
            catch(Exception)
            {
            }
        }

        void SendReplyMessage(string text)
        {
           
            try
            {
                // Passed by ref, so SendMessage can replace the stored summary that later replies
                // use.
                _messageUtility.SendMessage(text, ref messageSummary);
            }
            catch(Exception)
            {
            }
        }

        void DismissMessage()
        {
            // Removes by tag from history only, which covers whichever call or message toast holds
            // "IncomingAlert".
            ToastNotificationManager.History.Remove("IncomingAlert");
        }

        #endregion
    }
    #endregion
}
