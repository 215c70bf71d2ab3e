/*
 * Shows a modal WPF wait window that runs caller-supplied work on a BackgroundWorker and hands the
 * worker's events back to caller callbacks. ShowDialogStatic builds the window, starts the worker,
 * then blocks in ShowDialog. The work callback gets ReportProgress, which both pushes progress and
 * tells the work whether to stop. When the work finishes, an error box may be shown, the
 * completion callback runs and the window closes. The Cancel button requests cancellation, runs
 * its callback and closes the window at once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation; 

namespace MideRa
{
    /// <summary>
    /// Interaction logic for WaitDialog.xaml
    /// </summary>
    public partial class WaitDialog : Window
    {
        // ButtonCancel Delegate
        public delegate void ButtonCancelDelegate(object sender, RoutedEventArgs e);
        private ButtonCancelDelegate m_buttonCancelRoutine = null;

        // DoWork Delegate
        public delegate void DoWorkDelegate(object sender, DoWorkEventArgs e, ReportProgressDelegate reportProgress, ref BackgroundWorker rBackgroundWorker);
        private DoWorkDelegate m_DoWorkRoutine;

        // ReportProgress Delegate
        public delegate bool ReportProgressDelegate(int progress);

        // RunWorkerCompleted Delegate
        public delegate void RunWorkerCompletedDelegate(object sender, RunWorkerCompletedEventArgs e);
        private RunWorkerCompletedDelegate m_RunWorkerCompletedRoutine;

        // ProgressChanged Delgate
        public delegate void ProgressChangedDelegate(object sender, ProgressChangedEventArgs e);
        private ProgressChangedDelegate m_ProgressChangedRoutine;


        /// <summary>
        /// Overwritten by every ShowDialogStatic call, so it holds only the most recently created
        /// dialog.
        /// </summary>
        private static WaitDialog m_WaitDialog;

        private BackgroundWorker backgroundWorker;

        public static void ShowDialogStatic(Window owner, ButtonCancelDelegate buttonCancelRoutine = null, 
                                                            DoWorkDelegate doWorkRoutine = null,
                                                            RunWorkerCompletedDelegate runWorkerCompletedRoutine = null, 
                                                            ProgressChangedDelegate progressChangedRoutine = null, 
                                                            String mainText = "Please wait while processing...", 
                                                            String cancelButtonText = "Cancel", 
                                                            Object input = null)
        {
            // create WaitDialog
            m_WaitDialog = new WaitDialog(owner, buttonCancelRoutine, doWorkRoutine, runWorkerCompletedRoutine, progressChangedRoutine, mainText, cancelButtonText);

            // The worker must start before ShowDialog, because ShowDialog blocks until the window
            // closes. Started afterwards, the work would only begin once the dialog was gone.
            m_WaitDialog.RunWorkerAsync(input);
            m_WaitDialog.ShowDialog();
        }

        private WaitDialog(Window owner, ButtonCancelDelegate buttonCancelRoutine=null, 
                                           DoWorkDelegate doWorkRoutine=null,
                                           RunWorkerCompletedDelegate runWorkerCompletedRoutine=null,                                            
                                           ProgressChangedDelegate progressChangedRoutine=null,
                                           String mainText = "Please wait while processing...",
                                           String cancelButtonText = "Cancel")
        {
            InitializeComponent();
            this.Owner = owner;
            this.labelWait.Text = mainText;
            this.buttonCancelText.Text = cancelButtonText;
            // The worker is looked up by key among the window's resources, and FindResource throws
            // if that key is missing.
            this.backgroundWorker = (BackgroundWorker)this.FindResource("backgroundWorker");

            m_buttonCancelRoutine = buttonCancelRoutine;
            m_DoWorkRoutine = doWorkRoutine;
            m_RunWorkerCompletedRoutine = runWorkerCompletedRoutine;
            m_ProgressChangedRoutine = progressChangedRoutine;
        }

        public void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets CancellationPending, so the work keeps running until it checks
            // that flag, for example through ReportProgress. The window closes without waiting for
            // it. CancelAsync throws if the worker does not support cancellation.
            this.backgroundWorker.CancelAsync();
            if (m_buttonCancelRoutine != null)
            {
                m_buttonCancelRoutine(sender, e);
            }

            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void RunWorkerAsync(Object input)
        {
            backgroundWorker.RunWorkerAsync(input);
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (m_DoWorkRoutine != null)
            {
                // The callback gets ReportProgress and the worker itself by ref, so it can report
                // progress or check cancellation directly.
                m_DoWorkRoutine(sender, e, ReportProgress, ref backgroundWorker);
            }

            // Setting e.Cancel makes RunWorkerCompleted see Cancelled as true, which suppresses
            // the error message box below.
            if (this.backgroundWorker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // if it was not a manual cancelling from the user
            if (!e.Cancelled && e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "An error occured", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // The completion callback runs after any error box has been dismissed and before the
            // window closes.
            if (m_RunWorkerCompletedRoutine != null)
            {
                m_RunWorkerCompletedRoutine(sender, e);
            }

            Close();
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (m_ProgressChangedRoutine != null)
            {
                m_ProgressChangedRoutine(sender, e);
            }
        }


        /// <summary>
        /// Returns false once cancellation is pending, so a work loop can stop; otherwise it
        /// returns true. For example, a call with 40 during a pending cancel reports nothing and
        /// returns false. When progress reporting is turned off on the worker, the value is dropped
        /// silently.
        /// </summary>
        private bool ReportProgress(int progress)
        {
            // if began cancelling, interrupt
            if (this.backgroundWorker != null)
            {
                if (this.backgroundWorker.CancellationPending == true)
                {
                    return false;
                }
                else if (this.backgroundWorker.WorkerReportsProgress == true)
                {
                    // The worker raises ProgressChanged in turn, which reaches the caller's
                    // progress callback through backgroundWorker_ProgressChanged.
                    this.backgroundWorker.ReportProgress(progress);
                }
            }
            return true;
        }
    }
}
