/*
 * Acts as the device page of the erase wizard. It offers two erase kinds, quick and full, built on
 * first access, and it decides whether Next is allowed from the chosen device and its media.
 * CanMoveToNextPage also sets the error text and whether speed selection is enabled, writing the
 * fields directly and raising the change notices itself. The Next handler stores the chosen
 * device's index in App.CurrentDevice, and the Back handler always returns false.
 */
using MideRa.Utils;
using EngineLib;
using System.Collections.Generic;

namespace MideRa.ViewModel
{
    internal class EraseDevicePage : DeviceInfo
    {
        private string _errorText = "";
        private List<ViewModelItem<EraseDiskType>> eraseTypeCollection;
        private ViewModelItem<EraseDiskType> currentEraseType;

        public EraseDevicePage(MideRa wizard) : base(wizard)
        {
            this.PageName = string.Empty;
        }

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                // Assigning an equal value raises no change notice.
                if (_errorText == value)
                    return;
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        public override bool MovePrevPageCommandExecute()
        {
            return false;
        }

        public override bool MoveNextPageCommandExecute()
        {
            // Stores the device's position in PhysicalDevices so that later steps can find it.
            App.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
            return true;
        }

        void CreateEraseTypeCollection()
        {
            eraseTypeCollection = new List<ViewModelItem<EraseDiskType>>();
            eraseTypeCollection.Add(new ViewModelItem<EraseDiskType>(DTEngine.Localization.GetString(4380), EraseDiskType.edQuick));
            eraseTypeCollection.Add(new ViewModelItem<EraseDiskType>(DTEngine.Localization.GetString(4381), EraseDiskType.eqFull));
            // Quick erase is preselected.
            currentEraseType = eraseTypeCollection[0];
        }

        /// <summary>
        /// CanMoveToNextPage writes this field without using the SpeedEnabled setter, so it raises
        /// SpeedEnabled itself.
        /// </summary>
        bool _isSpeedEnabled;

        public override bool CanMoveToNextPage()
        {
            if (CurrentPhysicalDevice == null)
                return false;

            if (CurrentPhysicalDevice.Value == null)
            {
                // An entry with no engine device shows its display name as the error only when
                // that name equals localized string 8324, and otherwise the error text is left
                // unchanged.
                if (CurrentPhysicalDevice.DisplayName == DTEngine.Localization.GetString(8324))
                {
                    _errorText = CurrentPhysicalDevice.DisplayName;
                    OnPropertyChanged("ErrorText");
                }
                return false;
            }

            // No media, unknown media or an empty device list blocks Next, and with a device
            // present this shows the no-media message and turns speed off.
            if ((CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN || physicalDevicesCollection == null || physicalDevicesCollection.Count == 0))
            {
                if (CurrentPhysicalDevice.Value != null)
                {
                    _errorText = DTEngine.Localization.GetString(4386);
                    _isSpeedEnabled = false;
                }
                else
                    _errorText = "";
                OnPropertyChanged("ErrorText");
                OnPropertyChanged("SpeedEnabled");
                return false;
            }

            // Only rewritable media let Next proceed. Speed selection follows the same test, and
            // non-RW media block Next with no error shown.
            bool isRW = EngineHelper.IsRWDisc(CurrentDiskType);

            if (!isRW)
                _isSpeedEnabled = false;
            else
                _isSpeedEnabled = true;
            OnPropertyChanged("SpeedEnabled");

            if (!isRW)
            {
                _errorText = "";
                OnPropertyChanged("ErrorText");
                return false;
            }

            // Clears any earlier message once the media passes every check.
            _errorText = "";
            OnPropertyChanged("ErrorText");
            return true;
        }

        protected override string GetNextButtonText()
        {
            return DTEngine.Localization.GetString(8101);
        }

        protected override string GetPrevButtonText()
        {
            return DTEngine.Localization.GetString(8429);
        }

        public bool SpeedEnabled
        {
            set
            {
                if (_isSpeedEnabled == value)
                    return;
                _isSpeedEnabled = value;
                OnPropertyChanged("SpeedEnabled");
            }

            get
            {
                return _isSpeedEnabled;
            }
        }

        public List<ViewModelItem<EraseDiskType>> EraseTypeCollection
        {
            get
            {
                // Built on first read, so the list is created once per page.
                if (eraseTypeCollection == null)
                    CreateEraseTypeCollection();
                return eraseTypeCollection;
            }
        }

        public ViewModelItem<EraseDiskType> CurrentEraseType
        {
            get
            {
                return currentEraseType;
            }

            set
            {
                if (currentEraseType == value)
                    return;
                currentEraseType = value;
                OnPropertyChanged("CurrentEraseType");
            }
        }
    }
}
