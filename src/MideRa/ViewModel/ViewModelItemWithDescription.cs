/*
 * Adds a description string to a ViewModelItem, passing the name, value and sort value to the
 * base. The three-argument constructor passes int.MinValue as the sort value to mark it as unset.
 * The Description setter skips the assignment when the value is unchanged.
 */
using System;

namespace MideRa.ViewModel
{
    class ViewModelItemWithDescription<TValue> : ViewModelItem<TValue>
    {
        #region Constructors

        public ViewModelItemWithDescription(string displayName, string description, TValue value)
            : this(displayName, description, value, UNSET_SORT_VALUE)
        {
        }

        public ViewModelItemWithDescription(string displayName, string description, TValue value, int sortValue)
            : base(displayName, value, sortValue)
        {
            _description = description;
        }
        #endregion

        #region Properties
        public string Description
        { 
            get 
            {
                return _description;
            }
            set
            {
                // Unlike the FinishPage properties, this setter raises no change notification, so
                // a bound view is not told of a new description.
                if (_description == value)
                {
                    return;
                }
                _description = value;
            }
        }
        #endregion

        #region Fields and Constants
        private const Int32 UNSET_SORT_VALUE = int.MinValue;

        private string _description;
        #endregion
    }
}
