using System;
using System.Collections.Generic;
using MideRa.Utils;
using EngineLib;

namespace MideRa.ViewModel
{
    /// <summary>
    /// First page of the grab wizard: the drive to read (read-only drives too), the image file and
    /// its type, and whether bad blocks are skipped.
    /// </summary>
    class DiscImagingPage : DeviceInfo
    {
        private string imagePath;
        private int skipBadBlocks;
        private List<ViewModelItem<string>> availableImageTypes;
        private ViewModelItem<string> currentImageType;

        public DiscImagingPage(MideRa wizard) : base(wizard)
        {
            PageName = string.Empty;

            // The types the view's save dialog knows; the value is the extension in capitals.
            availableImageTypes = new List<ViewModelItem<string>>();
            availableImageTypes.Add(new ViewModelItem<string>(Localization.GetString((int)ErrorLocalization.txts.WIZARD_IMAGE_MDF_MDS_DESCR_FILE_MASK) + " (*.mds)", "MDS"));
            availableImageTypes.Add(new ViewModelItem<string>(Localization.GetString((int)ErrorLocalization.txts.WIZARD_IMAGE_MDX_DESCR_FILE_MASK) + " (*.mdx)", "MDX"));
            availableImageTypes.Add(new ViewModelItem<string>(Localization.GetString((int)ErrorLocalization.txts.WIZARD_IMAGE_ISO_DESCR_FILE_MASK) + " (*.iso)", "ISO"));
            availableImageTypes.Add(new ViewModelItem<string>(Localization.GetString((int)ErrorLocalization.txts.WIZARD_IMAGE_APE_DESCR_FILE_MASK) + " (*.ape)", "APE"));
            currentImageType = availableImageTypes[0];

            // The wizard stores the folder of the last grab with its trailing backslash; an empty
            // one falls back to the Documents folder.
            string folder = Settings.GetString("GuiNamespace", "SaveImageFolder", "");
            if (folder == "")
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\";
            imagePath = folder + "image." + CurrentImageTypeStr.ToLower();
        }

        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                if (imagePath == value)
                    return;
                imagePath = value;
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// An int for IGrabParameters.SetSkipBadBlocks: nonzero skips unreadable blocks.
        /// </summary>
        public int SkipBadBlocks
        {
            get { return skipBadBlocks; }
            set
            {
                if (skipBadBlocks == value)
                    return;
                skipBadBlocks = value;
                OnPropertyChanged("SkipBadBlocks");
            }
        }

        public List<ViewModelItem<string>> AvailableImageTypes
        {
            get { return availableImageTypes; }
        }

        /// <summary>
        /// Choosing a type changes the extension of the image path to match it.
        /// </summary>
        public ViewModelItem<string> CurrentImageType
        {
            get { return currentImageType; }
            set
            {
                if (currentImageType == value || value == null)
                    return;
                currentImageType = value;
                OnPropertyChanged("CurrentImageType");
                OnPropertyChanged("CurrentImageTypeStr");

                if (imagePath.Trim() != "")
                {
                    // Only a dot after the last backslash starts an extension: "C:\a.b\img" has
                    // none.
                    string path = imagePath;
                    int dot = path.LastIndexOf('.');
                    if (dot > path.LastIndexOf('\\'))
                        path = path.Remove(dot);
                    ImagePath = path + "." + CurrentImageTypeStr.ToLower();
                }
            }
        }

        /// <summary>
        /// The chosen type's extension in capitals, e.g. "ISO".
        /// </summary>
        public string CurrentImageTypeStr
        {
            get { return currentImageType.Value; }
        }

        /// <summary>
        /// Checks run in order and the first failure sets ErrorText; it is cleared only when all
        /// pass.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            if (CurrentPhysicalDevice == null)
                return false;

            if (CurrentPhysicalDevice.Value == null)
            {
                if (CurrentPhysicalDevice.DisplayName == Localization.GetString(8324))
                    ErrorText = CurrentPhysicalDevice.DisplayName;
                return false;
            }

            // The wizard reads the speed without a null check, so a disc without speeds is
            // refused like an empty drive.
            if (CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN || CurrentSpeed == null)
            {
                ErrorText = Localization.GetString(4386);
                return false;
            }

            if (imagePath.Trim() == "")
            {
                ErrorText = Localization.GetString(4108);
                return false;
            }

            ErrorText = "";
            return true;
        }

        /// <summary>
        /// Next uses the grab button's caption from the home screen, and Back the home caption.
        /// </summary>
        protected override string GetNextButtonText()
        {
            return Localization.GetString(8418);
        }

        protected override string GetPrevButtonText()
        {
            return Localization.GetString(8429);
        }
    }
}
