/*
 * Describes one codec entry as a database row: a codec name, an enabled flag and a sequence
 * number, with an identity key the database generates. Four subclasses each add a Profile
 * reference and the key that goes with it. There is one subclass for each list: audio, mobile
 * audio, video and mobile video. All four pass their three values straight to the base
 * constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace WelvoRix.Core
{
    public class CodecView
    {
        private string _codecname;
        private bool _enabled;
        private int _sequenceNo;

        /// <summary>
        /// Neither constructor sets this; because of the Identity option, the database assigns it
        /// when the row is inserted.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Leaves the name null, the flag false and the sequence 0; each subclass's parameterless
        /// constructor chains to it.
        /// </summary>
        public CodecView()
        {
        }

        public CodecView(string codec, bool enabled, int seq)
        {
            _codecname = codec;
            _enabled = enabled;
            _sequenceNo = seq;
        }

        /// <summary>
        /// Position of the codec within its list; nothing here checks that the numbers are unique
        /// or without gaps.
        /// </summary>
        public int SequenceNo
        {
            get { return _sequenceNo; }
            set { _sequenceNo = value; }
        }

        public string CodecName
        {
            get { return _codecname; }
            set { _codecname = value; }
        }

        public bool CodecEnabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

    }

    public class AudioCodecView : CodecView
    {
        public AudioCodecView()
        {
        }
        public AudioCodecView(string codec, bool enabled, int seq) : base(codec, enabled, seq)
        {
        }
        /// <summary>
        /// AudioProfileId holds the key of the Profile that AudioProfile refers to; this class sets
        /// the two separately and does not keep them in step.
        /// </summary>
        public int AudioProfileId { get; set; }
        public Profile AudioProfile { get; set; }
    }

    public class AudioMobileCodecView : CodecView
    {
        public AudioMobileCodecView()
        {
        }
        public AudioMobileCodecView(string codec,bool enabled, int seq) : base(codec, enabled, seq)
        {
        }
        public int AudioProfileMobileId { get; set; }
        public Profile AudioProfileMobile { get; set; }
    }

    public class VideoCodecView : CodecView
    {
        public VideoCodecView()
        {
        }
        public VideoCodecView(string codec, bool enabled, int seq) : base(codec, enabled, seq)
        {
        }
        public int VideoProfileId { get; set; }
        public Profile VideoProfile { get; set; }
    }

    public class VideoMobileCodecView : CodecView
    {
        public VideoMobileCodecView()
        {
        }
        public VideoMobileCodecView(string codec, bool enabled, int seq) : base(codec, enabled, seq)
        {
        }
        public int VideoProfileMobileId { get; set; }
        public Profile VideoProfileMobile { get; set; }
    }
}
