/*
 * Base view model for wizard pages that pick an optical drive. It builds the drive list from the
 * engine's device manager, reads the inserted disc's type, space, file system and speeds, and
 * turns them into strings and an elliptical capacity chart for binding. OnShowPage or
 * RefreshDevices starts a one-second DispatcherTimer whose single tick rebuilds the list,
 * subscribes to App.deviceChangedEvent and reads the disc; later changes arrive through
 * OnDeviceChanged on the dispatcher. Selecting a real drive calls GetDeviceInfo, which ends in
 * UpdateDiscInfo and SetDiscInfoStatus; these pick the panel state and chart angle from used, free
 * and planned space. Entries with a null Value are placeholders without a usable drive.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using MideRa.Utils;
using MideRa.View;
using DTEngine;
using EngineLib;

namespace MideRa.ViewModel
{
    class DeviceInfo : MideRaPage
    {
        /// <summary>
        /// The panel states chosen by SetDiscInfoStatus; they drive the fill and legend visibility
        /// properties.
        /// </summary>
        public enum DiscInfoPanelStatus
        {
            NoDisc, EmptyDiscShow, UsedspaceShow, FinalizedShow, PlannedShow, ExceededSpaceShow
        }

        protected ObservableCollection<ViewModelItem<IPhysicalDevice>> physicalDevicesCollection;
        protected ViewModelItem<IPhysicalDevice> currentPhysicalDevice;
        protected BindingList<ViewModelItem<TSpeed>> speedsCollection;
        protected ViewModelItem<TSpeed> currentSpeed;
        protected string _currentDiscType;
        /// <summary>
        /// Set to false only for the GrabDisc wizard. It controls the write-format filter on the
        /// drive list, the speed query flags and IsSpeedEnabled.
        /// </summary>
        private bool m_bOnlyWritable = true;
        /// <summary>
        /// Taken from the disc's writable flag in GetDeviceInfo.
        /// </summary>
        protected bool selectedDeviceIsWritable;
        protected string errorText = "";
        protected int needErase;
        private DispatcherTimer timer;
        /// <summary>
        /// Set by RefreshDevices when a real drive was selected. It makes CreateDeviceCollection
        /// refresh the manager and every device, and it is cleared only in GetDeviceInfo, after
        /// refreshing the same drive once.
        /// </summary>
        private bool bForceRefresh;
        /// <summary>
        /// The drive that was selected when RefreshDevices ran; GetDeviceInfo matches it by device
        /// id.
        /// </summary>
        private IPhysicalDevice prevDevice;

        /// <summary>
        /// Public fields filled by GetDeviceInfo with no notification of their own; UpdateDiscInfo
        /// raises notifications for the strings and visibilities derived from them.
        /// </summary>
        public long CurrentDiscFreeSpace;
        public DiskType CurrentDiskType;
        public long CurrentDiscUsedSpace;
        public string CurrentDiscFileSystemStr;
        public TDiskFileSystem CurrentDiscFS;
        /// <summary>
        /// The chart angle in degrees, kept between 0 and 359.999.
        /// </summary>
        private double _angle;
        private long _plannedSpace;
        private DiscInfoPanelStatus _discInfoPanelStatus;

        /// <summary>
        /// Uses reference comparison, so assigning the same item does not reread the disc.
        /// GetDeviceInfo runs only for entries holding a real device.
        /// </summary>
        public ViewModelItem<IPhysicalDevice> CurrentPhysicalDevice
        {
            get { return currentPhysicalDevice; }
            set
            {
                if (currentPhysicalDevice == value)
                    return;
                currentPhysicalDevice = value;
                if (value != null && value.Value != null)
                    GetDeviceInfo();
                OnPropertyChanged("CurrentPhysicalDevice");
            }
        }

        public ViewModelItem<TSpeed> CurrentSpeed
        {
            get { return currentSpeed; }
            set
            {
                if (currentSpeed == value)
                    return;
                currentSpeed = value;
                OnPropertyChanged("CurrentSpeed");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Calls the subclass hook before notifying, then recomputes every disc-derived property
        /// and the panel status.
        /// </summary>
        public string CurrentDiscType
        {
            get { return _currentDiscType; }
            set
            {
                if (_currentDiscType == value)
                    return;

                _currentDiscType = value;

                OnCurrentDiscTypeChanged();
                OnPropertyChanged("CurrentDiscType");
                UpdateDiscInfo();
            }
        }

        public BindingList<ViewModelItem<TSpeed>> SpeedsCollection
        {
            get { return speedsCollection; }
            set
            {
                if (speedsCollection == value)
                    return;
                speedsCollection = value;
                OnPropertyChanged("SpeedsCollection");
            }
        }

        public bool IsSpeedEnabled
        {
            get
            {
                // With the writable filter on, speed choice follows the disc's writable flag;
                // otherwise any inserted media allows it, and dtUNKNOWN counts as no media just
                // like dtNO_MEDIA.
                if (m_bOnlyWritable)
                    return selectedDeviceIsWritable;
                if (CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Notifies NextIsEnabled so the wizard re-evaluates whether it may move on.
        /// </summary>
        public int NeedErase
        {
            get { return needErase; }
            set
            {
                if (needErase == value)
                    return;
                needErase = value;
                OnPropertyChanged("NextIsEnabled");

            }
        }

        public string ErrorText
        {
            get { return errorText; }
            set
            {
                if (errorText == value)
                    return;
                errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Creates the timer here, but it only starts in OnShowPage or RefreshDevices.
        /// </summary>
        public DeviceInfo(MideRa wizard) : base(wizard)
        {
            PageName = Localization.GetString(4132);
            var prType = _wizard.WizardType;
            if (prType == ProjectType.GrabDisc)
                m_bOnlyWritable = false;

            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += OnTimer;
    }
        
        /// <summary>
        /// In the base class, any entry with a real device allows moving on.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            if (CurrentPhysicalDevice == null ||
                CurrentPhysicalDevice.Value == null)
                return false;
            return true;
        }

        /// <summary>
        /// Only the first show creates the list, holding just the localized 4210 placeholder so the
        /// binding has an item before the timer tick fills it; later shows keep the existing list.
        /// </summary>
        public override void OnShowPage()
        {
            base.OnShowPage();
            timer.Start();

            if (physicalDevicesCollection == null)
            {
                physicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>();
                physicalDevicesCollection.Add(new ViewModelItem<IPhysicalDevice>(Localization.GetString(4210), null));
                CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(0);

                OnPropertyChanged("PhysicalDevices");
                OnPropertyChanged("CurrentPhysicalDevice");
            }
        }

        /// <summary>
        /// Remembers the current real drive and sets the force flag, then resets the list to a
        /// single placeholder. The current item is reselected only if the rebuilt list contains it;
        /// otherwise index 0 is used. The restarted timer then rebuilds the full list.
        /// </summary>
        public void RefreshDevices()
        {
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
            {
                prevDevice = CurrentPhysicalDevice.Value;
                bForceRefresh = true;
            }

            if (physicalDevicesCollection == null)
                physicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>();

            physicalDevicesCollection.Clear();

            physicalDevicesCollection.Add(new ViewModelItem<IPhysicalDevice>(Localization.GetString(4210), null));
            int currentDeviceIndex = physicalDevicesCollection.IndexOf(CurrentPhysicalDevice);
            if (currentDeviceIndex != -1)
                CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(currentDeviceIndex);
            else
                CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(0);
            OnPropertyChanged("PhysicalDevices");
            OnPropertyChanged("CurrentPhysicalDevice");
            
            timer.Start();
        }

        public override void OnHidePage()
        {
            // Unsubscribed here and subscribed again on the timer scan that OnShowPage starts, so
            // the handler stays attached only while the page is shown.
            timer.Stop();
            App.deviceChangedEvent -= OnDeviceChanged;
        }

        public ObservableCollection<ViewModelItem<IPhysicalDevice>> PhysicalDevices
        {
            get { return physicalDevicesCollection; }
        }

        /// <summary>
        /// Runs synchronously on the page's dispatcher. With no real drive selected, it first
        /// resets through RefreshDevices. UpdatePhysicalDeviceCollection then rebuilds the list
        /// while keeping the selection, and GetDeviceInfo rereads the disc.
        /// </summary>
        public void OnDeviceChanged(string deviceId, bool IsVirtual)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart
            (
                delegate()
                {
                    if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                        RefreshDevices();
                    UpdatePhysicalDeviceCollection();
                    GetDeviceInfo();
                }
            ));
        }
        
        /// <summary>
        /// Empty hook called by the CurrentDiscType setter before its notifications.
        /// </summary>
        public virtual void OnCurrentDiscTypeChanged()
        {
            
        }

        /// <summary>
        /// Appends to the existing collection, which the caller clears first. A drive is kept only
        /// if its model string is non-empty and, while the writable filter is on, its write formats
        /// include the bit with value 4. The collection is then replaced by a copy sorted by
        /// DisplayName. An out-of-range App.CurrentDevice is reset to 0; for example, 2 listed
        /// drives with an index of 3 selects the first one. If the engine reports no drives at all,
        /// the selection is left unchanged.
        /// </summary>
        protected void CreateDeviceCollection()
        {   
            var manager = App.daemonEngine.GetDeviceManager();
            if (manager == null)
            {
                MessageBox.Show("Device manager failed to load", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (bForceRefresh)
                manager.RefreshDevices(1);

            IPhysicalDeviceCollection physDevices = manager.GetPhysicalDevices();
            var nCount = physDevices.GetCount();

            if(physicalDevicesCollection == null)
                physicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>();

            for (var i = 0; i < nCount; i++)
            {
                IPhysicalDevice device = physDevices.GetItem(i);
                if (bForceRefresh)
                    device.RefreshDeviceInfo(1);
                IDeviceInfo info = device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);

                uint writeFormats = info.GetDeviceWriteFormats();

                if (info.GetModel() != "")
                {
                    if ((writeFormats & 4u) != 0 || !m_bOnlyWritable)
                        physicalDevicesCollection.Add(new ViewModelItem<IPhysicalDevice>(EngineHelper.GetPhysicalDeviceName(device), device));
                }
            }

            physicalDevicesCollection = new ObservableCollection<ViewModelItem<IPhysicalDevice>>(PhysicalDevices.OrderBy(device => device.DisplayName));

            if (nCount != 0)
            {
                if (App.CurrentDevice > physicalDevicesCollection.Count - 1)
                    App.CurrentDevice = 0;

                // Reached when the engine reports drives but none passes the filter.
                if (physicalDevicesCollection.Count == 0)
                    CurrentPhysicalDevice = null;
                else
                    CurrentPhysicalDevice = physicalDevicesCollection[App.CurrentDevice];
            }
        }

        /// <summary>
        /// Builds a new speed list on each call and clears currentSpeed directly, bypassing the
        /// setter and its notifications.
        /// </summary>
        protected virtual void GetDeviceInfo()
        {
            if (SpeedsCollection != null)
                SpeedsCollection.Clear();
            SpeedsCollection = new BindingList<ViewModelItem<TSpeed>>();
            SpeedsCollection.ListChanged += (o, s) => { OnPropertyChanged("SpeedsCollection"); };
            currentSpeed = null;

            if (currentPhysicalDevice == null || currentPhysicalDevice.Value == null)
            {
                var noDisc = Localization.GetString(8324);
                // With no real device selected, a "no disc" placeholder is added when the list has
                // no real drive, and the first entry reselected; that setter returns early when the
                // item is unchanged, and reads the disc of a real drive.
                if (physicalDevicesCollection.All(device => device.Value == null))
                    physicalDevicesCollection.Add(new ViewModelItem<IPhysicalDevice>(noDisc, null));
                CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(0);
                if (CurrentPhysicalDevice.Value == null)
                    CurrentDiscType = noDisc;
            }
            else
            {
                // A forced refresh applies only when the same drive, compared by device id, is
                // still selected after RefreshDevices.
                if (bForceRefresh && prevDevice != null && prevDevice.GetDeviceId() == currentPhysicalDevice.Value.GetDeviceId())
                {
                    currentPhysicalDevice.Value.RefreshDeviceInfo(1);
                    bForceRefresh = false;
                }
                IDeviceInfo info = currentPhysicalDevice.Value.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
                CurrentDiscFreeSpace = info.GetDiskFreespace();
                CurrentDiskType = info.GetDiskType();
                CurrentDiscUsedSpace = info.GetMediaInfo().GetSize();
                CurrentDiscFS = info.GetDiskFileSystem();
                CurrentDiscFileSystemStr = EngineHelper.GetFileSystemString(info.GetDiskFileSystem());
                // A disc with no recognised file system but at least one audio track is labelled
                // with localized string 8283.
                if (CurrentDiscFileSystemStr == "" && IsAudioTrackPresent(currentPhysicalDevice.Value))
                    CurrentDiscFileSystemStr = Localization.GetString(8283);
                selectedDeviceIsWritable = Convert.ToBoolean(info.GetDiskIsWritable());

                // The same flag value is passed to both the count call and the item call, so they
                // index the same speed list.
                int speedFlags = 0;
                if (!m_bOnlyWritable && !selectedDeviceIsWritable)
                    speedFlags = 1;
                int nSpeeds = info.GetSupportedSpeedsCount(speedFlags);
                for (int i = 0; i < nSpeeds; i++)
                {
                    var speed = info.GetSupportedSpeed(speedFlags, i);
                    SpeedsCollection.Add(new ViewModelItem<TSpeed>(EngineHelper.GetSpeed(speed), speed));
                }
                // Goes through the setter so NextIsEnabled is raised for the first speed.
                if (nSpeeds != 0)
                    CurrentSpeed = SpeedsCollection[0];

                App.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
                // Set last, so the setter's UpdateDiscInfo already sees the new space and
                // file-system fields.
                CurrentDiscType = info.GetDiskTypeStr();

                OnPropertyChanged("IsSpeedEnabled");
                OnPropertyChanged("SpeedsCollection");
                OnPropertyChanged("CurrentSpeed");
            }

            UpdateDiscInfo();

            // Lets the wizard requery its commands after the selection or disc state changes.
            _wizard.RefreshCommands();
            
        }

        /// <summary>
        /// Raises change notifications for the computed display properties, then recomputes the
        /// panel state from the current space values.
        /// </summary>
        private void UpdateDiscInfo()
        {
            OnPropertyChanged("DiscTypeStr");
            OnPropertyChanged("FileSystemStr");
            OnPropertyChanged("UsedSpaceStr");
            OnPropertyChanged("FreeSpaceStr");
            OnPropertyChanged("PlannedSpaceStr");
            OnPropertyChanged("ExceededSpaceStr");
            OnPropertyChanged("ProjectTypeVisibility");
            OnPropertyChanged("NextIsEnabled");
            OnPropertyChanged("AvailableImageTypes");
            OnPropertyChanged("ControlsForNotEmpty");
            OnPropertyChanged("FileSystemsCollection");
            OnPropertyChanged("CurrentMaxDiscSpace");
            OnPropertyChanged("SpeedEnabled");
            OnPropertyChanged("CopyOnFlyEnabled");
            OnPropertyChanged("FinalizeEnabled");
            SetDiscInfoStatus();
        }


        /// <summary>
        /// Rebuilds the list in place with the same filter as CreateDeviceCollection, but without
        /// sorting, and reselects the item matching the old GetId. If that drive is gone, the
        /// selection becomes null. It does nothing when no real drive is selected.
        /// </summary>
        void UpdatePhysicalDeviceCollection()
        {
            if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                return;
            var id = CurrentPhysicalDevice.Value.GetId();

            IPhysicalDeviceCollection physDevices = App.daemonEngine.GetDeviceManager().GetPhysicalDevices();
            var nCount = physDevices.GetCount();
            physicalDevicesCollection.Clear();
            ViewModelItem<IPhysicalDevice> currDevice = null;
            for (var i = 0; i < nCount; i++)
            {
                IPhysicalDevice device = physDevices.GetItem(i);
                IDeviceInfo info = device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);

                uint writeFormats = info.GetDeviceWriteFormats();

                if (info.GetModel() != "")
                {
                    if ((writeFormats & 4u) != 0 || !m_bOnlyWritable)
                    {
                        var deviceItem = new ViewModelItem<IPhysicalDevice>(EngineHelper.GetPhysicalDeviceName(device), device);
                        physicalDevicesCollection.Add(deviceItem);
                        if (deviceItem.Value.GetId() == id)
                            currDevice = deviceItem;
                    }
                }
            }
            CurrentPhysicalDevice = currDevice;
            OnPropertyChanged("PhysicalDevices");
            
        }

        /// <summary>
        /// Scans the tracks of the top-level disc and stops at the first audio track.
        /// </summary>
        private bool IsAudioTrackPresent(IPhysicalDevice Device)
        {
            IDeviceInfo deviceInfo = Device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
            var mediaInfo = deviceInfo.GetMediaInfo();
            var nTrackCount = mediaInfo.GetTracksNum();
            for (var i = 0; i < nTrackCount; i++)
                if (mediaInfo.GetTrack(i, 1).TrackType == TTrackType.ttAudio)
                    return true;
            return false;
        }

        void OnTimer(object sender, EventArgs e)
        {
            OnDeviceRefresh();
        }

        /// <summary>
        /// Runs on each timer tick, and the timer is stopped at the end, so each Start yields
        /// exactly one rebuild.
        /// </summary>
        void OnDeviceRefresh()
        {
            physicalDevicesCollection.Clear();
            CreateDeviceCollection();
            OnPropertyChanged("PhysicalDevices");
            // Subscribes once however often it ticks; OnHidePage removes the handler so it is
            // not left attached after the page is hidden.
            App.deviceChangedEvent -= OnDeviceChanged;
            App.deviceChangedEvent += OnDeviceChanged;
            GetDeviceInfo();
            timer.Stop();
        }

        #region

        /// <summary>
        /// The setter has no equality check, so every assignment raises all the fill and legend
        /// notifications.
        /// </summary>
        protected DiscInfoPanelStatus InfoPanelStatus
        {
            get { return _discInfoPanelStatus; } 
            set
            {
                _discInfoPanelStatus = value;
                OnPropertyChanged("InfoPanelStatus");
                OnPropertyChanged("VisibilityUsedSpaceFill");
                OnPropertyChanged("VisibilityPlannedSpaceFill");
                OnPropertyChanged("VisibilityExceededFreeSpaceFill");
                OnPropertyChanged("VisibilityFinalized");
                OnPropertyChanged("VisibilityLegend");
            }
        }

        /// <summary>
        /// The used-space fill is shown for both the used and finalized states.
        /// </summary>
        public Visibility VisibilityUsedSpaceFill
        {
            get { return (InfoPanelStatus == DiscInfoPanelStatus.UsedspaceShow || InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow)
              ? Visibility.Visible
              : Visibility.Hidden;}
        }
        public Visibility VisibilityPlannedSpaceFill
        {
            get { return InfoPanelStatus == DiscInfoPanelStatus.PlannedShow
              ? Visibility.Visible
              : Visibility.Hidden; }
        }
        public Visibility VisibilityExceededFreeSpaceFill
        {
            get { return InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow
              ? Visibility.Visible
              : Visibility.Hidden; }
        }
        public Visibility VisibilityFinalized
        {
            get { return InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow
              ? Visibility.Visible
              : Visibility.Hidden; }
        }
        /// <summary>
        /// Hidden only when the disc has no used space and nothing is planned.
        /// </summary>
        public Visibility VisibilityLegend
        {
            get { return CurrentDiscUsedSpace == 0 && PlannedSpace == 0 
              ? Visibility.Hidden
              : Visibility.Visible; }
        }
        public Visibility VisibilityFreeSpaceLegend
        {
            get { return Visibility.Visible; }
        }
        public Visibility VisibilityUsedSpaceLegend
        {
            get { return Visibility.Visible; }
        }
        /// <summary>
        /// The planned and exceeded legends appear only in the BurnImage wizard.
        /// </summary>
        public Visibility VisibilityPlannedSpaceLegend
        {
            get { 
                var prType = _wizard.WizardType;
                if (prType == ProjectType.BurnImage)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }
        public Visibility VisibilityExceededSpaceLegend
        {
            get
            {
                var prType = _wizard.WizardType;
                if (prType == ProjectType.BurnImage)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Falls back to localized string 4372 when no disc type is known. Otherwise it appends the
        /// total capacity; for example, 1 GB used plus 3.7 GB free appends the size string for 4.7
        /// GB. A capacity of 0 appends nothing.
        /// </summary>
        public string DiscTypeStr
        {
            get
            {
                string discTypeStr = Localization.GetString(4372);
                if (CurrentDiscType != "" && CurrentDiscType != null)
                {
                    long discSize = CurrentDiscUsedSpace + CurrentDiscFreeSpace;
                    discTypeStr = CurrentDiscType + (discSize == 0 ? "" : " (" + EngineHelper.GetFileSizeString(discSize) + ")");
                }
                return discTypeStr;
            }
        }

        public string FileSystemStr
        {
            get { return CurrentDiscFileSystemStr; }
        }

        public string FreeSpaceStr
        {
            get { return EngineHelper.GetFileSizeString(CurrentDiscFreeSpace); }
        }

        /// <summary>
        /// The angle is computed before SetDiscInfoStatus, which may set it again depending on the
        /// chosen state.
        /// </summary>
        public long PlannedSpace
        {
            get { return _plannedSpace; }
            set { 
                _plannedSpace = value;
                RecalculateAngle(_plannedSpace);
                SetDiscInfoStatus();
                OnPropertyChanged("PlannedSpace");
                OnPropertyChanged("PlannedSpaceStr");
                OnPropertyChanged("ExceededSpaceStr");
            }
        }

        public string PlannedSpaceStr
        {
            get
            {
                return EngineHelper.GetFileSizeString(PlannedSpace);
            }
        }

        /// <summary>
        /// Planned space minus total capacity, clamped at 0. Example: 800 MB planned with 0 used
        /// and 700 MB free gives 100 MB. A finalized rewritable disc always shows 0.
        /// </summary>
        public string ExceededSpaceStr
        {
            get
            {
                if (_discInfoPanelStatus == DiscInfoPanelStatus.FinalizedShow && EngineHelper.IsRWDisc(CurrentDiskType))
                    return EngineHelper.GetFileSizeString(0);

                long exceededSpace = PlannedSpace - (CurrentDiscUsedSpace + CurrentDiscFreeSpace);
                if (exceededSpace < 0)
                    exceededSpace = 0;
                return EngineHelper.GetFileSizeString(exceededSpace);
            }
        }

        public string UsedSpaceStr
        {
            get { return EngineHelper.GetFileSizeString(CurrentDiscUsedSpace); }
        }

        /// <summary>
        /// Since cos(90°−a) equals sin a, this is x = 25·sin a and y = −15·cos a: a point on an
        /// ellipse with radii 25 and 15. 0° is at the top and angles run clockwise, so 90° gives
        /// about (25, 0).
        /// </summary>
        public Point PointEllipseSmall
        {
            get
            {
                var x = Math.Cos(Math.PI / 2 - _angle * Math.PI / 180) * 25;
                var y = -Math.Sin(Math.PI / 2 - _angle * Math.PI / 180) * 15;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// The same mapping as PointEllipseSmall, on an ellipse with radii 75 and 45.
        /// </summary>
        public Point PointEllipse
        {
            get
            {
                var x = Math.Cos(Math.PI / 2 - _angle * Math.PI / 180) * 75;
                var y = -Math.Sin(Math.PI / 2 - _angle * Math.PI / 180) * 45;
                return new Point(x, y);
            } 
        }
        /// <summary>
        /// An arc from the top to the current angle must take the long way round once it spans half
        /// the ellipse or more.
        /// </summary>
        public bool IsLargeArc
        {
            get { return _angle < 180 ? false : true; }
        }
        /// <summary>
        /// Raises notifications for the values derived from the angle, but only when the angle
        /// actually changes.
        /// </summary>
        private double Angle { get { return _angle; } set { if (_angle == value) return; _angle = value;
        OnPropertyChanged("IsLargeArc");
        OnPropertyChanged("PointEllipseSmall");
        OnPropertyChanged("PointEllipse");} }

        private void RecalculateAngle(long size)
        {
            double a = 0;
            if (size != 0)
            {
                // Share of the disc capacity in degrees; example: 350 MB of a 700 MB disc gives
                // 180. A size of 0 leaves the angle at 0, and no disc fills the circle.
                a = size * 360.0 / (CurrentDiscFreeSpace + CurrentDiscUsedSpace);
                // Caps below 360 so the arc's end point does not coincide with its start at the
                // top.
                if (a >= 360)
                    a = 359.999;
            }
            Angle = a;
        }

        /// <summary>
        /// The first matching branch wins. A disc with a known type, used space and no free space
        /// counts as finalized and draws a full circle. Example: 0 used, 700 MB free and 300 MB
        /// planned skips the empty, no-disc and exceeded branches, giving PlannedShow at
        /// 300·360/700 ≈ 154.3°. When nothing is planned and the disc holds data with free space
        /// left, the angle follows the used space.
        /// </summary>
        private void SetDiscInfoStatus()
        {
            if (!string.IsNullOrEmpty(CurrentDiscType) && CurrentDiscUsedSpace != 0 && CurrentDiscFreeSpace == 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.FinalizedShow;
                Angle = 359.999;
            }
            else if (CurrentDiscUsedSpace == 0 && CurrentDiscFreeSpace > 0 && PlannedSpace == 0)
                InfoPanelStatus = DiscInfoPanelStatus.EmptyDiscShow;
            else if (PlannedSpace == 0 && CurrentDiscUsedSpace == 0)
                InfoPanelStatus = DiscInfoPanelStatus.NoDisc;
            else if (PlannedSpace - (CurrentDiscUsedSpace + CurrentDiscFreeSpace) > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.ExceededSpaceShow;
                RecalculateAngle(PlannedSpace);
            }
            else if (PlannedSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.PlannedShow;
                RecalculateAngle(PlannedSpace);
            }
            else if (PlannedSpace == 0 && CurrentDiscUsedSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.UsedspaceShow;
                RecalculateAngle(CurrentDiscUsedSpace);
            }
        }
        #endregion
    }
}
