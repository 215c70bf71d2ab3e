/*
 * Shows how a wizard run ended: a success or error icon, a result text and summary lines for
 * elapsed time, data size, file count and folder count. SetResult has to be called before SetText,
 * because SetText reads Result to decide whether to keep the totals. Each Total property getter
 * rebuilds its text from the raw fields on every read and returns "" for a zero value, so the view
 * shows no empty line. Closing the page clears the wizard's project.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Interop;
using EngineLib;
using MideRa.Utils;

namespace MideRa.ViewModel
{
    class FinishPage : MideRaPage
    {
        #region Internal Members

        /// <summary>
        /// Only DTERR_SUCCEEDED counts as success; any other code selects the error icon and text.
        /// </summary>
        private int         Result;
        private string      sTimeElapsed;

        // items to use in summary page.

        private long        DataBurned;
        private uint        FilesCount;
        private uint        FoldersCount;

        #endregion

        #region Constructor

        public FinishPage(MideRa wizard) : base(wizard)
        {
        }

        #endregion

        #region Base Implementation

        /// <summary>
        /// Closing is never refused: the project is cleared and true is returned whatever exit and
        /// silent hold.
        /// </summary>
        public override bool CanClose(int exit, bool silent)
        {
            _wizard.ClearProject();

            return true;
        }

        protected override string GetPrevButtonText()
        {
            return App.daemonEngine.GetLanguageManager().GetString(8437);
        }

        protected override string GetNextButtonText()
        {
            // Drops the first character of the localized string.
            return DTEngine.Localization.GetString(10329).Remove(0, 1);
        }

        #endregion
        #region Extra Functions

        public void SetResult(int result)
        {
            Result = result;
            // ResultText and ImageSource are computed from Result, so the view is told to read
            // both again.
            OnPropertyChanged("ResultText");
            OnPropertyChanged("ImageSource");
        }

        public void SetText(string timeElapsed, uint filesCount, uint foldersCount, long dataSize)
        {
            this.sTimeElapsed = timeElapsed;

            // On failure no totals are shown, not even those of an earlier run.
            if (Result == DTERR_ENUM.DTERR_SUCCEEDED)
            {
                this.DataBurned = dataSize;
                this.FilesCount = filesCount;
                this.FoldersCount = foldersCount;
            }
            else
            {
                this.DataBurned = 0;
                this.FilesCount = 0;
                this.FoldersCount = 0;
            }
            // All four labels are rebuilt from the fields in their getters, so each must be
            // re-read after the fields change.
            OnPropertyChanged("TotalTimeElapsed");
            OnPropertyChanged("TotalDataBurned");
            OnPropertyChanged("TotalFilesCount");
            OnPropertyChanged("TotalFoldersCount");
        }

        #endregion
        #region Properties

        private string strTime;
        public string TotalTimeElapsed
        {
            get
            {
                // The line is hidden when no time was measured, i.e. the text equals the formatted
                // zero time or is empty; a null time is not caught here and yields the label
                // followed by a space.
                if (this.sTimeElapsed ==  Utils.EngineHelper.FormatTime(0) || sTimeElapsed == "")
                    strTime = "";
                else
                    strTime = DTEngine.Localization.GetString(4385) + " " + sTimeElapsed;
                return strTime;
            }
            // A value stored here lasts only until the next read, because the getter rebuilds
            // strTime from sTimeElapsed.
            set
            {
                if (strTime == value)
                {
                    return;
                }
                strTime = value;
                OnPropertyChanged("TotalTimeElapsed");
            }
        }

        private string strData;
        public string TotalDataBurned
        {
            get
            {
                // Zero hides the line, e.g. after a disc grab, which passes 0 for the size.
                if (DataBurned == 0)
                    strData = "";
                else
                    strData = App.daemonEngine.GetLanguageManager().GetString(8438) + " " + Utils.EngineHelper.GetFileSizeString(DataBurned);
                return strData;
            }
            set
            {
                if (strData == value)
                {
                    return;
                }
                strData = value;
                OnPropertyChanged("TotalDataBurned");
            }
        }

        private string strFiles;
        public string TotalFilesCount
        {
            get
            {
                if (FilesCount == 0)
                    strFiles = "";
                else
                    strFiles = App.daemonEngine.GetLanguageManager().GetString(8439) + " " + FilesCount.ToString();
                return strFiles;
            }
            set
            {
                if (strFiles == value)
                {
                    return;
                }
                strFiles = value;
                OnPropertyChanged("TotalFilesCount");
            }
        }

        private string strFolders;
        public string TotalFoldersCount
        {
            get
            {
                if (FoldersCount == 0)
                    strFolders = "";
                else
                    strFolders = App.daemonEngine.GetLanguageManager().GetString(8440) + " " + FoldersCount.ToString();
                return strFolders;
            }
            set
            {
                if (strFolders == value)
                {
                    return;
                }
                strFolders = value;
                OnPropertyChanged("TotalFoldersCount");
            }
        }

        public string ImageSource
        {
            // Pack URIs of images inside the MideRa assembly's resources.
            get { return (Result == DTERR_ENUM.DTERR_SUCCEEDED) ? "/MideRa;component/Images/Success.png" : "/MideRa;component/Images/Error.png"; }
        }
        public string ResultText
        {
            get { return (Result == DTERR_ENUM.DTERR_SUCCEEDED) ? DTEngine.Localization.GetString(4375) : DTEngine.Localization.GetString(4426); }
        }

        #endregion
    }
}
