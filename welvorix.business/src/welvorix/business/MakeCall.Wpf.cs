/*
 * Places or transfers an outgoing call and times call recordings. DialNumber checks the licence,
 * then Android microphone and camera permissions, then the active profile's registration. It
 * cleans up the number and rewrites it with the first matching dial rule. It then either sends a
 * transfer event for the current call, or builds a CallDisplayInfo, registers it with the call
 * control under a random id and sends an OutgoingCall event to the background service. The call
 * control is not injected, so SetCallControl must be called before DialNumber reaches the transfer
 * or call-creation step.
 */
using System;
using System.Linq;
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;

using Prism.Events;
using Prism.Ioc;

namespace WelvoRix.Business
{
    public class MakeCall : IMakeCall
    {

        private ISettingsService _settings;
        private IBackgroundService _backgroundservice;
        private IRegistrationControl _regcontrol;
        private IEventAggregator _ea;
        /// <summary>
        /// The constructor does not set this; it is assigned only through SetCallControl.
        /// </summary>
        private ICallControl _callcontrol;
        private IPhoneNumberUtils _phoneNumberUtils;
        private IStringResource _stringresource;
        /// <summary>
        /// This and _activityProvider are set only inside DialNumber on Android, resolved from the
        /// Prism container rather than injected.
        /// </summary>
        private IPermissions _permissions;
        private INativeLogger _logger;
        private IMainActivityProvider _activityProvider;
        private IErrorMessageResource _errorResource;
        private ICallKit _callkit;
        public MakeCall(ISettingsService settings, IBackgroundService backgroundservice, IEventAggregator ea,  IErrorMessageResource errorResource, IRegistrationControl regcontrol, 
             INativeLogger logger, IPhoneNumberUtils phoneNumberUtils, IStringResource stringresource, ICallKit callkit)
        {
            _settings = settings;
            _backgroundservice = backgroundservice;
            _regcontrol = regcontrol;
            _phoneNumberUtils = phoneNumberUtils;
            _stringresource = stringresource;
            _callkit = callkit;
            _logger = logger;
            _ea = ea;
            _errorResource = errorResource;
        }

        /// <summary>
        /// Returns false for null or empty input. Otherwise it returns true only when every
        /// character passes char.IsDigit, which also accepts other Unicode decimal digits, so a
        /// number with '+' or a space gives false.
        /// </summary>
        public bool isNumeric(string sstring)
        {
            if (sstring == null) return false;
            if (sstring.Length == 0) return false;
            return sstring.All(char.IsDigit);
        }


        public void SetCallControl(ICallControl callControl)
        {
            _callcontrol = callControl;
        }

        public bool containsAlpha(string args)
        {
            if (args == @"^.*[a-zA-Z].*$")
                return true;
            return false;
        }


        public async void DialNumber(string calledParty, string label, Guid contactId, string unstrippedNumber, Boolean transfer, Boolean video, CallCollection cc, string uuid)
        {
            Config config = _settings.Config.FirstOrDefault();
            Preferences preferences = _settings.UserPreferences.FirstOrDefault();

            // Session-cloud configurations need a licensed user. The error event carries an empty
            // payload, and no call is placed.
            if (config.sessioncloud && !preferences.licensed)
            {
                _ea.GetEvent<ShowLicenseError>().Publish("");
                return;
            }

            if (OperatingSystem.IsAndroid())
            {
                // check permissions
                var containerprovider = ContainerLocator.Container;
                _permissions = containerprovider.Resolve<IPermissions>();
                _activityProvider = containerprovider.Resolve<IMainActivityProvider>();

                // The microphone is checked first, and the camera only for video calls. Either
                // failure shows the description, opens the permission settings and returns without
                // dialing.
                if (!_permissions.GetMicPermissonStatus())
                {
                    String description = _stringresource.GetString("MicDescription");
                    _activityProvider.ShowDialog(description);
                    _permissions.ShowPermissionsSettings();
                    return;
                }
                else if (video && !_permissions.GetCameraPermissonStatus())
                {
                    String description = _stringresource.GetString("CameraDescription");
                    _activityProvider.ShowDialog(description);
                    _permissions.ShowPermissionsSettings();
                    return;
                }
            }

            // In SystemUI telecom mode the phone account is checked, but dialing goes on whatever
            // the outcome.
            if (OperatingSystem.IsAndroid () && preferences.TelecomMode == "SystemUI" )
            {
                _callkit.CheckAccountEnabled();
            }

            string newText = "";
            try
            {
                // Numbers containing letters are kept as typed, and others are reduced to
                // diallable characters. If the utility throws, the unstripped text is used.
                if (_phoneNumberUtils.containsAlpha(unstrippedNumber))
                {
                    newText = unstrippedNumber;
                }
                else
                {
                    newText = _phoneNumberUtils.StripNumberDiallableCharsOnly(unstrippedNumber);
                }
            }
            catch (Exception e)
            {
                newText = unstrippedNumber;
            }

            try
            {
                Boolean found = false;
                Profile profile = _settings.ActiveProfile();

                
                // The first entry for the active profile is used. A missing entry or a null
                // DisplayState skips the account check.
                AccountInfo info = _regcontrol.DisplayState?.FirstOrDefault(x => x.profileId == profile.ProfileId);

                if (info != null)
                {
                    // When the profile has an entry but it is not REGISTERED, an error message is
                    // published and no call is placed.
                    if (info.state != RegistrationDisplayState.REGISTERED)
                    {
                        string message = _errorResource.GetString("AccountInactiveError");
                        _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(message);
                        return;
                    }

                }


                // Rules are tried in list order, and only the first match rewrites the number; the
                // found flag skips every later rule.
                foreach (DialRule rule in profile.DialRules)
                {
                    if (found == false)
                    {
                        // MatchPattern becomes a regex: + and * are escaped to literals, and x
                        // matches one digit or one of +, # and *. Other characters pass into the
                        // regex unchanged. Because * is escaped before ? is replaced, the .*
                        // inserted for ? stays unescaped.
                        string Rule = rule.MatchPattern;
                        Rule = Rule.Replace("+", "\\+");
                        Rule = Rule.Replace("*", "\\*");
                        Rule = Rule.Replace("x", "[0-9+#*]");

                        string pattern = null;
                        if (Rule.Contains("?"))
                        {
                            // A pattern containing ? is matched as a prefix with no end anchor.
                            // For example, "0?" becomes ^0.*, which matches any number starting with 0.
                            Rule = Rule.Replace("?", ".*");
                            pattern = "^" + Rule;
                        }
                        else
                        {
                            // Without ? the whole number must match. For example, 9xxx becomes
                            // ^9[0-9+#*][0-9+#*][0-9+#*]$, which matches 9123 but not 91234.
                            pattern = "^" + Rule + "$";
                        }

                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
                        int matchcount = regex.Matches(newText).Count;
                        if (matchcount > 0)
                        {
                            found = true;
                            //contains a "-", remove the specified substring
                            if (rule.PrefixRemove != "")
                            {
                                string pre = rule.PrefixRemove;
                                // The prefix is removed only when the number starts with it.
                                if (newText.StartsWith(pre))
                                {
                                    newText = newText.Substring(pre.Length);
                                }
                                //contains a "+" specified, add the specified string
                                if (rule.PrefixAdd != "")
                                {
                                    string add2 = rule.PrefixAdd;
                                    newText = add2 + newText;
                                }
                            }
                            else
                            {
                                if (rule.PrefixAdd != "")
                                {
                                    string add2 = rule.PrefixAdd;
                                    newText = add2 + newText;
                                }
                            }
                        }
                    }
                }

                // A blind transfer hands the current call to the number instead of placing a new
                // call.
                if (transfer)
                {
                    // The transfer uses the rewritten number and the current call's id, and no
                    // CallDisplayInfo is created.
                    _backgroundservice.SendCallEvent(new WelvoRix.Core.Events.TransferCall(newText, _callcontrol.GetCurrentCallId(), false, 0));
                    return;
                }

                //generate a 9 digit random callid
                Random random = new();
                // Next with this upper bound returns 0 to 999,999,998.
                int callid = random.Next(999999999);

                // The speaker is switched off before each new outgoing call; autoSpeaker below
                // only stores the profile setting on the record.
                _callcontrol.SetSpeakerOn(false);
                //build the call log display info
                CallDisplayInfo info2 = new CallDisplayInfo();
                info2.dialledNumber = newText;
                info2.callId.Add(callid);
                info2.contactId = contactId;
                info2.callDirection = CallType.OUTGOING;
                info2.profileId = profile.ProfileId;
                info2.accountName = profile.AccountName;
                info2.useThisProfile = false;
                info2.username = profile.Username;
                info2.state = CallDisplayState.CALLING;
                info2.stateString = _stringresource.GetString("Calling");
                info2.endCallState = _stringresource.GetString("cancelled");
                info2.startDate = DateTime.Now;

                // videoActive starts false, and CallTimer reads it to decide whether to publish
                // video statistics.
                info2.videoActive = false;
                // With SIP video enabled on the profile, offerVideo follows the caller's video
                // flag, while sendingVideo and autoSpeaker follow the profile. Otherwise all four
                // video fields are false.
                if (profile.EnableSipVideo)
                {
                    info2.videoEnabled = true;
                    info2.offerVideo = video;
                     if ( profile.AutoSendVideo )
                    {
                        info2.sendingVideo = true;
                    }
                    else
                    {
                        info2.sendingVideo = false;
                    }

                    if (profile.AutoSpeakerOn)
                    {
                        info2.autoSpeaker = true;
                    }
                    else
                    {
                        info2.autoSpeaker = false;
                    }
                }
                else
                {
                    info2.videoEnabled = false;
                    info2.offerVideo = false;
                    info2.sendingVideo = false;
                    info2.autoSpeaker = false;
                }
                if ((info2.calledPartyString == null ) || (info2.calledPartyString == ""))
                {
                    // If no called-party text is set, the dialled number is used instead.
                    info2.calledPartyString = info2.dialledNumber;
                }

                // The record is registered under callid before the OutgoingCall event is sent, so
                // the id in the event already has a display entry.
                _callcontrol.NewCallResource(callid, info2, cc, _logger);
                  
                // sent an event to trigger the action of sending the text to the engine
                WelvoRix.Core.Events.OutgoingCall msg = new WelvoRix.Core.Events.OutgoingCall(info2.dialledNumber, callid);
                _backgroundservice.SendCallEvent(msg);

            }
            catch (Exception e)
            {
            }
        }
  
    }

    /// <summary>
    /// Tracks how long a call has been recorded, using the record fields of the call's
    /// CallDisplayInfo and publishing RecordCallTimerNotification each second. Like CallTimer, it
    /// arms its timer again after each tick.
    /// </summary>
    public class RecordTimer : CallBaseTimer
    {
        private ICallControl _callControl;
        private IEventAggregator _ea;
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

        public RecordTimer(ICallControl callControl, IEventAggregator ea, int callId)
        {
            _callControl = callControl;
            _ea = ea;
            _Timer = new System.Threading.Timer(c => TimerElapsed(new RecordCallTimerData(callId, null)), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);
        }

  
        private void TimerElapsed(object state)
        {
            try
            {
                RecordCallTimerData data = (RecordCallTimerData)state;
                CallDisplayInfo recordcall = null;

                recordcall = _callControl.CallDisplayList.FindItem(data._callId);

                // recordCount carries the seconds and rolls over at 60 into recordMinutes, which
                // roll over into recordHours at 60.
                recordcall.recordCount = recordcall.recordCount + 1;
                if (recordcall.recordCount == 60)
                {
                    recordcall.recordMinutes = recordcall.recordMinutes + 1;
                    recordcall.recordCount = 0;
                }
                if (recordcall.recordMinutes == 60)
                {
                    recordcall.recordHours = recordcall.recordHours + 1;
                    recordcall.recordMinutes = 0;
                }
                recordcall.recordSeconds = recordcall.recordCount;
                _ea.GetEvent<RecordCallTimerNotification>().Publish(recordcall);
                // Re-arming after publishing keeps to one tick at a time, and an exception earlier
                // in the tick leaves the timer stopped.
                _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);
            }
            catch (Exception e)
            {
            }

        }
      
    }
}
