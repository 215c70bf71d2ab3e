/*
 * Runs the bootable-disc wizard over five pages: device, project, boot properties, progress and
 * finish, with OnShowPage reacting as each is shown. Showing the project page links the device
 * page to it as its advanced page; reaching the progress page with Next builds burn parameters
 * from the device page, sets boot options from the boot page on the shared App.projectTree and
 * starts the burn; the finish page then reports the progress page's result.
 */
using System.Collections.Generic;
using EngineLib;

namespace MideRa.ViewModel
{
    class BootableDiscWizard : MideRa
    {
        private DataDevicePage dataDevicePage;
        private DataProjectPage dataProjectPage;
        private BootablePropPage bootPropPage;
        private ProgressPage progressPage;
        private FinishPage finishPage;

        /// <summary>
        /// The title comes from the engine's localized strings, so App.OnStartup must have
        /// initialized localization first.
        /// </summary>
        public BootableDiscWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {
            wizardName = DTEngine.Localization.GetString(8416);
            wizardType = ProjectType.BurnBootable;
        }

        /// <summary>
        /// The page fields stay null until CreatePages runs, hence the check.
        /// </summary>
        public override void ClearProject()
        {
            if (dataProjectPage != null)
            {
                dataProjectPage.Clear();
            }
        }

        /// <summary>
        /// The fields keep references to the listed pages so OnShowPage can tell by identity which
        /// page is shown.
        /// </summary>
        public override void CreatePages()
        {
            _pages = new List<MideRaPage>();

            dataDevicePage = new DataDevicePage(this);
            _pages.Add(dataDevicePage);

            dataProjectPage = new DataProjectPage(this);
            _pages.Add(dataProjectPage);

            bootPropPage = new BootablePropPage(this);
            _pages.Add(bootPropPage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);

            finishPage = new FinishPage(this);
            _pages.Add(finishPage);
        }

        public override void OnShowPage(MideRaPage page)
        {
            if (dataProjectPage == page)
            {
                dataProjectPage.SetAdvancedPage(dataDevicePage);
            }

            // Requires App.NextPressed, so showing the progress page in any other way starts no
            // new burn.
            if (progressPage == page && App.NextPressed)
            {
                // Saved so the next app start reads this device back in App.OnStartup.
                Utils.Settings.SetValue("GuiNamespace", "CurrentDevice", App.CurrentDevice);
                IMediaManager MediaManager = App.daemonEngine.GetMediaManager();

                IBurnParameters burnParameters;
                MediaManager.CreateBurnParameters(out burnParameters);

                burnParameters.SetDevice(dataDevicePage.CurrentPhysicalDevice.Value);
                burnParameters.SetWriteSpeed(dataDevicePage.CurrentSpeed.Value);
                // The device page asks for erasing a non-empty rewritable disc, and the advanced
                // panel offers these options, so they are passed on as the data wizard does.
                burnParameters.SetEraseBeforeBurning(dataDevicePage.NeedErase);
                burnParameters.SetDeleteSource(dataDevicePage.DeleteFiles);
                burnParameters.SetFinalize(dataDevicePage.Finalize);
                burnParameters.SetVerify(dataDevicePage.Verify);
                burnParameters.SetAsynchronous(1);
                // progressPage becomes the log handler; its Result and TimeElapsed are what the
                // finish page reads later.
                burnParameters.SetLogHandler(progressPage);

                // The load segment is parsed as hex and the sector count as decimal: "07C0"
                // becomes 0x07C0 (1984) and "4" becomes 4; text that is not a number or exceeds
                // 65535 makes Parse throw before anything is burned.
                ushort bootLoadSegment = ushort.Parse(bootPropPage.LoadSegment, System.Globalization.NumberStyles.HexNumber);
                ushort sectorsCount = ushort.Parse(bootPropPage.SectorsCount);

                // Boot parameters have to be on the tree before BurnTree is handed it.
                App.projectTree.SetBootParameters(bootPropPage.CurrentEmulationType.Value, bootLoadSegment, sectorsCount);
                MediaManager.BurnTree(burnParameters, App.projectTree, dataDevicePage.CurrentFileSystem.Value);
            }

            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                if (progressPage.Result == DTERR_ENUM.DTERR_SUCCEEDED)
                {
                    // Totals are shown only on success; on failure only the time.
                    finishPage.SetText(progressPage.TimeElapsed, dataProjectPage.TotalBurned.FilesCount, dataProjectPage.TotalBurned.FoldersCount, dataProjectPage.TotalBurned.Size);
                }
                else
                    finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);
            }

            // The page's own handling runs only after the wizard has prepared it, for instance
            // after the burn was started.
            page.OnShowPage();
        }
    }
}
