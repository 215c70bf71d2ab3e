/*
 * Shows a save dialog for choosing where a disc image is written. It starts from the path already
 * typed in the text box and forces that path's extension to the image type selected in the
 * DiscImagingPage view model. The extension picks a localized description for the dialog filter,
 * and the typed folder becomes the start folder when it exists. A confirmed name is written back
 * to the view model's ImagePath, and the refresh button forwards to RefreshDevices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace MideRa.View
{
    public partial class DiscImagingPageView : System.Windows.Controls.UserControl
    {
        public DiscImagingPageView()
        {
            InitializeComponent();
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = imageFileTextBox.Text;

            string extension = "";
            if (System.IO.Path.HasExtension(saveFileDialog.FileName))
            {
               extension= System.IO.Path.GetExtension(saveFileDialog.FileName);               
               // Substring(1) drops the dot, and the comparison is case-sensitive against the
               // lowercased type, so disc.ISO with type ISO is also rewritten to disc.iso.
               // Likewise C:\img\disc.iso with type MDX becomes C:\img\disc.mdx.
               if (extension.Substring(1)!= ((ViewModel.DiscImagingPage)DataContext).CurrentImageTypeStr.ToLower())
               {
                   saveFileDialog.FileName = saveFileDialog.FileName.Substring(0, saveFileDialog.FileName.Length - extension.Length);
                   extension = "." + ((ViewModel.DiscImagingPage)DataContext).CurrentImageTypeStr.ToLower();
                   saveFileDialog.FileName += extension;
               }
            }
            else
            {
                // A name without an extension is left as typed, but the filter still uses the
                // current type's extension.
                extension = "." + ((ViewModel.DiscImagingPage)DataContext).CurrentImageTypeStr.ToLower();
            }

            string descr = "";
            // .mds and .mdf share one description. Any other extension keeps an empty description,
            // so the filter then shows only the pattern.
            switch (extension)
            {
                case ".mds":
                case ".mdf":
                    descr = DTEngine.Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_IMAGE_MDF_MDS_DESCR_FILE_MASK);
                    break;
                case ".mdx":
                    descr = DTEngine.Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_IMAGE_MDX_DESCR_FILE_MASK);
                    break;
                case ".iso":
                    descr = DTEngine.Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_IMAGE_ISO_DESCR_FILE_MASK);
                    break;
                case ".ape":
                    descr = DTEngine.Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_IMAGE_APE_DESCR_FILE_MASK);
                    break;
                default:
                    break;
            }
            
            // Builds the description|pattern pair the filter needs; for .iso the visible part ends
            // with (*.iso) and the pattern is *.iso.
            descr += " (*" + extension + ")" + "|" + "*" + extension;
            saveFileDialog.Filter = descr;

            if (saveFileDialog.FileName != "")
            {
                // The folder part of the name becomes the start folder only if it exists. A bare
                // file name leaves the dialog's default folder.
                int lastSeparator = saveFileDialog.FileName.LastIndexOf('\\');
                if (lastSeparator >= 0)
                {
                    string path = saveFileDialog.FileName.Remove(lastSeparator);
                    if (System.IO.Directory.Exists(path))
                        saveFileDialog.InitialDirectory = path;
                }
            }

            Nullable<bool> result = saveFileDialog.ShowDialog();
            // Only a confirmed dialog updates ImagePath.
            if (result == true && result.HasValue)
            {
                ((ViewModel.DiscImagingPage)DataContext).ImagePath = saveFileDialog.FileName;
            }
        }

        private void RefreshDevice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ViewModel.DiscImagingPage)DataContext).RefreshDevices();
        }    

    }
}
