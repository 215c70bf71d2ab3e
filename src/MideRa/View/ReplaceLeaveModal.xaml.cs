using System.Windows;

namespace MideRa.View
{
    /// <summary>
    /// Asks what to do with an item whose name is already in the target folder.
    /// </summary>
    public partial class ReplaceLeaveModal : Window
    {
        /// <summary>
        /// Stays NotDefined when the window is closed by its X.
        /// </summary>
        private AddResult result = AddResult.NotDefined;

        public ReplaceLeaveModal()
        {
            InitializeComponent();
        }

        public void SetText(string message)
        {
            messageText.Text = message;
        }

        public AddResult Result()
        {
            return result;
        }

        private void Answer(AddResult answer)
        {
            result = answer;
            Close();
        }

        private void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(AddResult.Replace);
        }

        private void ReplaceAllButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(AddResult.ReplaceAll);
        }

        private void LeaveButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(AddResult.Leave);
        }

        private void LeaveAllButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(AddResult.LeaveAll);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(AddResult.Cancel);
        }
    }
}
