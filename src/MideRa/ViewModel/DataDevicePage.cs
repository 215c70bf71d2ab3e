/*
 * Runs the wizard page where the user picks a drive and disc for a burn project and sets options
 * such as project type, file system, finalize and verify. RefreshPage turns the wizard's project
 * type into the audio, bootable and protected flags, and nearly every rule below reads them.
 * CanMoveToNextPage decides whether Next is allowed and fills ErrorText, while
 * MoveNextPageCommandExecute repeats most of those checks with message boxes before committing the
 * device index and chosen project type. Several property getters change state when the view reads
 * them, so the order of reads affects CurrentProjectType, NeedErase and CurrentFileSystem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using MideRa.Utils;
using DTEngine;
using EngineLib;
namespace MideRa.ViewModel
{
    class DataDevicePage : DeviceInfo
    {
        /// <summary>
        /// Set in RefreshPage from the wizard type and never cleared in this class; they decide
        /// validation, visibility and default option values throughout the page.
        /// </summary>
        bool bProtected = false;
        bool bBootable = false;
        bool bAudio = false;
        /// <summary>
        /// Changed only through NeedErase, whose setter raises NextIsEnabled rather than its own
        /// name.
        /// </summary>
        private int _needErase = 0;
        protected List<ViewModelItemWithDescription<int>> availableProjectTypes;
        /// <summary>
        /// Holds an EditProjectTypeOption value, but the handlers store a list index here, so it
        /// matches the enum only while the list order matches it.
        /// </summary>
        public int CurrentProjectType;
       
        public DataDevicePage(MideRa wizard)
            : base(wizard)
		{
            // Zeroed before RefreshPage so that an audio wizard is the only case that starts with
            // Finalize set to 1.
            Finalize = 0;
            Verify = 0;
            DeleteFiles = 0;
            RefreshPage();
        }
		
		/// <summary>
		/// Sets a flag only when the wizard type matches it, then asks the view to reread NeedErase
		/// and DiscNotEmptyString, whose values depend on those flags.
		/// </summary>
		private void RefreshPage()
		{
            if (_wizard.WizardType == ProjectType.BurnAudio)
			{
                Finalize = 1;
                bAudio = true;
			}
            if (_wizard.WizardType == ProjectType.BurnProtected)
            {
                bProtected = true;
            }
            if (_wizard.WizardType == ProjectType.BurnBootable)
            {
                bBootable = true;
            }
            OnPropertyChanged("NeedErase");
            OnPropertyChanged("DiscNotEmptyString");
        }

        public override bool CanClose(int exit, bool silent)
        {
            // Closing is decided by the wizard's second page, not by this one.
            return _wizard.Pages[1].CanClose(exit, silent);
        }


        public override bool MovePrevPageCommandExecute()
        {
            // Clears the wizard's project and returns false.
            _wizard.ClearProject();
            return false;
        }
        public override bool MoveNextPageCommandExecute()
        {
            // A disc that holds data but has no free space is rejected first, as in
            // CanMoveToNextPage, but with a message box instead of ErrorText.
            if ((CurrentDiscUsedSpace != 0) && (CurrentDiscFreeSpace == 0))
            {
                MessageBox.Show(App.m_MainWnd, Localization.GetString(8238), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (!selectedDeviceIsWritable)
            {
                MessageBox.Show(App.m_MainWnd, Localization.GetString(4431), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (bAudio)
            {
                if (!(EngineHelper.IsCDDisc(CurrentDiskType)))
                {
                    MessageBox.Show(App.m_MainWnd, Localization.GetString(8257), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            if (bBootable)
            {
                if ((CurrentDiscUsedSpace != 0) && !(EngineHelper.IsRWDisc(CurrentDiskType)))
                {
                    MessageBox.Show(App.m_MainWnd, Localization.GetString(4369), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            // Stores the drive's position in PhysicalDevices, not the device object, so that list
            // must not be reordered between here and its use.
            App.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
            // The project-type choice is committed only while the choice is visible; otherwise the
            // value set as a side effect of ProjectTypeVisibility is kept.
            if (ProjectTypeVisibility == Visibility.Visible)
            { 
                foreach (ViewModelItemWithDescription<int> item in AvailableProjectTypes)
                { 
                    if (item.IsSelected == true)
                    {
                        // The item's list position, not its stored value, is compared with
                        // CheckAdd, so the order built in CreateAvailableProjectTypes decides
                        // which item counts as CheckAdd.
                        CurrentProjectType = availableProjectTypes.IndexOf(item);
                        if (CurrentProjectType == (int)EditProjectTypeOption.CheckAdd)
                        {
                            NeedErase = 1;
                        }
                        else
                        {
                            NeedErase = 0;
                        }
                    }
                }
            }
            return true;
        }

        public override bool CanMoveToNextPage()
        {
            // Checks run in a fixed order, and the first failure sets ErrorText and returns false;
            // a later rule only runs once every earlier one has passed.
            if (CurrentPhysicalDevice == null)
            {
                return false;
            }
            if (CurrentPhysicalDevice.Value == null)
            {
                // A device entry with no engine device shows its own name as the error only when
                // that name equals one specific localized string; otherwise the text is left as it
                // was.
                if (CurrentPhysicalDevice.DisplayName == Localization.GetString(8324))
                {
                    this.ErrorText = CurrentPhysicalDevice.DisplayName;
                }
                return false;
            }
            // No media, unknown media or an empty device list blocks Next before any disc-content
            // rule runs.
            if ((CurrentDiskType == DiskType.dtNO_MEDIA) || (CurrentDiskType == DiskType.dtUNKNOWN) || physicalDevicesCollection == null || physicalDevicesCollection.Count == 0)
            {
                if (CurrentPhysicalDevice.Value != null)
                {
                    this.ErrorText = Localization.GetString(4386);
                }
                else
                {
                    this.ErrorText = string.Empty;
                }
                return false;

            }
            if (bBootable || bAudio)
            {
                // For audio or bootable projects on a partly used rewritable disc, Next stays
                // blocked until NeedErase is nonzero.
                if (((ControlsForNotEmpty == Visibility.Visible) && (NeedErase == 0)))
                {
                    this.ErrorText = Localization.GetString(4369);
                    return false;
                }
            }
            if ((CurrentDiscUsedSpace != 0) && (CurrentDiscFreeSpace == 0))
            {
                this.ErrorText = Localization.GetString(8238);
                return false;
            }
            if (!(selectedDeviceIsWritable))
            {
                this.ErrorText = Localization.GetString(4431);
                return false;
            }
            if (bAudio)
            {
                if (!(EngineHelper.IsCDDisc(CurrentDiskType)))
                {
                    this.ErrorText = Localization.GetString(8257);
                    return false;
                }
            }
            if (bBootable)
            {
                if ((CurrentDiscUsedSpace != 0) && !(EngineHelper.IsRWDisc(CurrentDiskType)))
                {
 
                    this.ErrorText = Localization.GetString(4369);
                    return false;
                }
            }
            // Reached only when every rule passes, so any earlier error text is cleared.
            this.ErrorText = string.Empty;
            return true;
        }

        public override void OnShowPage()
        {
            // Flags are refreshed before the base class shows the page, then the page title is
            // set.
            RefreshPage();
            base.OnShowPage();
            this.PageName = Localization.GetString((int)ErrorLocalization.txts.WIZARD_DEVICES_PROP_PAGE_HEAD);
        }

        public string DiscNotEmptyString
        {
            get
            {
                // Audio and bootable projects use one message for a disc that is not empty, and
                // all other project types use a different one.
                if ((bAudio) || (bBootable))
                {
                    return Localization.GetString(8192);
                }
                else 
                {
                    return Localization.GetString(4371);
                }
            }
        }
        public int NeedErase
        {
            get
            {
                return _needErase;
            }
            set
            {
                // Repeated values return early and raise no notification.
                if (_needErase == value)
                {
                    return;
                }
                _needErase = value;
                OnPropertyChanged("NextIsEnabled");
            }
        }
        public Visibility ProjectTypeVisibility
        {
            // Reading this getter also writes CurrentProjectType and sometimes NeedErase, so it
            // both reports and applies a default. Example: a data project on a rewritable disc
            // with 100 used and 50 free units passes all the early returns and is Visible; the
            // same disc with 0 free is Hidden and keeps the current values.
            get
            {
                if (bProtected || bBootable || bAudio)
                {
                    CurrentProjectType = (int)EditProjectTypeOption.CheckAdd;
                    return Visibility.Hidden;
                }
                if (CurrentDiscUsedSpace == 0)
                {
                    CurrentProjectType = (int)EditProjectTypeOption.CheckAdd;
                    NeedErase = 0;
                    return Visibility.Hidden;
                }
                if ((CurrentDiscUsedSpace != 0) && (CurrentDiscFreeSpace == 0))
                {
                    return Visibility.Hidden;
                }
                if (!(EngineHelper.IsRWDisc(CurrentDiskType)))
                {
                    // A non-rewritable disc that holds data forces Clear with NeedErase 0.
                    CurrentProjectType = (int)EditProjectTypeOption.Clear;
                    NeedErase = 0;
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }
        public List<ViewModelItemWithDescription<int>> AvailableProjectTypes
        {
            get
            {
                // The list is built once on first read and reused after that.
                if (availableProjectTypes == null)
                {
                    CreateAvailableProjectTypes();
                }
                return availableProjectTypes;
            }

        }

        void CreateAvailableProjectTypes()
        {
            // When the list is rebuilt, existing items are cleared, but handlers attached to those
            // old items are not detached here.
            if (availableProjectTypes == null)
            {
                availableProjectTypes = new List<ViewModelItemWithDescription<int>>();
            }
            availableProjectTypes.Clear();
            availableProjectTypes.Add(new ViewModelItemWithDescription<int>(Localization.GetString(4797), Localization.GetString(4799), (int)EditProjectTypeOption.CheckAdd));
            availableProjectTypes.Add(new ViewModelItemWithDescription<int>(Localization.GetString(4796), Localization.GetString(4798), (int)EditProjectTypeOption.Clear));

            foreach (var model in availableProjectTypes)
            {
                model.PropertyChanged += OnProjectTypeOptionPropertyChanged;
            }
            // Clear and NeedErase 0 are set before the first item is selected; if selecting raises
            // PropertyChanged, the handler then overwrites CurrentProjectType with index 0.
            CurrentProjectType = (int)EditProjectTypeOption.Clear;
            NeedErase = 0;
            availableProjectTypes.ElementAt(0).IsSelected = true; 
        }

         /// <summary>
         /// Reacts to any property change on an item but acts only while that item is selected, so
         /// deselecting an item does nothing here. The sender is cast with as and then used without
         /// a null check.
         /// </summary>
         void OnProjectTypeOptionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ViewModelItemWithDescription<int> senderModel = sender as ViewModelItemWithDescription<int>;
            if (senderModel.IsSelected)
            {
                CurrentProjectType = availableProjectTypes.IndexOf(senderModel);
                if (CurrentProjectType == (int)EditProjectTypeOption.CheckAdd)
                {
                    NeedErase = 1;
                }
                else
                {
                    NeedErase = 0;
                }
            }
        }

        public Visibility ControlsForNotEmpty
        {
            get
            {
                // Hidden for a blank disc or a full one; the options appear only when the disc is
                // partly used.
                if ((CurrentDiscUsedSpace == 0) || (CurrentDiscFreeSpace == 0))
                {
                    return Visibility.Hidden;
                }
                if (!(EngineHelper.IsRWDisc(CurrentDiskType)))
                {
                    return Visibility.Hidden;
                }
                else
                {
                    // On a partly used rewritable disc, protected and bootable projects always
                    // show these controls, and audio projects show them only on a CD.
                    if ((bProtected) || (bBootable))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        if (bAudio && EngineHelper.IsCDDisc(CurrentDiskType))
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Hidden;
                    }
                }
            }
        }
        public Visibility VisibilityFinalize
        {
            get
            {
                // Audio projects hide the finalize and verify options, and the file system choice
                // is shown only for bootable and data projects.
                if (_wizard.WizardType==ProjectType.BurnAudio)
                {
                    return Visibility.Hidden;      
                }
                return Visibility.Visible;
            }
        }
        public Visibility VisibilityVerify
        {
            get
            {
                if (_wizard.WizardType == ProjectType.BurnAudio)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }
        public Visibility VisibilityFileSystem
        {
            get
            {
                if (_wizard.WizardType == ProjectType.BurnBootable || _wizard.WizardType == ProjectType.BurnData)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        /// <summary>
        /// These getters have no setters that notify, so the view rereads them only when this
        /// method raises their names.
        /// </summary>
        public void AdvancedPanelFireVisibilityPropertiesChanged()
        {
            OnPropertyChanged("VisibilityFinalize");
            OnPropertyChanged("VisibilityVerify");
            OnPropertyChanged("VisibilityFileSystem");
        }
        protected List<ViewModelItem<DiskFileSystemType>> filesystemsCollection;
        protected ViewModelItem<DiskFileSystemType> currentFileSystem;

        private void CreateFileSystemCollection()
        {
            if (filesystemsCollection == null)
            {
                filesystemsCollection = new List<ViewModelItem<DiskFileSystemType>>();
            }
            else
            {
                filesystemsCollection.Clear();
            }
            // Offers UDF unless the disc has Joliet without UDF, and ISO9660 + Joliet unless it
            // already has UDF. Choosing CheckAdd offers both.
            if (CurrentDiscFS.bJolietPresent == 0 || CurrentDiscFS.bUDFPresent != 0 || CurrentProjectType == (int)EditProjectTypeOption.CheckAdd)
            {
                // The list is never empty: the first test fails only when UDF is absent, and that
                // makes the second test pass. Example: a disc with Joliet and no UDF under Clear
                // offers only ISO9660 + Joliet.
                filesystemsCollection.Add(new ViewModelItem<DiskFileSystemType>("UDF", DiskFileSystemType.fsUDF));
            }
            if (CurrentDiscFS.bUDFPresent == 0 || CurrentProjectType == (int)EditProjectTypeOption.CheckAdd)
            {
                filesystemsCollection.Add(new ViewModelItem<DiskFileSystemType>("ISO9660 + Joliet", DiskFileSystemType.fsISO9660Joliet));
            }
            // The first entry is always preselected, so every read of FileSystemsCollection
            // resets the user's choice.
            CurrentFileSystem = filesystemsCollection[0];
        }
  
        
        public List<ViewModelItem<DiskFileSystemType>> FileSystemsCollection
        {
            get
            {
                // The list is rebuilt on every read, so it follows the current disc and project
                // type.
                CreateFileSystemCollection();
                return filesystemsCollection;
            }
        }
   
        public ViewModelItem<DiskFileSystemType> CurrentFileSystem
        {
            get
            {
                return currentFileSystem;
            }
            set
            {
                // Reference comparison, so a different item with the same contents still counts as
                // a change.
                if (value == currentFileSystem)
                {
                    return;
                }
                currentFileSystem = value;
                OnPropertyChanged("CurrentFileSystem");
            }
        }
        int verify = 0;
        public int Verify
        {
            get
            {
                return verify;
            }
            set
            {
                if (value == verify)
                {
                    return;
                }
                verify = value;
                OnPropertyChanged("Verify");
            }
        }
        int finalize = 0;
        public int Finalize
        {
            get
            {
                return finalize;
            }
            set
            {
                if (value == finalize)
                {
                    return;
                }
                finalize = value;
                OnPropertyChanged("Finalize");
            }
        }
        public bool FinalizeEnabled
        {
            get
            {
                // For these DVD types finalizing is turned off and the option is disabled, and
                // reading the getter writes Finalize as a side effect.
                if ((CurrentDiskType == DiskType.dtDVDRAM) ||
                    (CurrentDiskType == DiskType.dtDVDPLUSRW) ||
                    (CurrentDiskType == DiskType.dtDVDRWRO) ||
                    (CurrentDiskType == DiskType.dtDVDRWSR))
                {
                    Finalize = (int)EditFinalizeOption.Off;
                    return false;
                }
                return true;
            }
        }
        int deleteFiles = 0; 
        public int DeleteFiles
        {
            get
            {
                return deleteFiles;
            }
            set
            {
                if (value == deleteFiles)
                {
                    return;
                }
                deleteFiles = value;
                OnPropertyChanged("DeleteFiles");
            }
        }
        public bool WillBeShown()
        {
            // Rebuilds the device list from scratch so the count reflects the drives present now.
            if (this.physicalDevicesCollection != null)
            {
                this.physicalDevicesCollection.Clear();
            }
            CreateDeviceCollection();
            if (physicalDevicesCollection.Count == 1)
            {
                IsCurrentPage = true;
				// Writes the backing field directly and takes that single device as the current
				// one.
				IPhysicalDevice currDevice = (currentPhysicalDevice = physicalDevicesCollection[0]).Value;
                if (currDevice != null)
                {
                    IDeviceInfo currentDeviceInfo = currDevice.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
                    // Returns false, meaning the page is skipped, only when there is exactly one
                    // drive and its top-level disc is writable and blank, and Next is enabled; in
                    // every other case it returns true.
                    if ((currentDeviceInfo != null) && EngineHelper.IsWritableDisc(currentDeviceInfo.GetDiskType()) && currentDeviceInfo.GetDiskIsBlank() == (int) DTEngine.BoolType.TRUE && NextIsEnabled)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override string GetPrevButtonText()
        {
            // Uses a fixed localized label for the Back button on this page.
            return Localization.GetString(8429);
        }
    }
}
