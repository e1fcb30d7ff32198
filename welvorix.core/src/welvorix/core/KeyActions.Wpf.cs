/*
 * String constants for bindable actions; each value matches its field name except EndCall, whose
 * stored value is "EndCallOp".
 */
namespace WelvoRix.Core
{
    public class KeyActions
    {
        // Available actions for keyboard bindings
        public const string AnswerCall = "AnswerCall";
        public const string DeclineCall = "DeclineCall";
        public const string EndCall = "EndCallOp";
        public const string MuteUnmute = "MuteUnmute";
        public const string Redial = "Redial";
        public const string MuteSpeaker = "MuteSpeaker";
        public const string LaunchAccounts = "LaunchAccounts";
    }
}
