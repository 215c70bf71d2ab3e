/*
 * Base view model for one wizard page, exposing bindable state for the page name, the navigation
 * buttons and a disk-space readout. Most getters do not return stored values but call protected
 * virtual hooks on every read, so subclasses change behaviour by overriding those hooks. Setters
 * store a value and raise PropertyChanged only when it differs, which makes bindings read the
 * getters again. The page keeps the wizard passed in and the dispatcher current when it was
 * constructed.
 */
using System.Windows;
using System.Windows.Threading;
using DTEngine;

namespace MideRa.ViewModel
{
    class MideRaPage : System.ComponentModel.INotifyPropertyChanged
    {
        protected string pageName;
        protected MideRa _wizard;
        protected Dispatcher CurrDispatcher;

        public MideRaPage(MideRa wizard)
        {
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating
            // one if needed, so the stored value belongs to whichever thread constructs the page.
            CurrDispatcher = Dispatcher.CurrentDispatcher;

            _wizard = wizard;
            // A new page starts as not current, with Next, first step and Close all enabled.
            _isCurrentPage = false;
            nextIsEnabled = true;
            firstStepIsEnabled = true;
            closeEnabled = true;
        }

        public Visibility PageNameVisibility
        {
            get
            {
                // A null or empty name gives Hidden, not Collapsed, so the element keeps its
                // layout space.
                return string.IsNullOrEmpty(PageName) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public string PageName
        {
            get
            {
                return pageName;
            }

            set
            {
                pageName = value;
                OnPropertyChanged("PageName");
                // PageNameVisibility has no setter and is derived from PageName, so it is
                // announced here as well.
                OnPropertyChanged("PageNameVisibility");
            }
        }

        public override string ToString()
        {
            // Returns null when no name has been set.
            return PageName;
        }

        private bool _isCurrentPage;

        public bool IsCurrentPage
        {
            get
            {
                return _isCurrentPage;
            }
            set
            {
                // Assigning the same value raises no notification.
                if (value == _isCurrentPage)
                    return;
                _isCurrentPage = value;
                OnPropertyChanged("IsCurrentPage");
            }
        }

        /// <summary>
        /// The base page allows closing for every exit value; neither argument is read here.
        /// </summary>
        public virtual bool CanClose(int exit, bool silent = false)
        {
            return true;
        }

        public virtual bool CanMoveToPreviousPage()
        {
            return true;
        }

        public virtual bool MovePrevPageCommandExecute()
        {
            return true;
        }

        public virtual bool MoveNextPageCommandExecute()
        {
            return true;
        }

        public virtual bool CanMoveToNextPage()
        {
            return true;
        }

        public virtual void OnShowPage()
        {
        }

        public virtual void OnHidePage()
        {
        }

        private bool closeEnabled;
        public bool CloseEnabled
        {
            get { return closeEnabled; }
            set
            {
                if (closeEnabled == value) return;
                closeEnabled = value;
                OnPropertyChanged("CloseEnabled");
            }
        }

        private bool firstStepIsEnabled;

        public bool FirstStepEnabled
        {
            get { return firstStepIsEnabled; }
            set
            {
                if (firstStepIsEnabled == value) return;
                firstStepIsEnabled = value;
                OnPropertyChanged("FirstStepEnabled");
            }
        }

        private bool nextIsEnabled;

        protected virtual string GetNextButtonText()
        {
            // Fetches localized text by numeric key; the previous-button text below works the same
            // way.
            return Localization.GetString(64568);
        }

        protected virtual string GetPrevButtonText()
        {
            return Localization.GetString(64569);
        }

        protected virtual System.Windows.Visibility GetVisibilityPreviousBtn()
        {
            return Visibility.Visible;
        }

        public System.Windows.Visibility PreviousBtnVisibility
        {
            get
            {
                // Only the current page consults the override; any other page reports Visible.
                if (_isCurrentPage)
                {
                    return GetVisibilityPreviousBtn();
                }
                return System.Windows.Visibility.Visible;
            }
        }

        public bool NextIsEnabled
        {
            get
            {
                // The getter never reads the nextIsEnabled field. A page that is not current
                // always reports true, and the current page asks CanMoveToNextPage. Setting a new
                // value therefore only raises the notification that makes bindings re-query: with
                // the base hooks, setting false on the current page still reads back as true.
                if (!IsCurrentPage)
                {
                    return true;
                }

                return (CanMoveToNextPage());
            }
            set
            {
                if (nextIsEnabled == value) return;
                nextIsEnabled = value;
                OnPropertyChanged("NextIsEnabled");
            }
        }
        private string nextButtonText;
        public string NextButtonText
        {
            get
            {
                // Each read replaces the stored text with the hook's result, so a value given to
                // the setter only matters for the change check and its notification.
                nextButtonText = GetNextButtonText();
                return nextButtonText;
            }
            set
            {
                if (nextButtonText == value) return;
                nextButtonText = value;
                OnPropertyChanged("NextButtonText");
            }
        }
        private string prevButtonText;
        public string PrevButtonText
        {
            get
            {
                prevButtonText = GetPrevButtonText();
                return prevButtonText;
            }
            set
            {
                if (prevButtonText == value) return;
                prevButtonText = value;
                OnPropertyChanged("PrevButtonText");
            }
        }

        protected virtual System.Windows.Visibility GetVisibilityDiscState()
        {
            return System.Windows.Visibility.Hidden;
        }

        protected virtual string GetCurrentUsedSpaceStr()
        {
            return "";
        }

        protected virtual string GetCurrentExceededSpaceStr()
        {
            return "";
        }

        protected virtual string GetCurrentMaxDiscSpace()
        {
            return "";
        }

        protected virtual int GetCurrentExceededSpace()
        {
            return 0;
        }

        protected virtual int GetCurrentUsedSpace()
        {
            return 0;
        }

        public System.Windows.Visibility VisibilityDiscState
        {
            get { return GetVisibilityDiscState(); }
        }
        public string CurrentExceededSpaceStr
        {
            // Reading CurrentExceededSpace first refreshes its cached field through the hooks
            // before the text is produced.
            get { _ = CurrentExceededSpace; return GetCurrentExceededSpaceStr(); }
        }

        public string CurrentUsedSpaceStr
        {
            // Same refresh pattern as above, using the used-space value.
            get { _ = CurrentUsedSpace; return GetCurrentUsedSpaceStr(); }
        }

        public string CurrentMaxDiscSpace
        {
            get { return GetCurrentMaxDiscSpace(); }
        }

        private int _CurrentExceededSpace;
        
        public int CurrentExceededSpace
        {
            // GetCurrentMaxDiscSpace is called and its result discarded before the exceeded value
            // is read, so any override runs first. The field is refreshed without raising a
            // notification.
            get { GetCurrentMaxDiscSpace(); _CurrentExceededSpace = GetCurrentExceededSpace(); return _CurrentExceededSpace; }
            set
            {
                if (_CurrentExceededSpace == value) return;
                _CurrentExceededSpace = value;
                OnPropertyChanged("CurrentExceededSpace");
            }
        }

        private int _CurrentUsedSpace;

        public int CurrentUsedSpace
        {
            // Same order as CurrentExceededSpace: the max-space hook runs first, then the
            // used-space hook refreshes the field silently.
            get { GetCurrentMaxDiscSpace(); _CurrentUsedSpace = GetCurrentUsedSpace(); return _CurrentUsedSpace; }
            set
            {
                if (_CurrentUsedSpace == value) return;
                _CurrentUsedSpace = value;
                OnPropertyChanged("CurrentUsedSpace");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null dereference.
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }    
        }

    }
}
