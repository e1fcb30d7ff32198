/*
 * Names call and app actions as string constants so callers share one spelling. The value of
 * EndCall differs from its constant name.
 */
using Avalonia.Input;
using Avalonia.Platform;

namespace welvorix.core
{
    public class KeyActions
    {
        public const string AnswerCall = "AnswerCall";
        public const string DeclineCall = "DeclineCall";
        public const string EndCall = "EndCallOp";
        public const string MuteUnmute = "MuteUnmute";
        public const string Redial = "Redial";
        public const string MuteSpeaker = "MuteSpeaker";
        public const string LaunchAccounts = "LaunchAccounts";
    }
}
