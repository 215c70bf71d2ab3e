/*
 * Copies each PasswordBox's text into the ProtectedPropPage view model on every change, since
 * PasswordBox.Password is not a dependency property and cannot be bound.
 */
using MideRa.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for ProtectedPropPageView.xaml
    /// </summary>
    public partial class ProtectedPropPageView : UserControl
    {
        public ProtectedPropPageView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A null DataContext fails on the next line; any other type fails this cast.
            ProtectedPropPage ppage = (ProtectedPropPage)this.DataContext;            
            ppage.Password = passwordBox.Password;
        }

        private void PasswordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ProtectedPropPage ppage = (ProtectedPropPage)this.DataContext;
            ppage.PasswordConfirm = passwordBoxConfirm.Password;
        }
    }
}
