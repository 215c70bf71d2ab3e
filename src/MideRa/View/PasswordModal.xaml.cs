/*
 * Collects a password in a modal window. The public Password field follows the box as the user
 * types, and the OK and close buttons set Result before closing, so the caller reads both after
 * ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace MideRa.View
{
    public partial class PasswordModal : Window
    {
        public string Password = "";
        public WndResult Result;

        public PasswordModal()
        {
            InitializeComponent();
            imagePasswordBox.Focus();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user drag the borderless window by its border.
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Result = WndResult.Cancel;
            Close();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Password = imagePasswordBox.Password;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Result = WndResult.OK;
            Close();
        }
    }
}
