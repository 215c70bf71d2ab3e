using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MideRa.Utils;
using EngineLib;

namespace MideRa.ViewModel
{
    /// <summary>
    /// First page of the copy wizard: the source drive (any drive holding a disc), the target
    /// drive and speed from DeviceInfo's writable list, and the copy options.
    /// </summary>
    class DiscCopyPage : DeviceInfo
    {
        private ObservableCollection<ViewModelItem<IPhysicalDevice>> sourcePhysicalDevicesCollection;
        private ViewModelItem<IPhysicalDevice> currentSourcePhysicalDevice;
        private string imagePath;
        private int copyOnFly;
        private int finalize;
        private int clearOnFinish;

        public DiscCopyPage(MideRa wizard) : base(wizard)
        {
            PageName = string.Empty;
            sourcePhysicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>();

            // The image kept between reading and writing goes to the folder of the last grab, or
            // to the temp folder.
            string folder = Settings.GetString("GuiNamespace", "SaveImageFolder", "");
            if (folder == "")
                folder = Path.GetTempPath();
            imagePath = folder + "image.mds";
        }

        #region Source drive

        public ObservableCollection<ViewModelItem<IPhysicalDevice>> SourcePhysicalDevices
        {
            get { return sourcePhysicalDevicesCollection; }
        }

        public ViewModelItem<IPhysicalDevice> CurrentSourcePhysicalDevice
        {
            get { return currentSourcePhysicalDevice; }
            set
            {
                if (currentSourcePhysicalDevice == value)
                    return;
                currentSourcePhysicalDevice = value;
                OnPropertyChanged("CurrentSourcePhysicalDevice");
                OnPropertyChanged("CopyOnFlyEnabled");
                OnPropertyChanged("CopyOnFly");
                OnPropertyChanged("NextIsEnabled");
                _wizard.RefreshCommands();
            }
        }

        /// <summary>
        /// Lists every drive that holds a disc, read-only ones too, and keeps the chosen one by
        /// engine id.
        /// </summary>
        private void CreateSourceDeviceCollection()
        {
            string id = (currentSourcePhysicalDevice != null && currentSourcePhysicalDevice.Value != null)
                ? currentSourcePhysicalDevice.Value.GetId() : null;

            var collection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>();
            IPhysicalDeviceCollection physDevices = App.daemonEngine.GetDeviceManager().GetPhysicalDevices();
            var nCount = physDevices.GetCount();
            for (var i = 0; i < nCount; i++)
            {
                IPhysicalDevice device = physDevices.GetItem(i);
                IDeviceInfo info = device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
                DiskType diskType = info.GetDiskType();
                if (info.GetModel() != "" && diskType != DiskType.dtNO_MEDIA && diskType != DiskType.dtUNKNOWN)
                    collection.Add(new ViewModelItem<IPhysicalDevice>(EngineHelper.GetPhysicalDeviceName(device), device));
            }
            sourcePhysicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>(collection.OrderBy(device => device.DisplayName));
            OnPropertyChanged("SourcePhysicalDevices");

            // Selected after the list is replaced, since the combo box may clear its selection
            // when its items change.
            ViewModelItem<IPhysicalDevice> current = sourcePhysicalDevicesCollection.FirstOrDefault(device => device.Value.GetId() == id);
            if (current == null)
                current = sourcePhysicalDevicesCollection.FirstOrDefault();
            CurrentSourcePhysicalDevice = current;
        }

        /// <summary>
        /// Re-reads both lists: the source drives now, the target drives through DeviceInfo.
        /// </summary>
        public void RefreshAllDevices()
        {
            CreateSourceDeviceCollection();
            RefreshDevices();
        }

        /// <summary>
        /// Each time DeviceInfo reads the target drive (scans, device changes, a new choice) the
        /// source list is read again, so a disc inserted meanwhile shows up.
        /// </summary>
        protected override void GetDeviceInfo()
        {
            base.GetDeviceInfo();
            CreateSourceDeviceCollection();
        }

        #endregion

        #region Copy options

        /// <summary>
        /// Nonzero copies straight from drive to drive without the image in between; reads as 0
        /// while CopyOnFlyEnabled is false.
        /// </summary>
        public int CopyOnFly
        {
            get { return CopyOnFlyEnabled ? copyOnFly : 0; }
            set
            {
                if (copyOnFly == value)
                    return;
                copyOnFly = value;
                OnPropertyChanged("CopyOnFly");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Copying on the fly needs two drives: reading and writing one drive goes through the
        /// image.
        /// </summary>
        public bool CopyOnFlyEnabled
        {
            get
            {
                if (CurrentSourcePhysicalDevice == null || CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                    return false;
                return CurrentSourcePhysicalDevice.Value.GetId() != CurrentPhysicalDevice.Value.GetId();
            }
        }

        public int Finalize
        {
            get { return finalize; }
            set
            {
                if (finalize == value)
                    return;
                finalize = value;
                OnPropertyChanged("Finalize");
            }
        }

        /// <summary>
        /// Nonzero deletes the image once the copy is written.
        /// </summary>
        public int ClearOnFinish
        {
            get { return clearOnFinish; }
            set
            {
                if (clearOnFinish == value)
                    return;
                clearOnFinish = value;
                OnPropertyChanged("ClearOnFinish");
            }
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

        #endregion

        /// <summary>
        /// Checks run in order and the first failure sets ErrorText; it is cleared only when all
        /// pass. The wizard reads source, target and speed without null checks.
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

            // No source disc, or no disc in the target drive.
            if (CurrentSourcePhysicalDevice == null || CurrentSourcePhysicalDevice.Value == null ||
                CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN)
            {
                ErrorText = Localization.GetString(4386);
                return false;
            }

            // The target disc must take the copy; with one drive for both, the engine asks for
            // the blank disc once the source is read into the image.
            bool sameDrive = CurrentSourcePhysicalDevice.Value.GetId() == CurrentPhysicalDevice.Value.GetId();
            if ((!selectedDeviceIsWritable && !sameDrive) || CurrentSpeed == null)
            {
                ErrorText = Localization.GetString(4369);
                return false;
            }

            if (CopyOnFly == 0 && imagePath.Trim() == "")
            {
                ErrorText = Localization.GetString(4108);
                return false;
            }

            ErrorText = "";
            return true;
        }

        /// <summary>
        /// Next uses the copy button's caption from the home screen, and Back the home caption.
        /// </summary>
        protected override string GetNextButtonText()
        {
            return Localization.GetString((int)ErrorLocalization.txts.WIZARD_COPY_DISC_TITLE);
        }

        protected override string GetPrevButtonText()
        {
            return Localization.GetString(8429);
        }
    }
}
