/*
 * Represents one entry of call history: a number, date, call type and optional contact, with its
 * per-call details in CallDetailList. Only Name and Contact raise PropertyChanged, so a bound list
 * updates when the contact or name is set but not when Number, Date or Type change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class CallSummary : INotifyPropertyChanged
    {
        public int Id { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }
        public string Number { get; set; }
        public Guid? ContactIdentifier { get; set; }
        public int? ContactId { get; set; }
        private PersonModel _contact;
        public PersonModel Contact
        {
            get { return _contact; }
            set
            {
                _contact = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Contact"));
            }
        }
        public DateTime Date { get; set; }
        public CallType Type { get; set; }
        
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Starts as an empty ObservableCollection, so details can be added to a new instance
        /// without a null check.
        /// </summary>
        public virtual ICollection<CallDetail> CallDetailList { get; set; } = new ObservableCollection<CallDetail>();

        public CallSummary() { }
    }
}
