using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// One call-history group; its CallDetailList holds the individual calls.
    /// </summary>
    public class CallSummary : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name;
        private PersonModel _contact;

        public int Id { get; set; }
        public string Name
        {
            get => _name;
            set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }
        /// <summary>
        /// Number and Date raise no change notification, unlike Name and Contact.
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Both contact links are nullable; null means no contact is linked.
        /// </summary>
        public Guid? ContactIdentifier { get; set; }
        public int? ContactId { get; set; }
        public PersonModel Contact
        {
            get => _contact;
            set { _contact = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Contact))); }
        }
        public DateTime Date { get; set; }
        /// <summary>
        /// Type for the first leg of the group
        /// Update to the latest call's type
        /// </summary>
        public CallType Type { get; set; }
        /// <summary>
        /// Type of the most recent call in the group. Live property — updates when CallDetailList changes.
        /// </summary>
        [NotMapped]
        public CallType LatestCallType
        {
            // Latest is by startdate; with an empty list this falls back to Type.
            get
            {
                var latest = CallDetailList
                    .OrderByDescending(d => d.startdate)
                    .FirstOrDefault();
                return latest?.callType ?? Type;
            }
        }
        /// <summary>
        /// Duration of the most recent completed call in the group (endDate − startdate).
        /// Returns empty string when no completed call exists.
        /// </summary>
        [NotMapped]
        public string LatestDuration
        {
            get
            {
                var latest = CallDetailList
                    .OrderByDescending(d => d.startdate)
                    .FirstOrDefault();
                // An empty list gives no duration.
                if (latest == null) return "";
                // An unset endDate (DateTime.MinValue) gives a negative span, which the next check
                // turns into "".
                var d = latest.endDate - latest.startdate;
                if (d.TotalSeconds < 1) return "";
                // Examples: 75 s shows "1:15", 3725 s shows "1:02:05".
                return d.Hours == 0 ? d.ToString(@"m\:ss") : d.ToString(@"h\:mm\:ss");
            }
        }
        /// <summary>Signal to property-change subscribers that call-type/duration have changed.
        /// Call this when LatestCallType / LatestDuration should refresh without a full CallDetailList replacement.</summary>
        public void NotifyLatestChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LatestCallType)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LatestDuration)));
        }
        /// <summary>
        /// Contains the collection of call details.
        /// </summary>
        public virtual ICollection<CallDetail> CallDetailList { get; set; } = new System.Collections.ObjectModel.ObservableCollection<CallDetail>();
    }
}
