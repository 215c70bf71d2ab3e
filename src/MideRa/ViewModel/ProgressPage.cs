using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using EngineLib;
using MideRa.Command;
using MideRa.Utils;
using MideRa.View;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Next to last page of every wizard. The wizard hands it to the engine as the log handler
    /// when the page is reached by Next; it shows the progress, the buffer, the stage and the log,
    /// lets the user cancel, and on OnFinish keeps Result and TimeElapsed and moves on to the
    /// finish page. The engine calls it from its own thread, so UI work goes through
    /// CurrDispatcher. It is handed to native code, hence COM-visible.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    class ProgressPage : MideRaPage, IMediaProcessLogHandler
    {
        #region Internal Members

        private int result;
        private string timeElapsed;
        private DateTime startTime;

        private bool isRunning;
        // Polled by the engine from its own thread.
        private volatile bool isCanceled;

        private double progress;
        private int bufferStatus;
        private int maxStages;
        private int currentStage;

        private ObservableCollection<LogTextItem> logItems;
        private RelayCommand cancelCommand;

        #endregion

        #region Constructor

        public ProgressPage(MideRa wizard) : base(wizard)
        {
            result = DTERR_ENUM.DTERR_SUCCEEDED;
            timeElapsed = EngineHelper.FormatTime(0);
            logItems = new ObservableCollection<LogTextItem>();
        }

        #endregion

        #region Base Implementation

        /// <summary>
        /// The wizards start the operation only when this page is reached by Next, so only then
        /// does the page count as running.
        /// </summary>
        public override void OnShowPage()
        {
            startTime = DateTime.Now;
            IsRunning = App.NextPressed;
        }

        /// <summary>
        /// The run state is cleared when the page is left, before the next run can start; Result
        /// and TimeElapsed stay for the finish page.
        /// </summary>
        public override void OnHidePage()
        {
            isCanceled = false;
            maxStages = 0;
            currentStage = 0;
            Progress = 0;
            BufferStatus = 0;
            logItems.Clear();
            OnPropertyChanged("MaxStages");
            OnPropertyChanged("CurrentStage");
        }

        public override bool CanClose(int exit, bool silent)
        {
            return !isRunning;
        }

        public override bool CanMoveToPreviousPage()
        {
            return !isRunning;
        }

        public override bool CanMoveToNextPage()
        {
            return !isRunning;
        }

        #endregion

        #region Properties

        /// <summary>
        /// HRESULT of the last operation; 0 (DTERR_ENUM.DTERR_SUCCEEDED) is success.
        /// </summary>
        public int Result
        {
            get { return result; }
        }

        /// <summary>
        /// Time from showing the page to OnFinish, as EngineHelper.FormatTime gives it.
        /// </summary>
        public string TimeElapsed
        {
            get { return timeElapsed; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
            private set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
                // Back, Next and Cancel depend on the run state.
                OnPropertyChanged("NextIsEnabled");
                _wizard.RefreshCommands();
                if (cancelCommand != null) cancelCommand.OnCanExecuteChanged();
            }
        }

        public double Progress
        {
            get { return progress; }
            set
            {
                if (progress == value) return;
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public int BufferStatus
        {
            get { return bufferStatus; }
            set
            {
                if (bufferStatus == value) return;
                bufferStatus = value;
                OnPropertyChanged("BufferStatus");
            }
        }

        public int MaxStages
        {
            get { return maxStages; }
        }

        public int CurrentStage
        {
            get { return currentStage; }
        }

        public ObservableCollection<LogTextItem> LogItems
        {
            get { return logItems; }
        }

        /// <summary>
        /// Enabled while the operation runs and is not yet cancelled; the engine learns of the
        /// cancel through GetIsCanceled.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(
                        () => { isCanceled = true; cancelCommand.OnCanExecuteChanged(); },
                        () => isRunning && !isCanceled);
                return cancelCommand;
            }
        }

        #endregion

        #region IMediaProcessLogHandler Members

        public void OnBurnMessage(string Message, TMediaProcessLogMessageType MessageType)
        {
            string time = DateTime.Now.ToLongTimeString();
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                logItems.Add(new LogTextItem(Message, time));
            }));
        }

        public void OnSetProgress(double nPercent)
        {
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                Progress = nPercent;
            }));
        }

        public void OnSetBuferStatus(int nPercent)
        {
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                BufferStatus = nPercent;
            }));
        }

        /// <summary>
        /// Waits for the user, so the engine goes on only after the message is closed.
        /// </summary>
        public void OnMessageBox(string Message, int MessageType)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                MessageBox.Show(App.m_MainWnd, Message, App.ProductName, MessageBoxButton.OK,
                    MessageType == (int)TMediaProcessLogMessageType.lmtError ? MessageBoxImage.Error : MessageBoxImage.Information);
            }));
        }

        public void GetIsCanceled(out int pbIsCanceled)
        {
            pbIsCanceled = isCanceled ? 1 : 0;
        }

        /// <summary>
        /// Queued after everything the engine reported before, and after OnShowPage, so the time
        /// is measured from there; then moves on as Next does.
        /// </summary>
        public void OnFinish(int hrResult)
        {
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                result = hrResult;
                timeElapsed = EngineHelper.FormatTime((long)(DateTime.Now - startTime).TotalSeconds);
                IsRunning = false;

                if (IsCurrentPage)
                {
                    App.NextPressed = true;
                    _wizard.MoveNextCommand.Execute(null);
                }
            }));
        }

        public void SetMaxStages(int nMaxStages)
        {
            maxStages = nMaxStages;
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                OnPropertyChanged("MaxStages");
            }));
        }

        public void SetCurrentStage(int nStage)
        {
            currentStage = nStage;
            CurrDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                OnPropertyChanged("CurrentStage");
            }));
        }

        public void GetMaxStages(out int pnMaxStages)
        {
            pnMaxStages = maxStages;
        }

        public void GetCurrentStage(out int pnStage)
        {
            pnStage = currentStage;
        }

        /// <summary>
        /// A password is asked through PasswordModal, any other text through a plain input box.
        /// bRet is 1 when the user confirmed.
        /// </summary>
        public void OnMessageEdit(string Caption, string Label, out string Text, int TextSize, string ImageFile, int IsPassword, out int bRet)
        {
            string text = "";
            bool given = false;

            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                if (IsPassword != 0)
                {
                    PasswordModal pswWindow = new PasswordModal();
                    pswWindow.Owner = App.m_MainWnd;
                    pswWindow.Title = Caption;
                    pswWindow.ShowDialog();
                    given = pswWindow.Result == WndResult.OK;
                    text = pswWindow.Password;
                }
                else
                {
                    Window inputWindow = new Window();
                    inputWindow.Owner = App.m_MainWnd;
                    inputWindow.Title = Caption;
                    inputWindow.SizeToContent = SizeToContent.WidthAndHeight;
                    inputWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    TextBox textBox = new TextBox();
                    textBox.MinWidth = 250;
                    if (TextSize > 0)
                        textBox.MaxLength = TextSize;
                    Button okButton = new Button();
                    okButton.Content = "OK";
                    okButton.IsDefault = true;
                    okButton.Click += delegate { inputWindow.DialogResult = true; };
                    Button cancelButton = new Button();
                    cancelButton.Content = "Cancel";
                    cancelButton.IsCancel = true;

                    StackPanel buttons = new StackPanel();
                    buttons.Orientation = Orientation.Horizontal;
                    buttons.HorizontalAlignment = HorizontalAlignment.Right;
                    buttons.Children.Add(okButton);
                    buttons.Children.Add(cancelButton);
                    StackPanel panel = new StackPanel();
                    panel.Children.Add(new TextBlock { Text = Label });
                    panel.Children.Add(textBox);
                    panel.Children.Add(buttons);
                    inputWindow.Content = panel;
                    textBox.Focus();

                    given = inputWindow.ShowDialog() == true;
                    text = textBox.Text;
                }
            }));

            Text = text;
            bRet = given ? 1 : 0;
        }

        #endregion
    }
}
