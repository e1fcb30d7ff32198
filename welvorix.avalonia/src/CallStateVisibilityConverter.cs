/*
 * Turns the current call state into a true or false visibility for one named call-screen control,
 * so one converter can serve many controls that differ only in their ConverterParameter. The state
 * comes in values[0] and the active-call collection in values[2]. The first CallDisplayInfo found
 * in that collection feeds the two video checks, and the settings service is consulted only for
 * the recording option while connected. Each handled state has its own inner switch over control
 * names, and each inner switch ends in a default of false. Inputs that are not ready, or a state
 * without a case, return BindingOperations.DoNothing so the control keeps its current visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;
using System.Reactive;
using Prism.Ioc;
using welvorix.services.interfaces;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;


namespace welvorix.avalonia;
/// <summary>
/// Decides which call-screen controls are visible, chosen by the control name in the parameter and
/// the call state in values[0]. values[2] may hold the active calls, and only the first one is read
/// for the video flags.
/// </summary>
public class CallStateVisibilityConverter : IMultiValueConverter
{
    /// <summary>
    /// Expects at least three values, because values[2] is read by index with no count check before
    /// it.
    /// </summary>
    public object Convert(IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // One unset source anywhere, including the unused values[1], suspends the update until
        // every binding has produced a value.
        if (values.Any(x => x is UnsetValueType))
        {
            return BindingOperations.DoNothing;
        }
        // A null or non-state values[0] skips every case and reaches the DoNothing at the end.
        if (values[0] is CallDisplayState state)
        {
            // A missing or non-string parameter becomes null, which matches no control name and
            // lands in the default branch of whichever state is active, giving false.
            string? param = parameter as string;
            // Stays null when values[2] is null, is another type, or is an empty collection; both
            // video checks then return false.
            CallDisplayInfo? info = null;
            // values[1] is never read; the binding still has to supply it because this index
            // layout is fixed.
            if (values[2] != null)
            {
                // The as cast means a collection of another element type is treated like having no
                // calls instead of throwing.
                ObservableCollection<CallDisplayInfo>? ccs = values[2] as ObservableCollection<CallDisplayInfo>;
                if (ccs != null)
                {
                    info = ccs.FirstOrDefault();
                }
            }

            // States with no case, such as initiated and resumeCall, fall out of the switch and
            // leave the target unchanged.
            switch (state)
            {
                // An incoming call shows only the answer and forward controls, plus
                // answer-with-video when the first call has video active.
                case CallDisplayState.INCOMINGCALL:
                    // Example: with state INCOMINGCALL and parameter "AnswerCallButton" this
                    // switch returns true, while "HoldButton" returns false.
                    switch (param)
                    {
                        case "OptionButtons":
                            return false;
                        case "AddRemoveVideo":
                            return false;
                        case "AttendedTransferMenu":
                            return false;
                        case "MergeCalls":
                            return false;
                        case "StartStopRecord":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "TransferNowButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        // AnswerCallButton and ForwardButton are true in this state and in no
                        // other state handled below.
                        case "AnswerCallButton":
                            return true;
                        case "ForwardButton":
                            return true;
                        case "HoldButton":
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
                        case "AnswerVideoButton":
                            // Only the first active call is checked, so with several calls the
                            // flag reflects whichever entry the collection lists first.
                            if (info != null && info.videoActive)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }

                        // Unknown control names are hidden during an incoming call.
                        default:
                            return false;
                    }

                // While an outgoing call is ringing, every control is hidden; the list is kept
                // complete so each control name is visibly accounted for.
                case CallDisplayState.CALLING:
                    switch (param)
                    {
                        case "OptionButtons":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "AttendedTransferMenu":
                            return false;
                        case "TransferNowButton":
                            return false;
                        case "MergeCalls":
                            return false;
                        case "AddRemoveVideo":
                            return false;
                        case "StartStopRecord":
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
                        case "AnswerVideoButton":
                            return false;
                        default:
                            return false;
                    }

                // A remote hold is treated like a connected call because the local side can still
                // hold, transfer or record.
                case CallDisplayState.ESTABLISHED:
                case CallDisplayState.REMOTEHOLD:
                    // Example: for ESTABLISHED, "HoldButton" gives true and "ResumeButton" false;
                    // the LOCALHOLD case below gives the opposite pair, which is how the hold and
                    // resume buttons swap places.
                    switch (param)
                    {
                        // OptionButtons is true in the connected, held, inactive and remote-resume
                        // states and false for incoming, calling and ended calls.
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        // AttendedTransferMenu and MergeCalls are true only in this connected case
                        // and hidden in every other state.
                        case "AttendedTransferMenu":
                            return true;
                        case "AddRemoveVideo":
                            // The add or remove video option follows the first call's videoEnabled
                            // flag; with no call info it is hidden.
                            if (info != null && info.videoEnabled)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        case "MergeCalls":
                            return true;
                        case "StartStopRecord":
                            // The settings service is resolved on each conversion, and only the
                            // first Config entry is read. A missing config leaves recording
                            // visible.
                            Config? conf = ContainerLocator.Container.Resolve<ISettingsService>().Config?.FirstOrDefault();
                            // Recording is hidden only when both values are set: a session-cloud
                            // account that explicitly disallows recording. A null allowRecording
                            // keeps it visible.
                            if (conf?.sessioncloud == true && conf?.allowRecording == false)
                            {
                                return false;
                            }
                            else
                            {
                                // This branch also covers an empty Config list, because
                                // FirstOrDefault then gives null and neither comparison holds.
                                return true;
                            }
                        case "AttnTransferButton":
                            return true;
                        case "TransferNowButton":
                            return true;
                        case "DialpadButton":
                            return true;
                        case "SpeakerButton":
                            return true;
                        // RecordButton does not depend on the recording setting checked above, so
                        // it stays visible even when StartStopRecord is hidden.
                        case "RecordButton":
                            return true;
                        case "HoldButton":
                            return true;
                        case "ResumeButton":
                            return false;
                        case "MuteButton":
                            return true;
                        case "MoreButton":
                            return true;
                        case "VideoButton":
                            return true;
                        case "TransferButton":
                            return true;
                        case "AnswerVideoButton":
                            // Answering with video is offered only during an incoming call, never
                            // once connected.
                            return false;
                        default:
                            // Unrecognised control names are hidden while connected as well.
                            return false;
                    }

                // While on local hold or inactive, the user can only resume or open the more menu.
                case CallDisplayState.LOCALHOLD:
                case CallDisplayState.INACTIVE:
                    // Unlike the connected case, recording and video options are hidden here
                    // without consulting the settings or the call info.
                    switch (param)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "AttendedTransferMenu":
                            return false;
                        case "HoldButton":
                            return false;
                        case "MergeCalls":
                            return false;
                        case "StartStopRecord":
                            return false;
                        case "AddRemoveVideo":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "TransferNowButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
                            return false;
                        case "ResumeButton":
                            return true;
                        case "MuteButton":
                            return false;
                        case "MoreButton":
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
                // After the remote side resumes, both hold and resume are shown, and other
                // controls stay hidden.
                case CallDisplayState.REMOTERESUME:
                    // This is the only state in which the hold and resume buttons are both true at
                    // once.
                    switch (param)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;

                        case "AttendedTransferMenu":
                            return false;

                        case "HoldButton":
                            return true;

                        case "MergeCalls":
                            return false;

                        case "AddRemoveVideo":
                            return false;

                        case "StartStopRecord":
                            return false;

                        case "AttnTransferButton":
                            return false;

                        case "TransferNowButton":
                            return false;

                        case "DialpadButton":
                            return false;

                        case "SpeakerButton":
                            return false;
   
                        case "RecordButton":
                            return false;

                        case "ResumeButton":
                            return true;

                        // Mute stays hidden after a remote resume; it is shown only in the
                        // connected case.
                        case "MuteButton":
                            return false;
                        case "MoreButton":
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
                // Once a call ends, every control is hidden, including any unknown control name.
                case CallDisplayState.CALL_ENDED:
                    switch (param)
                    {
                        case "OptionButtons":
                            return false;
                        case "AnswerCallButton":
                            return false;
                        case "ForwardButton":
                            return false;
                        case "AttendedTransferMenu":
                            return false;
                        case "HoldButton":
                            return false;
                        case "MergeCalls":
                            return false;
                        case "AddRemoveVideo":
                            return false;
                        case "StartStopRecord":
                            return false;
                        case "AttnTransferButton":
                            return false;
                        case "TransferNowButton":
                            return false;
                        case "DialpadButton":
                            return false;
                        case "SpeakerButton":
                            return false;
                        case "RecordButton":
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

                        case "AnswerVideoButton":
                            return false;
                        default:
                            // Like every inner default, an unknown name is set to false here,
                            // whereas an unknown state returns DoNothing and leaves the control
                            // unchanged.
                            return false;
                    }
            }
        }
        // Shared exit for a non-state values[0] and for states that fell through the outer switch
        // without a case.
        return BindingOperations.DoNothing;
    }
    /// <summary>
    /// Nothing is converted back, so the visibility flags are never written to the source values.
    /// </summary>
    public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
