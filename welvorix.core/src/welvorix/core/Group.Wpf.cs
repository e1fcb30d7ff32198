/*
 * Holds group data for binding: Group raises PropertyChanged only when Name is set, while Id and
 * GroupIdentifier change silently. GroupChangedParams pairs the groups added and removed in one
 * change, typed as object sequences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class GroupChangedParams
    {
        public GroupChangedParams(IEnumerable<object> added, IEnumerable<object> removed)
        {
            AddedGroups = added;
            RemovedGroups = removed;
        }
        public IEnumerable<object> AddedGroups { get; set; }
        public IEnumerable<object> RemovedGroups { get; set; }
    }

    public class Group : INotifyPropertyChanged
    {

        private string _name;

        public event PropertyChangedEventHandler PropertyChanged;

        public Group()
        {
        }

        public int Id { get; set; }

        public string Name
        {
            get { return _name; }
            // Raises the event on every set, even when the new name equals the old one.
            set { _name = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Name")); }
         }

        /// <summary>
        /// Each new Group gets a fresh random Guid, unless the setter replaces it afterwards.
        /// </summary>
        public Guid GroupIdentifier { get; set; } = Guid.NewGuid();
    }
}
