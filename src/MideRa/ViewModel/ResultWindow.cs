/*
 * Supplies a result summary to a view. SetText keeps only the elapsed time, and TotalTimeElapsed
 * returns the localized label followed by that time. TotalDataBurned and TotalFilesCount return
 * empty strings, and their setters store nothing.
 */
using System.ComponentModel;

namespace MideRa.ViewModel
{
    internal class ResultWindow : INotifyPropertyChanged
    {
        string sTimeElapsed;
        string strTime;

        public ResultWindow()
        {
        }

        /// <summary>
        /// filesCount and dataSize are not stored, and no change notice is raised, so a bound view
        /// shows the new time only when it reads TotalTimeElapsed again.
        /// </summary>
        public void SetText(string timeElapsed, string filesCount, string dataSize)
        {
            sTimeElapsed = timeElapsed;
        }

        public string TotalTimeElapsed
        {
            get
            {
                // The getter rebuilds strTime on each read, so a value given to the setter is
                // replaced on the next read.
                strTime = DTEngine.Localization.GetString(4385) + " " + sTimeElapsed;
                return strTime;
            }
            set
            {
                if (strTime == value)
                    return;
                strTime = value;
                OnPropertyChanged("TotalTimeElapsed");
            }
        }

        public string TotalDataBurned
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public string TotalFilesCount
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
