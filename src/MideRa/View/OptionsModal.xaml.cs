/*
 * Options window that creates its own OptionsWindow view model. OK applies the changes and closes,
 * while the close button or Escape closes without applying them. Pressing the left button on the
 * grid lets the user drag the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for OptionsModal.xaml
    /// </summary>
    public partial class OptionsModal : Window
    {
        public OptionsModal()
        {
            InitializeComponent();

            this.DataContext = new ViewModel.OptionsWindow(); 
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ((ViewModel.OptionsWindow)DataContext).ApplyChanges();
            Close();
        }
        
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is down, which this handler's event
            // ensures.
            this.DragMove();
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
