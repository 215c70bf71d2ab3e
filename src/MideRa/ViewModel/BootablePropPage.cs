using System.Collections.Generic;
using System.Globalization;
using EngineLib;
using DTEngine;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Boot settings page of the bootable disc wizard: the emulation type, the load segment (hex)
    /// and the number of sectors to load (decimal) that the wizard hands to
    /// ITree.SetBootParameters.
    /// </summary>
    class BootablePropPage : MideRaPage
    {
        private List<ViewModelItem<TEmulationType>> emulationTypes;
        private ViewModelItem<TEmulationType> currentEmulationType;
        private string loadSegment = "07C0";
        private string sectorsCount = "4";

        public BootablePropPage(MideRa wizard)
            : base(wizard)
        {
            emulationTypes = new List<ViewModelItem<TEmulationType>>();
            emulationTypes.Add(new ViewModelItem<TEmulationType>("No emulation", TEmulationType.etNoEmulation));
            emulationTypes.Add(new ViewModelItem<TEmulationType>("1.2 MB floppy", TEmulationType.et120diskette));
            emulationTypes.Add(new ViewModelItem<TEmulationType>("1.44 MB floppy", TEmulationType.et144diskette));
            emulationTypes.Add(new ViewModelItem<TEmulationType>("2.88 MB floppy", TEmulationType.et288diskette));
            emulationTypes.Add(new ViewModelItem<TEmulationType>("Hard disk", TEmulationType.etHardDrive));
            currentEmulationType = emulationTypes[0];
        }

        public List<ViewModelItem<TEmulationType>> EmulationTypes
        {
            get { return emulationTypes; }
        }

        public ViewModelItem<TEmulationType> CurrentEmulationType
        {
            get { return currentEmulationType; }
            set
            {
                if (currentEmulationType == value)
                    return;
                currentEmulationType = value;
                OnPropertyChanged("CurrentEmulationType");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Hexadecimal text, parsed by the wizard as a ushort.
        /// </summary>
        public string LoadSegment
        {
            get { return loadSegment; }
            set
            {
                if (loadSegment == value)
                    return;
                loadSegment = value;
                OnPropertyChanged("LoadSegment");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Decimal text, parsed by the wizard as a ushort.
        /// </summary>
        public string SectorsCount
        {
            get { return sectorsCount; }
            set
            {
                if (sectorsCount == value)
                    return;
                sectorsCount = value;
                OnPropertyChanged("SectorsCount");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Next stays disabled until both numbers parse the way the wizard parses them, so the
        /// burn never starts with values it cannot read.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            ushort value;
            return CurrentEmulationType != null
                && ushort.TryParse(LoadSegment, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value)
                && ushort.TryParse(SectorsCount, out value);
        }

        protected override string GetNextButtonText()
        {
            return Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_DEVICE_PROP_BUTTON);
        }

        public override void OnShowPage()
        {
            base.OnShowPage();
            this.PageName = Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_DEVICES_PROP_PAGE_HEAD);
        }
    }
}
