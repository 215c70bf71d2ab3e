/*
 * Code-behind for a WPF user control. Its refresh button asks the DataDevicePage view model in
 * DataContext to reload the device list.
 */
using System.Windows;
using System.Windows.Controls;

namespace MideRa.View
{
    public partial class DataDevicePageView : System.Windows.Controls.UserControl
    {
        public DataDevicePageView()
        {
            InitializeComponent();
        }

        private void RefreshDevice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ViewModel.DataDevicePage)DataContext).RefreshDevices();
        }

    }
}
