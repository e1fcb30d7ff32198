/*
 * Codec preference rows: each row holds a codec name, whether it is enabled and its position in
 * the order. CodecView holds these shared fields behind plain properties with no checks or
 * notification. Four subclasses each add an id and a reference to the Profile that owns the row,
 * one pair per audio or video, desktop or mobile list.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welvorix.core
{
    public class CodecView
    {
        /// <summary>
        /// The database generates the Id on insert, so new rows keep 0 until they are saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        string _codecname = string.Empty;
        bool _enabled;
        int _sequenceNo;

        /// <summary>
        /// Leaves the name empty, the codec disabled and the sequence at 0.
        /// </summary>
        public CodecView()
        {

        }

        public CodecView(string codec,bool enabled,int seq)
        {
            _codecname = codec;
            _enabled = enabled;
            _sequenceNo = seq;
        }

        /// <summary>
        /// Any int is accepted; ordering by this value is left to the code that reads the rows.
        /// </summary>
        public int SequenceNo
        {
            get { return _sequenceNo; }
            set
            {
                _sequenceNo = value;
            }
        }

        public string CodecName
        {
            get { return _codecname; }
            set
            {
                _codecname = value;
            }
        }

        public bool CodecEnabled
        {
            get 
            { 
                return _enabled; 
            }
            set
            {
                _enabled = value;
            }
        }
    }


    /// <summary>
    /// Adds the owning audio Profile; AudioProfileId holds that profile's key.
    /// </summary>
    public class AudioCodecView : CodecView
    {
        public AudioCodecView() : base()
        {
        }

        public AudioCodecView(string codec,bool enabled,int seq) : base(codec,enabled,seq)
        {
        }

        public int AudioProfileId { get; set; }
        public Profile AudioProfile { get; set; }
    }

    public class AudioMobileCodecView : CodecView
    {
        public AudioMobileCodecView() : base()
        {
        }

        public AudioMobileCodecView(string codec, bool enabled, int seq) : base(codec, enabled, seq)
        {
        }

        public int AudioProfileMobileId { get; set; }
        public Profile AudioProfileMobile { get; set; }
    }


    public class VideoCodecView : CodecView
    {
        public VideoCodecView() : base()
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
        public VideoMobileCodecView() : base()
        {
        }

        public VideoMobileCodecView(string codec, bool enabled, int seq) : base(codec, enabled, seq)
        {
        }

        public int VideoProfileMobileId { get; set; }
        public Profile VideoProfileMobile { get; set; }
    }

}
