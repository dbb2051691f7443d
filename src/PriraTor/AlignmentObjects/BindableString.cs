using System;
using System.ComponentModel;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Used for dynamically setting and assigning strings to components during a run.
    /// </summary>
    [Serializable]
    public class  BindableString : INotifyPropertyChanged
    {
        /// <summary>
        /// Index tells the result which AO to belong to
        /// </summary>
        [ReadOnly(true)]
        public int Index { get; set; }
        /// <summary>
        /// Name and Value start as empty strings, not null.
        /// </summary>
        string _value = "";
        /// <summary>
        /// Value to use during lookup
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnNameChanged();
            }
        }
        string _name = "";
        /// <summary>
        /// Result value of the lookup
        /// </summary>
        public string Value 
        {
            get { return _value; }
            set 
            {
                _value = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        public event PropertyChangedEventHandler? NameChanged;
        void OnPropertyChanged()
        {
            // The event's property name is the zero-based position, Index - 1, rather than a
            // property name; for Index 3 the argument is "2".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs((Index - 1).ToString()));
        }
        void OnNameChanged()
        {
            NameChanged?.Invoke(this, new PropertyChangedEventArgs((Index - 1).ToString()));
        }
    }
}
