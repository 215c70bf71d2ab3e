/*
 * Runs the data-disc burning wizard through an optional device page, the project page, a progress
 * page and a finish page, in that order. The device page is in the list only while its WillBeShown
 * reports true, and RefreshPages puts it back at the front or drops it as that changes. When the
 * progress page is shown after Next, the device page's choices are packed into burn parameters and
 * the project tree is burned. The finish page then reports the progress result and totals.
 */
using MideRa.Utils;
using EngineLib;
using System.Collections.Generic;

namespace MideRa.ViewModel
{
    internal class DataDiscWizard : MideRa
    {
        DataDevicePage dataDevicePage;
        DataProjectPage dataProjectPage;
        ProgressPage progressPage;
        FinishPage finishPage;

        public DataDiscWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {
            this.wizardName = DTEngine.Localization.GetString(8414);
            wizardType = ProjectType.BurnData;
        }


        public override void ClearProject()
        {
            if (dataProjectPage != null)
            {
                dataProjectPage.Clear();
            }
        }

        /// <summary>
        /// Must run before RefreshPages and OnShowPage, which use these page fields without null
        /// checks.
        /// </summary>
        public override void CreatePages()
        {
            _pages = new List<MideRaPage>();

            dataDevicePage = new DataDevicePage(this);
            if (dataDevicePage.WillBeShown())
                _pages.Add(dataDevicePage);

            dataProjectPage = new DataProjectPage(this);
            _pages.Add(dataProjectPage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);

            finishPage = new FinishPage(this);
            _pages.Add(finishPage);
        }

        public override void RefreshPages()
        {
            if (dataDevicePage.WillBeShown())
            {
                if (!_pages.Contains(dataDevicePage))
                {
                    _pages.Insert(0, dataDevicePage);
                }
            }
            else
            {
                _pages.Remove(dataDevicePage);
            }
        }

        public override void OnShowPage(MideRaPage page)
        {
            if (dataProjectPage == page)
            {
                // The project page receives the device page each time it shows, even when the
                // device page is not in the list.
                dataProjectPage.SetAdvancedPage(dataDevicePage);
            }

            // Only a move made with Next starts the burn, and reaching the progress page any other
            // way starts nothing.
            if (progressPage == page && App.NextPressed)
            {
                // The chosen device index is saved to settings before the burn parameters are
                // built.
                Settings.SetValue("GuiNamespace", "CurrentDevice", App.CurrentDevice);
                IMediaManager mediaMgr = App.daemonEngine.GetMediaManager();
                IBurnParameters burnParams;
                mediaMgr.CreateBurnParameters(out burnParams);
                burnParams.SetDevice(dataDevicePage.CurrentPhysicalDevice.Value);
                burnParams.SetEraseBeforeBurning(dataDevicePage.NeedErase);
                burnParams.SetWriteSpeed(dataDevicePage.CurrentSpeed.Value);
                burnParams.SetDeleteSource(dataDevicePage.DeleteFiles);
                burnParams.SetFinalize(dataDevicePage.Finalize);
                burnParams.SetVerify(dataDevicePage.Verify);
                // Asynchronous mode is requested, and progress is reported to the progress page,
                // which is set as the log handler.
                burnParams.SetAsynchronous(1);
                burnParams.SetLogHandler(progressPage);
                mediaMgr.BurnTree(burnParams, App.projectTree, dataDevicePage.CurrentFileSystem.Value);
            }

            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                // Totals are shown only on success, and any other result shows zero files, folders
                // and size.
                if (progressPage.Result == DTERR_ENUM.DTERR_SUCCEEDED)
                    finishPage.SetText(progressPage.TimeElapsed, dataProjectPage.TotalBurned.FilesCount,
                        dataProjectPage.TotalBurned.FoldersCount, dataProjectPage.TotalBurned.Size);
                else
                    finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);

                // Refreshes the chosen device's info when the finish page shows, if a device with
                // an engine object is selected.
                if (dataDevicePage.CurrentPhysicalDevice != null && dataDevicePage.CurrentPhysicalDevice.Value != null)
                    dataDevicePage.CurrentPhysicalDevice.Value.RefreshDeviceInfo(1);
            }

            // The page's own handler runs last, after the wizard has prepared it.
            page.OnShowPage();
        }
    }
}
