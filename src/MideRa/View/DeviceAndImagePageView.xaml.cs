/*
 * Lets the user pick an image file to read, either by browsing or by dropping a file on the path
 * text box, and passes the chosen path to the DeviceAndImagePage view model held in DataContext.
 * Both routes use the file mask from EngineHelper.GetReadImageMask: the browse dialog uses it as
 * its filter, and the drop handler searches it for the dropped file's extension. The refresh
 * button forwards to the view model's RefreshDevices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using MideRa.Utils;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for DeviceAndImagePageView.xaml
    /// </summary>
    public partial class DeviceAndImagePageView : System.Windows.Controls.UserControl
    {
        public DeviceAndImagePageView()
        {
            InitializeComponent();
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // The mask string serves as the dialog filter, and CheckFileExists limits the result
            // to files that exist.
            openFileDialog.Filter = EngineHelper.GetReadImageMask();
            openFileDialog.CheckFileExists = true;
            Nullable<bool> result = openFileDialog.ShowDialog();
            // ShowDialog returns true only when the user confirms, so cancelling leaves ImagePath
            // as it was.
            if (result == true && result.HasValue)
            {
                ((ViewModel.DeviceAndImagePage)DataContext).ImagePath = openFileDialog.FileName;
            }
        }

        private void RefreshDevice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ViewModel.DeviceAndImagePage)DataContext).RefreshDevices();
        }

        private void imageFileTextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            
            // Every drag shows the copy cursor, whatever it carries. Marking the preview event
            // handled stops the text box's own drag handling from running.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        private void imageFileTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is used, and a drop that carries no files ends here.
            System.Collections.Specialized.StringCollection files = ((DataObject)e.Data).GetFileDropList();
            if (files.Count == 0) return;//if nothing but files was dropped
            string filepath = files[0];
            if (filepath.LastIndexOf('\\') < 0) return;//if entered bad path 
            string filedir = filepath.Remove(filepath.LastIndexOf('\\') + 1);//get file directory
            if (!Directory.Exists(filedir)) return;// if directory incorrect
            if (filepath.LastIndexOf('.') < 0) return;//if  no file extantion
            // For C:\img\disc.iso the directory is C:\img\ and filetype becomes *.iso, which must
            // appear somewhere in the mask for the path to be taken.
            string filetype = "*." + filepath.Remove(0, filepath.LastIndexOf('.') + 1);//get file extantion
            string masks = EngineHelper.GetReadImageMask();
            // Extensions are matched whatever their case, so "DISC.ISO" finds "*.iso".
            if (masks.IndexOf(filetype, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                ((ViewModel.DeviceAndImagePage)DataContext).ImagePath = filepath;
            }
        }


    }
}
