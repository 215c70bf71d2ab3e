/*
 * Code-behind for the disc copy page that sends its two buttons to the DiscCopyPage view model
 * held in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace MideRa.View
{
	/// <summary>
	/// Interaction logic for DiscCopyPageView.xaml
	/// </summary>
	public partial class DiscCopyPageView : UserControl
	{
		public DiscCopyPageView()
		{
			this.InitializeComponent();			
		}

		private void browseButton_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
			if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Keeps only the file name of the current image path and puts it in the chosen
				// folder, adding a backslash unless the folder already ends in one: disc.iso with
				// D:\Images gives D:\Images\disc.iso, and with D:\ gives D:\disc.iso.
				string fileName = System.IO.Path.GetFileName(((ViewModel.DiscCopyPage)this.DataContext).ImagePath);
				if (FBD.SelectedPath.Substring(FBD.SelectedPath.Length - 1) == "\\")
					((ViewModel.DiscCopyPage)this.DataContext).ImagePath = FBD.SelectedPath + fileName;
				else
					((ViewModel.DiscCopyPage)this.DataContext).ImagePath = FBD.SelectedPath + "\\" + fileName;
			}
		}

		private void RefreshDevice_Click(object sender, RoutedEventArgs e)
		{
			((ViewModel.DiscCopyPage)this.DataContext).RefreshAllDevices();
		}							
	}
}
