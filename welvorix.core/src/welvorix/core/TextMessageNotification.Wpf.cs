/*
 * Pairs a TextMessageInfo with a profile number, both held in public fields set by the
 * constructor.
 */
namespace WelvoRix.Core
{
    public class TextMessageNotification
    {
        public TextMessageInfo _textinfo;
        public int _profile;

        public TextMessageNotification(TextMessageInfo info, int profile)
        {
            _textinfo = info;
            _profile = profile;
        }
    }
}
