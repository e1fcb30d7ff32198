/*
 * Turns a call display state and a button name into an enabled flag for one button of the call
 * controls. Convert tests the state against six groups in order (referring, ended, incoming,
 * calling, local hold, replaced call). Within the matching group it looks the button name up in
 * that group's own switch, and an unlisted name reaches the default and gives false. A null value
 * or a state outside those groups gives DoNothing, so the target keeps whatever it already had. No
 * state is kept between calls, so one instance can serve every button, with each binding passing
 * its own name.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using static welvorix.core.CallDisplayState;

namespace welvorix.avalonia
{
    /// <summary>
    /// Maps the current call state to whether a call-control button is enabled. The button is named
    /// by the binding's ConverterParameter string, and each state branch decides it with its own
    /// switch.
    /// </summary>
    public class SingleCallStateEnabledConverter : IValueConverter
    {
        /// <summary>
        /// A null value and any state without a branch below return DoNothing, so the binding keeps
        /// the target's previous value rather than resetting it. The direct cast throws if a
        /// non-null value is not a CallDisplayState.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The null check must come before the cast, because unboxing null into the enum would
            // throw. Null goes to the else branch at the bottom instead.
            if (value != null)
            {
                // A missing or non-string parameter gives null, which falls to the default case
                // and so disables the button.
                string? str = parameter as string;
                // The state is compared with == down the chain below, so the first matching branch
                // wins. Every branch returns from inside its switch, so for a matched state
                // nothing after the chain runs.
                core.CallDisplayState state = (core.CallDisplayState)value;

                // While transferring to an attended party, only AnswerCallButton and
                // AnswerVideoButton are enabled. Every other known button and any unknown name is
                // disabled.
                if (state == core.CallDisplayState.REFERRING)
                {
                    // Names are matched with exact, case-sensitive string equality. For example
                    // "holdButton", or a name with a trailing space, reaches default and gives
                    // false.
                    switch (str)
                    {
                        case "OptionButtons":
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
                        case "AnswerCallButton":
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
                            return true;
                        default:
                            // ForwardButton and AddCallButton appear in no branch of this
                            // converter, so for every state handled here they come out disabled.
                            // Only the visibility converter lists them.
                            return false;
                    }
                }
                else if (state == core.CallDisplayState.CALL_ENDED)
                {
                    // Every listed case and the default return false, so once the call has ended
                    // each button is disabled whatever name is passed. The listed cases only spell
                    // the names out, and removing them would not change any result.
                    switch (str)
                    {
                        case "OptionButtons":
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
                        case "AnswerCallButton":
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
                }
                else if (state == core.CallDisplayState.INCOMINGCALL || state == core.CallDisplayState.INCOMING_VIDEO)
                {
                    // In this branch AnswerCallButton, AnswerVideoButton, TransferNowButton and
                    // ResumeButton are disabled, and the rest of the listed buttons are enabled.
                    switch (str)
                    {
                        // SwapButton is listed only here and in the calling branch. In every other
                        // handled state it reaches default and is disabled.
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        // A transfer can start here: AttnTransferButton and TransferButton give
                        // true, while TransferNowButton gives false.
                        case "AttnTransferButton":
                            return true;
                        case "TransferNowButton":
                            return false;
                        case "DialpadButton":
                            return true;
                        case "SpeakerButton":
                            return true;
                        case "RecordButton":
                            return true;
                        case "HoldButton":
                            return true;
                        case "ResumeButton":
                            return false;
                        case "SwapButton":
                            return true;
                        case "MuteButton":
                            return true;
                        case "MoreButton":
                            return true;
                        case "VideoButton":
                            return true;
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
                    // While calling, only OptionButtons, ResumeButton, SwapButton and MoreButton
                    // give true. Everything else gives false, including HoldButton, so hold cannot
                    // be pressed until the state changes.
                    switch (str)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "HoldButton":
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
                        case "SwapButton":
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
                }
                else if (state == core.CallDisplayState.LOCALHOLD)
                {
                    // On local hold, HoldButton and ResumeButton are both enabled, together with
                    // OptionButtons and MoreButton. Every other name, listed or not, gives false.
                    switch (str)
                    {
                        case "OptionButtons":
                            return true;
                        case "AnswerCallButton":
                            return false;
                        case "HoldButton":
                            return true;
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
                }
                else if (state == core.CallDisplayState.REPLACEDCALL)
                {
                    // As in the ended state, a replaced call disables every button, listed or not.
                    // Each case and the default return false.
                    switch (str)
                    {
                        case "OptionButtons":
                            return false;
                        case "AnswerCallButton":
                            return false;
                        case "HoldButton":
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
                            return false;
                    }
                }

                // Reached for any state with no branch above; the target keeps its last value.
                return BindingOperations.DoNothing;
            }
            else
            {
                // No state is known yet, so the binding is left alone rather than forced to false.
                // Buttons keep their initial IsEnabled until a real state arrives.
                return BindingOperations.DoNothing;
            }
        }

        /// <summary>
        /// One-way only: nothing is written back to the source.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding through this converter never updates its source.
            return BindingOperations.DoNothing;
        }
    }
}
