/*
 * Decides whether a call-control button is shown from two bound values, the call state and the
 * collection of current calls, plus the button name given as the parameter. Convert first waits
 * until no value is unset. It then follows the same six state groups as the enabled converter,
 * each with its own switch from name to true or false. A few names look beyond the state:
 * AnswerVideoButton and VideoButton read the first call's video flags, while AnswerVideoButton and
 * RecordButton resolve ISettingsService from the Prism container to read the active profile or the
 * first config entry. A first value that is not a state, or a state outside the groups, gives
 * DoNothing.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Utilities;
using DynamicData;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static welvorix.core.CallDisplayState;

namespace welvorix.avalonia
{
    /// <summary>
    /// Decides whether a call-control button is visible. values[0] is the call state and values[1]
    /// is the collection of call display info; the button name comes from the parameter, as in
    /// SingleCallStateEnabledConverter. The two tables differ, so a change to one is not carried
    /// into the other.
    /// </summary>
    public class SingleCallStateVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// No fields are kept, so each result depends only on the bound values, the parameter and
        /// whatever the settings service returns at that moment.
        /// </summary>
        public object?  Convert(IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // While any bound value is still unset, return DoNothing so the buttons do not flicker
            // to a default before the bindings resolve.
            if (values.Any(x => x is UnsetValueType))
                return BindingOperations.DoNothing;

            // The code reads values[0] and values[1] by index, so the binding must always supply
            // at least two values. A non-state first value yields DoNothing.
            if (values[0] is core.CallDisplayState state)
            {
                // As in the enabled converter, a missing or non-string parameter becomes null and
                // reaches default, which hides the button.
                string? str = parameter as string;
                // It is declared null up front so the video cases can test it whether or not the
                // second value carried any calls.
                CallDisplayInfo? info = null;

                // Only the first call in the collection is used for the video checks. If the
                // second value is not that collection type, or the collection is empty, info stays
                // null and those checks return false.
                if (values[1] is ObservableCollection<CallDisplayInfo> collection)
                {
                    // Only the collection's current first item is read. The collection's order
                    // therefore decides which call drives the video checks when several are
                    // present.
                    info = collection.FirstOrDefault();
                }

                // Branches are tested in order and each returns from its switch, so only the first
                // matching state group is used.
                if (state == core.CallDisplayState.REFERRING)
                {
                    // Names match with exact, case-sensitive equality. TransferNowButton is listed
                    // in no branch here, so it is hidden in every handled state even where the
                    // enabled converter has a case for it.
                    switch (str)
                    {
                        case "OptionButtons":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "AnswerCallButton":
                            return true;
                        case "SwapButton":
                            return false;
                        // While referring, ForwardButton and HoldButton are shown along with
                        // AnswerCallButton. The enabled converter gives false for HoldButton in
                        // this state, so if both are bound to the same button it is visible but
                        // disabled.
                        case "ForwardButton":
                            return true;
                        case "HoldButton":
                            return true;
                        case "AddCallButton":
                            return false;
                        case "ResumeButton":
                            return false;
                        case "MuteButton":
                            return false;
                        case "MoreButton":
                            return false;
                        case "VideoButton":
                            return false;
                        case "TransferButton":
                            return false;
                        // Shown only when the first call has video active and the active profile
                        // enables SIP video. A null info or null profile hides it.
                        case "AnswerVideoButton":
                            {
                                // Resolved through the Prism container on every conversion, so it
                                // follows profile changes without a rebind. It relies on the
                                // container being initialised before the first binding evaluates.
                                var profile = Prism.Ioc.ContainerLocator.Container.Resolve<ISettingsService>().ActiveProfile();

                                Console.WriteLine($"AnswerVideoButton: info.videoActive={info?.videoActive} profile.EnableSipVideo={profile?.EnableSipVideo}");
                                // The nullable comparisons make any null count as false. For
                                // example, videoActive true with EnableSipVideo null gives false,
                                // and only videoActive true with EnableSipVideo true gives true.
                                if (info != null && info.videoActive == true && profile?.EnableSipVideo == true)
                                    return true;
                                else return false;
                            }
                        default:
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.CALL_ENDED)
                {
                    // After the call ends only HoldButton stays visible. Every other name, listed
                    // or not, gives false.
                    switch (str)
                    {
                        case "OptionButtons":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "HoldButton":
                            return true;
                        case "SwapButton":
                            return false;
                        case "ResumeButton":
                            return false;
                        case "AddCallButton":
                            return false;
                        case "MuteButton":
                            return false;
                        case "MoreButton":
                            return false;
                        case "VideoButton":
                            return false;
                        case "TransferButton":
                            return false;
                        case "AnswerVideoButton":
                            return false;
                        default:
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.INCOMINGCALL || state == core.CallDisplayState.INCOMING_VIDEO)
                {
                    // Incoming calls show most buttons. ResumeButton, AnswerCallButton,
                    // ForwardButton and AnswerVideoButton are hidden, while RecordButton and
                    // VideoButton depend on settings and call info.
                    switch (str)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "AttnTransferButton":
                            return true;
                        case "DialpadButton":
                            return true;
                        case "SpeakerButton":
                            return true;
                        // Recording is hidden only when the first config entry has sessioncloud
                        // true and allowRecording false. A missing config or either flag being
                        // null leaves it visible.
                        case "RecordButton":
                            {
                                // Config is null-checked before FirstOrDefault, and an empty list
                                // also yields null. In either case both comparisons below are
                                // false and the button stays visible.
                                var config = Prism.Ioc.ContainerLocator.Container.Resolve<ISettingsService>().Config?.FirstOrDefault();

                                // Worked cases: sessioncloud true with allowRecording false gives
                                // false; sessioncloud false with allowRecording false gives true;
                                // sessioncloud true with allowRecording true gives true.
                                if (config?.sessioncloud == true && config?.allowRecording == false)
                                {
                                    return false;
                                }
                                else return true;
                            }
                        case "HoldButton":
                            return true;
                        case "AddCallButton":
                            return true;
                        case "SwapButton":
                            return true;
                        case "ResumeButton":
                            return false;
                        case "MuteButton":
                            return true;
                        case "MoreButton":
                            return true;
                        case "VideoButton":
                            // Visible only when the first call reports video enabled; with no call
                            // info it is hidden.
                            if (info != null && info.videoEnabled == true)
                                return true;
                            else return false;
                        case "TransferButton":
                            return true;
                        case "AnswerVideoButton":
                            return false;
                        default:
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.CALLING || state == core.CallDisplayState.OUTGOING_VIDEO)
                {
                    // While calling, OptionButtons, ResumeButton, SwapButton, MoreButton and
                    // AddCallButton are shown, and the rest are hidden.
                    switch (str)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "HoldButton":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "ResumeButton":
                            return true;
                        case "SwapButton":
                            return true;
                        case "MuteButton":
                            return false;
                        case "MoreButton":
                            return true;
                        case "AddCallButton":
                            return true;
                        case "VideoButton":
                            return false;
                        case "TransferButton":
                            return false;
                        case "AnswerVideoButton":
                            return false;
                        default:
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.LOCALHOLD)
                {
                    // Local hold hides every button, listed or not. The enabled converter enables
                    // OptionButtons, HoldButton, ResumeButton and MoreButton in this state, but
                    // since visibility is false here none of them appear.
                    switch (str)
                    {
                        case "OptionButtons":
                            return false;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "HoldButton":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "SwapButton":
                            return false;
                        case "ResumeButton":
                            return false;
                        case "MuteButton":
                            return false;
                        case "AddCallButton":
                            return false;
                        case "MoreButton":
                            return false;
                        case "VideoButton":
                            return false;
                        case "TransferButton":
                            return false;
                        case "AnswerVideoButton":
                            return false;
                        default:
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.REPLACEDCALL)
                {
                    // A replaced call shows only HoldButton, the same as the ended state.
                    switch (str)
                    {
                        case "OptionButtons":
                            return false;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "HoldButton":
                            return true;
                        case "AttnTransferButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "ResumeButton":
                            return false;
                        case "SwapButton":
                            return false;
                        case "MuteButton":
                            return false;
                        case "MoreButton":
                            return false;
                        case "VideoButton":
                            return false;
                        case "TransferButton":
                            return false;
                        case "AnswerVideoButton":
                            return false;
                        default: 
                            return false;
                    }
                }

                // Reached for any state with no branch; the target keeps its last value.
                return BindingOperations.DoNothing;
            }
            else
            {
                // A first value that is not a call state, including null, leaves the target
                // unchanged.
                return BindingOperations.DoNothing;
            }
        }

        /// <summary>
        /// One-way only: returning null leaves the source values untouched.
        /// </summary>
        public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
