/*
 * Code-behind for the erase-device view, declared here as WriteDeviceView. Its refresh button asks
 * the EraseDevicePage view model in DataContext to reload the device list.
 */
using System.Windows;
using System.Windows.Controls;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for EraseDeviceView.xaml
    /// </summary>
    public partial class WriteDeviceView : System.Windows.Controls.UserControl
    {
        public WriteDeviceView()
        {
            InitializeComponent();
        }

        private void RefreshDevice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ViewModel.EraseDevicePage)this.DataContext).RefreshDevices();
        }
    }
}
