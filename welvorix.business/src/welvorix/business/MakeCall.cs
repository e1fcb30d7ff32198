using System;
using System.IO;
using System.Linq; 
using System.Text.RegularExpressions;
using Prism.Events;
using Prism.Ioc;
using Microsoft.Extensions.Logging;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.business
{		
	/// <summary>
	/// Places outgoing calls after licence, permission and telecom checks, applying the active
	/// profile's dialling rules to the number.
	/// </summary>
	public class MakeCall : IMakeCall
	{
		ISettingsService _settings;
		IBackgroundService _backgroundservice;
		IRegistrationControl _regcontrol;
		IEventAggregator _ea;
		ICallControl _callcontrol;
		IPhoneNumberUtils _phoneNumberUtils;
		IStringResource _stringresource;
		IPermissions _permissions;
	INativeLogger _logger;
	IMainActivityProvider _activityProvider;
	IErrorMessageResource _errorResource;
	ICallKit _callkit;
		public MakeCall (ISettingsService settings,IBackgroundService backgroundservice,IEventAggregator ea,IErrorMessageResource errorResource,IRegistrationControl regcontrol,INativeLogger logger,IPhoneNumberUtils phoneNumberUtils,IStringResource stringresource,ICallKit callkit)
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
		/// Returns true only for a non-empty string of digits.
		/// </summary>
		public bool isNumeric (string sstring)
		{
			if(sstring == null || sstring.Length == 0)
				return false;

			int len = sstring.Length;
			for(int i=0; i < len; i++)
			{
				if(!char.IsDigit(sstring[i]))
					return false;
			}
			return true;
		}

		public void SetCallControl (ICallControl callControl)
		{
			_callcontrol = callControl;
		}

		public bool containsAlpha (string args)
		{
			if (args != null && Regex.IsMatch(args, "^.*[a-zA-Z].*$"))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns without dialling on licence or permission failure; other exceptions are logged
		/// and the call is not placed.
		/// </summary>
		public void DialNumber(string calledParty,string label,Guid contactId,string unstrippedNumber,bool transfer,bool video, CallCollection cc = null, string? uuid = null)
		{
			Config config = _settings.Config.FirstOrDefault();

		Preferences pref = _settings.UserPreferences.FirstOrDefault();

		// Only blocks when the licence is explicitly false; a missing preferences row lets the
		// call through.
		if (config?.sessioncloud == true && pref?.licensed == false) {
			_ea.GetEvent<ShowLicenseError>().Publish("");
			return;
		}

			// Check permissions before making the call
			if (OperatingSystem.IsAndroid()) {
				IContainerProvider container;
				container = ContainerLocator.Container;
      	// Resolved on each call from the container because these are not constructor dependencies.
      	_permissions = container.Resolve<IPermissions>();
      	_activityProvider = container.Resolve<IMainActivityProvider>();

        if (!_permissions.GetMicPermissonStatus()) {
            string? micDescription = _stringresource.GetString("MicDescription");
            _activityProvider.ShowDialog(micDescription ?? "Microphone permission required");
            _permissions.ShowPermissionsSettings();
            return;
        }

        if (video && !_permissions.GetCameraPermissonStatus()) {
            string? cameraDescription = _stringresource.GetString("CameraDescription");
            _activityProvider.ShowDialog(cameraDescription ?? "Camera permission required");
            _permissions.ShowPermissionsSettings();
            return;
        }
			}

			// check the telecom account is enabled when the system call UI is used
			if (OperatingSystem.IsAndroid()) {
			   if (pref?.TelecomMode == "SystemUI") {
		     	 _callkit.CheckAccountEnabled();
					}
    	}

			string number;
			number = "";
			try {
			        // Numbers with letters are kept as typed because stripping would remove the
			        // letters.
			        if (_phoneNumberUtils.containsAlpha(unstrippedNumber ?? string.Empty)) {
				       // We need to keep the original number as the strip routine will remove the characters in the alpha num
				       // string and it is better to leave alpha chars in when that is the case
				       number = unstrippedNumber;
			       } else {
			               number = _phoneNumberUtils.StripNumberDiallableCharsOnly(unstrippedNumber ?? string.Empty);
			       }
			    } 
			catch(Exception e) {
				number = unstrippedNumber;
			}
			
			try {
				bool matchFound = false;
				Profile pf = _settings.ActiveProfile();
					// Only the first matching rule is applied, in list order.
					foreach (var item in pf.DialRules) {
						if (!matchFound) {
							String pattern = item.MatchPattern;
				  		pattern = pattern.Replace("+", "\\+");
			 				pattern = pattern.Replace("*","\\*");
			 				// Each 'x' matches one digit, '+', '#' or '*', e.g. rule "9xxx"
			 				// matches "9123" but not "91234".
			 				pattern = pattern.Replace("x","[0-9+#*]");		/* x is wildcard 0-9 regexp */

			 				if(pattern.Contains("?")) 
							{						/* if using variable lenth match we need to */
								// A '?' makes the match prefix-only and stands for any rest,
								// e.g. "9x?" matches any number of two or more starting with 9.
								pattern = pattern.Replace("?",".*");	/* match from start */
								pattern = "^"+pattern;
							}
							else
							{
			 					pattern = "^"+pattern+"$";				/* use ^ and $ for match */
							}
			   				Regex ptrn = new Regex(pattern);

							var mc = ptrn.Matches(number ?? string.Empty);
							if (mc.Count != 0) {
								matchFound = true;
								if (item.PrefixRemove != "") {
									string valueToRemove = item.PrefixRemove;
									// The prefix is cut only when the number starts with it.
									if (number.StartsWith(valueToRemove)) {
										number = number.Substring(valueToRemove.Length);
									}
					
									if (item.PrefixAdd != "") {
										var valueToAdd = item.PrefixAdd;
										if (valueToAdd != null)
											number = valueToAdd + number;
						   		}	
								}
								else {
									if (item.PrefixAdd != "") {
										var valueToAdd = item.PrefixAdd;
										if (valueToAdd != null)
											number = valueToAdd + number;
						   		}
								}
							}					
						}
					}
			        Random r = new Random();
			        // Call ids are random in 0 to 999999998 and are not checked for collisions.
			        int callId = r.Next(999999999);

				_callcontrol.SetSpeakerOn(false);			// turn off speaker mode by default -  device doesn't appear to handle
				// bluetooth headsets well by default

	      var cid = new CallDisplayInfo();
        cid.dialledNumber = number;
        cid.callId.Add(callId); 

        cid.contactId = contactId;
        cid.callDirection = CallType.OUTGOING;

				cid.profileId = pf?.ProfileId ?? 0;
				cid.accountName = pf?.AccountName;
				cid.useThisProfile = false;
				cid.username = pf?.Username;

        cid.state = CallDisplayState.CALLING;
        cid.stateString = _stringresource.GetString("Calling") ?? "Calling";
      	cid.endCallState = _stringresource.GetString("cancelled") ?? "cancelled";

        cid.startDate = DateTime.Now;
        
				cid.videoActive = false;  

				if (pf?.EnableSipVideo == true) {	// check against current profile settings
					cid.videoEnabled = true;
					cid.offerVideo = video;		// local cid.video state/stream active
					cid.sendingVideo = video;

					if (video && pf.AutoSpeakerOn)
						cid.autoSpeaker = true;		// auto speaker
					else
						cid.autoSpeaker = false;
				}   
				else {
					cid.videoEnabled = false;
					cid.offerVideo = false;      
					cid.sendingVideo = false;
					cid.autoSpeaker = false;
				}

				if (cid.calledPartyString == null || cid.calledPartyString == "") 
					cid.calledPartyString = cid.dialledNumber;
	
				// The native call resource must exist before the outgoing call event is sent.
				_callcontrol.NewCallResource(callId,cid,cc,_logger);	// create native endpoint
				
				OutgoingCall oc = new OutgoingCall(cid.dialledNumber ?? string.Empty,callId);
				_backgroundservice.SendCallEvent(oc);		// make the call
			} 
			catch(Exception e) {
				try {
					string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
					// Exceptions are also appended to a file in the documents folder; failures
					// writing it are ignored.
					string logPath = Path.Combine(docsPath, "outbound_debug.log");
					File.AppendAllText(logPath, $"{DateTime.Now:HH:mm:ss.fff} [MakeCall.DialNumber] EXCEPTION {e.GetType().Name}: {e.Message}\n{e.StackTrace}\n");
				} catch { }
				if (_logger != null) {
					_logger.LogInfo($"MakeCall.DialNumber EXCEPTION: {e.GetType().Name}: {e.Message}");
					_logger.LogInfo($"MakeCall.DialNumber StackTrace: {e.StackTrace}");
				}
			} 
		}   
	}
}
