using System.ComponentModel;

namespace MideRa.ViewModel
{
    /// <summary>
    /// One entry of a list or combo box: the text shown, the value behind it and a sort value.
    /// </summary>
    class ViewModelItem<TValue> : INotifyPropertyChanged
    {
        #region Constructors

        public ViewModelItem(string displayName, TValue value)
            : this(displayName, value, int.MinValue)
        {
        }

        public ViewModelItem(string displayName, TValue value, int sortValue)
        {
            DisplayName = displayName;
            Value = value;
            SortValue = sortValue;
        }
        #endregion

        #region Properties
        public string DisplayName { get; set; }

        public TValue Value { get; set; }

        public int SortValue { get; set; }

        /// <summary>
        /// Raises PropertyChanged, which DataDevicePage listens for to follow the chosen option.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        public override string ToString()
        {
            return DisplayName;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private bool _isSelected;
    }
}
