/*
 * Pairs a TextMessageInfo with the integer profile it belongs to, both as public fields.
 */
namespace welvorix.core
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
