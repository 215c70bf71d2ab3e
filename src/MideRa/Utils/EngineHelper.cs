using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using EngineLib;

namespace MideRa.Utils
{
    /// <summary>
    /// Texts and rules the pages share: sizes, times, speeds, disc types, names and the engine's
    /// image files.
    /// </summary>
    static class EngineHelper
    {
        #region Texts

        private static readonly string[] SizeUnits = { "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Bytes below 1 KB as a whole number, larger sizes in the largest unit of 1024 that fits,
        /// with two decimals: 1536 gives "1.50 KB".
        /// </summary>
        public static string GetFileSizeString(long size)
        {
            if (size < 1024)
                return size + " bytes";
            double value = size;
            int unit = -1;
            while (value >= 1024 && unit < SizeUnits.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.00") + " " + SizeUnits[unit];
        }

        /// <summary>
        /// Seconds as "hh:mm:ss"; the finish page hides the line that shows FormatTime(0).
        /// </summary>
        public static string FormatTime(long seconds)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        public static string GetSpeed(TSpeed speed)
        {
            return speed.ulSpeedInKBps + " KB/s";
        }

        /// <summary>
        /// The file systems present on a disc, joined by " + "; "" when it has none.
        /// </summary>
        public static string GetFileSystemString(TDiskFileSystem fileSystem)
        {
            List<string> names = new List<string>();
            if (fileSystem.bISO9660Present != 0)
                names.Add("ISO9660");
            if (fileSystem.bJolietPresent != 0)
                names.Add("Joliet");
            if (fileSystem.bUDFPresent != 0)
                names.Add("UDF");
            return string.Join(" + ", names);
        }

        /// <summary>
        /// "(E:) Vendor Model"; "" for no drive.
        /// </summary>
        public static string GetPhysicalDeviceName(IPhysicalDevice device)
        {
            if (device == null)
                return "";
            IDeviceInfo info = device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
            string name = (info.GetVendor() + " " + info.GetModel()).Trim();
            sbyte letter = device.GetLetter();
            return letter == 0 ? name : "(" + (char)letter + ":) " + name;
        }

        #endregion

        #region Disc types

        public static bool IsRWDisc(DiskType diskType)
        {
            switch (diskType)
            {
                case DiskType.dtCDRW:
                case DiskType.dtDVDRAM:
                case DiskType.dtDVDRWRO:
                case DiskType.dtDVDRWSR:
                case DiskType.dtDVDPLUSRW:
                case DiskType.dtDDCDRW:
                case DiskType.dtBDRE:
                case DiskType.dtHDDVDRW:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsCDDisc(DiskType diskType)
        {
            return diskType == DiskType.dtCDROM || diskType == DiskType.dtCDR || diskType == DiskType.dtCDRW;
        }

        /// <summary>
        /// A recordable or rewritable disc: every type but the read-only ones, unknown and none.
        /// </summary>
        public static bool IsWritableDisc(DiskType diskType)
        {
            switch (diskType)
            {
                case DiskType.dtUNKNOWN:
                case DiskType.dtCDROM:
                case DiskType.dtDVDROM:
                case DiskType.dtDDCDROM:
                case DiskType.dtNO_MEDIA:
                case DiskType.dtBDROM:
                case DiskType.dtHDDVDROM:
                    return false;
                default:
                    return true;
            }
        }

        #endregion

        #region Image files

        /// <summary>
        /// The size of the data an image file holds, as the engine reads it.
        /// </summary>
        public static long GetImageSize(string imagePath)
        {
            IImageInfo imageInfo;
            App.daemonEngine.GetImageInfo(imagePath, out imageInfo);
            return imageInfo.GetMediaInfo().GetSize();
        }

        /// <summary>
        /// True when any track of the image is an audio track.
        /// </summary>
        public static bool IsAudioImage(string imagePath)
        {
            IImageInfo imageInfo;
            App.daemonEngine.GetImageInfo(imagePath, out imageInfo);
            if (imageInfo == null)
                return false;
            IMediaInfo mediaInfo = imageInfo.GetMediaInfo();
            for (int i = 0; i < mediaInfo.GetTracksNum(); i++)
                if (mediaInfo.GetTrack(i, 0).TrackType == TTrackType.ttAudio)
                    return true;
            return false;
        }

        /// <summary>
        /// An open-dialog filter of the image types the engine reads: all of them first, then one
        /// entry a type, such as "Standard ISO images (*.iso)|*.iso".
        /// </summary>
        public static string GetReadImageMask()
        {
            ISupportedImages images = App.daemonEngine.GetSupportedImages();
            List<string> masks = new List<string>();
            string types = "";
            for (int i = 0; i < images.GetCount(); i++)
            {
                ISupportedImage image = images.GetItem(i);
                masks.Add(image.GetMask());
                types += "|" + image.GetDescription() + " (" + image.GetMask() + ")|" + image.GetMask();
            }
            string all = string.Join(";", masks);
            return "(" + all + ")|" + all + types;
        }

        #endregion

        #region Files and names

        /// <summary>
        /// Lets the user choose one or more files; null when the dialog is cancelled. The filter
        /// may end in "||", as MFC's do.
        /// </summary>
        public static StringCollection ShowOpenDialog(string filter, string title)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = filter.TrimEnd('|');
            dialog.Title = title;
            dialog.Multiselect = true;
            if (dialog.ShowDialog() != true)
                return null;
            StringCollection files = new StringCollection();
            files.AddRange(dialog.FileNames);
            return files;
        }

        private const string InvalidNameChars = "\\/:*?\"<>|";

        /// <summary>
        /// A name for a file or folder on the disc: not empty, no control characters and none of
        /// \ / : * ? " &lt; &gt; |.
        /// </summary>
        public static bool IsFileFolderNameValid(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
                if (c < ' ' || InvalidNameChars.IndexOf(c) >= 0)
                    return false;
            return true;
        }

        /// <summary>
        /// The name itself when the list holds no node of that name, else the first free
        /// "name (2)", "name (3)", ...
        /// </summary>
        public static string GetUniqueFolderName(INodeList nodeList, string name)
        {
            string uniqueName = name;
            INode node;
            nodeList.FindNode(uniqueName, out node);
            for (int i = 2; node != null; i++)
            {
                uniqueName = name + " (" + i + ")";
                nodeList.FindNode(uniqueName, out node);
            }
            return uniqueName;
        }

        public static void TraceWrite(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        #endregion
    }
}
