/*
 * Pairs the drive chosen through the inherited drive logic with an image file to burn, and decides
 * whether the wizard may move on. Setting ImagePath asks the engine for the image size, which
 * becomes PlannedSpace and so drives the base class's capacity chart and panel status.
 * CanMoveToNextPage runs a fixed chain of checks on drive, media, used space, path, capacity and
 * the engine's image check, and puts the first failure into ErrorText. MoveNextPageCommandExecute
 * repeats the key checks with message boxes, asks for a password while the engine rejects it, and
 * records the chosen drive's index in App.CurrentDevice.
 */
using System;
using System.Windows;
using MideRa.Utils;
using MideRa.View;
using DTEngine;
using EngineLib;

namespace MideRa.ViewModel
{
    class DeviceAndImagePage : DeviceInfo
    {
        /// <summary>
        /// Passed to every CheckImageFile call. It is a plain field with no change notification. It
        /// is emptied by the constructor and again at the start of each next-page attempt, and is
        /// set from the password dialog.
        /// </summary>
        public string Password;
        string imagePath;
        long _imageSizeBytes;

        /// <summary>
        /// The setter does not compare old and new values, so assigning the same path still reruns
        /// the size lookup. The size is recalculated before NextIsEnabled is raised, so listeners
        /// see the new planned space and panel status.
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value; 
                RecalculateImageSize();
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Forwards the size to PlannedSpace, whose setter recomputes the chart angle and panel
        /// status. Example: an 800 MB image with a disc of 0 used and 700 MB free gives
        /// ExceededSpaceShow, which CanMoveToNextPage then refuses.
        /// </summary>
        public long ImageSizeBytes
        {
            get { return _imageSizeBytes; }
            set
            {
                _imageSizeBytes = value;
                PlannedSpace = _imageSizeBytes;
                OnPropertyChanged("ImageSizeBytes");
            }
        }

        /// <summary>
        /// Any exception from the size lookup is treated as a size of 0, which leaves no planned
        /// fill. An empty path is therefore not reported here; CanMoveToNextPage reports it
        /// instead.
        /// </summary>
        private void RecalculateImageSize()
        {
            try
            {
                ImageSizeBytes = EngineHelper.GetImageSize(ImagePath);
            }
            catch (Exception)
            {
                ImageSizeBytes = 0;
            }
        }

        /// <summary>
        /// Visible only for a rewritable disc that already holds data; in that case
        /// CanMoveToNextPage also requires NeedErase to be nonzero.
        /// </summary>
        public Visibility ControlsForNotEmpty
        {
            get { return !EngineHelper.IsRWDisc(CurrentDiskType) || CurrentDiscUsedSpace == 0
                ? Visibility.Hidden
                : Visibility.Visible; }
        }
        
        public string DiscNotEmptyString
        {
            get { return Localization.GetString(8192); }
        }

        /// <summary>
        /// Both strings start empty because CanMoveToNextPage calls imagePath.Trim() and must not
        /// see null on the first check.
        /// </summary>
        public DeviceAndImagePage(MideRa wizard)
            : base(wizard)
        {
            Password = "";
            imagePath = "";
        }

        /// <summary>
        /// Clears the page name after the base show, replacing the name set in the DeviceInfo
        /// constructor.
        /// </summary>
        public override void OnShowPage()
        {
            base.OnShowPage();
            PageName = string.Empty;
        }

        public override bool MovePrevPageCommandExecute()
        {
            return false;
        }

        /// <summary>
        /// The order matters: later steps dereference CurrentPhysicalDevice.Value and call the
        /// engine, so the null and media checks must come first.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            if (CurrentPhysicalDevice == null)
                return false;

            // Placeholder entries have a null Value. Only the entry named with localized string
            // 8324, the one GetDeviceInfo adds when no drive is listed, shows its name as the
            // error.
            if (CurrentPhysicalDevice.Value == null)
            {
                if (CurrentPhysicalDevice.DisplayName == Localization.GetString(8324))
                    ErrorText = CurrentPhysicalDevice.DisplayName;
                return false;
            }

            if (CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN)
            {
                if (CurrentPhysicalDevice.Value != null)
                    ErrorText = Localization.GetString(4386);
                else
                    ErrorText = "";
                return false;
            }

            // Must stay ahead of the next check, which also matches this case; a full
            // non-rewritable disc gets its own message instead of the partly-used one.
            if (!EngineHelper.IsRWDisc(CurrentDiskType) && CurrentDiscUsedSpace != 0 && CurrentDiscFreeSpace == 0)
            {
                ErrorText = Localization.GetString(8238);
                return false;
            }

            if (!EngineHelper.IsRWDisc(CurrentDiskType) && CurrentDiscUsedSpace != 0)
            {
                ErrorText = Localization.GetString(4369);
                return false;
            }

            if (ControlsForNotEmpty == Visibility.Visible && NeedErase == 0)
            {
                ErrorText = Localization.GetString(4369);
                return false;
            }

            // A path made only of whitespace counts as empty.
            if(imagePath.Trim() == "")
            {
                ErrorText = Localization.GetString(4108);
                return false;
            }

            // This status comes from PlannedSpace, which is set from the image size through
            // ImageSizeBytes.
            if (InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow)
            {
                ErrorText = Localization.GetString(4438);
                return false;
            }
            // The same media size that GetDeviceInfo stores as CurrentDiscUsedSpace, passed to the
            // engine's image check.
            var currSize = CurrentPhysicalDevice.Value.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetMediaInfo().GetSize();

            bool bOk = false;
            var mountResult = MountResult.mrFailed;
            // mrInvalidPassword counts as success here; the password is asked for in
            // MoveNextPageCommandExecute. mrFailed and mrAccessDenied refuse the image, as the
            // same check would only give them again.
            while (!bOk)
            {
                IMediaManager mediaMngr = App.daemonEngine.GetMediaManager();
                mediaMngr.CheckImageFile(ImagePath, Password, currSize, out mountResult);
                if (mountResult == MountResult.mrFailed || mountResult == MountResult.mrAccessDenied)
                {
                    ErrorText = Localization.GetString(8147);
                    return false;
                }
                // Either accepted result ends the loop after one pass; any other result repeats
                // the check.
                bOk = mountResult == MountResult.mrSuccess || mountResult == MountResult.mrInvalidPassword; 
            }

            // Audio images are refused unless the top-level disc reports itself as a CD.
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                if(CurrentPhysicalDevice.Value.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetDiskIsCD() != (int)BoolType.TRUE)
                    if (EngineHelper.IsAudioImage(ImagePath))
                    {
                        ErrorText = Localization.GetString(8257);
                        return false;
                    }

            // The error text is cleared only when every check has passed.
            ErrorText = "";
            return true;
        }

        public override bool MoveNextPageCommandExecute()
        {
            if (!EngineHelper.IsRWDisc(CurrentDiskType) && CurrentDiscUsedSpace != 0)
            {
                MessageBox.Show(Localization.GetString(4369), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            var currSize = CurrentPhysicalDevice.Value.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetMediaInfo().GetSize();

            var mountResult = MountResult.mrFailed;
            // Cleared so the first check runs without a password and a password from an earlier
            // attempt is not reused.
            Password = ""; 
            
            // Repeats until the check returns mrSuccess, prompting for the password each time it
            // is rejected; a dialog closed without OK cancels, and a failed or denied image stops.
            while (mountResult != MountResult.mrSuccess)
            {
                IMediaManager mediaMngr = App.daemonEngine.GetMediaManager();
                mediaMngr.CheckImageFile(ImagePath, Password, currSize, out mountResult);
                if(mountResult == MountResult.mrFailed || mountResult == MountResult.mrAccessDenied)
                {
                    MessageBox.Show(Localization.GetString(8147), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                if (mountResult == MountResult.mrInvalidPassword)
                {
                    // A modal dialog owned by the main window; ShowDialog blocks until it is
                    // closed.
                    var pswWindow = new PasswordModal();
                    pswWindow.Owner = App.m_MainWnd;
                    pswWindow.ShowDialog();
                    if(pswWindow != null && pswWindow.Result != WndResult.OK)
                        return false;
                    // The entered password is used by the next pass of the loop.
                    Password = pswWindow.Password;
                }
            }

            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                if (CurrentPhysicalDevice.Value.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetDiskIsCD() != (int)BoolType.TRUE)
                    if (EngineHelper.IsAudioImage(ImagePath))
                    {
                        MessageBox.Show(Localization.GetString(8257), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

            // CreateDeviceCollection later reads this index to reselect the entry at that
            // position.
            App.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
            return true;
        }

        protected override string GetNextButtonText()
        {
            return Localization.GetString((int)ErrorLocalization.txts.WIZARD_DEVICE_PROP_BUTTON);
        }
        protected override string GetPrevButtonText()
        {
            return Localization.GetString(8429);
        }
    }
}
