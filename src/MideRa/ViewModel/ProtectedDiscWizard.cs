using MideRa.Utils;
using EngineLib;
using System.Collections.Generic;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Burns a data project protected by a password. Page order is device (only when shown),
    /// project, password, progress, finish.
    /// </summary>
    internal class ProtectedDiscWizard : MideRa
    {
        DataDevicePage dataDevicePage;
        DataProjectPage dataProjectPage;
        ProtectedPropPage protectedPropPage;
        ProgressPage progressPage;
        FinishPage finishPage;

        public ProtectedDiscWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {
            this.wizardName = DTEngine.Localization.GetString(8415);
            wizardType = ProjectType.BurnProtected;
        }

        public override void ClearProject()
        {
            if (dataProjectPage != null)
            {
                dataProjectPage.Clear();
            }
        }

        public override void CreatePages()
        {
            _pages = new List<MideRaPage>();

            // The device page is always created, even when hidden, because the burn reads its
            // settings.
            dataDevicePage = new DataDevicePage(this);
            if (dataDevicePage.WillBeShown())
                _pages.Add(dataDevicePage);

            dataProjectPage = new DataProjectPage(this);
            _pages.Add(dataProjectPage);

            protectedPropPage = new ProtectedPropPage(this);
            _pages.Add(protectedPropPage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);

            finishPage = new FinishPage(this);
            _pages.Add(finishPage);
        }

        /// <summary>
        /// Keeps the device page at position 0 when it should show and removes it otherwise.
        /// </summary>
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
                dataProjectPage.SetAdvancedPage(dataDevicePage);
            }

            // The burn starts only when the progress page is reached by Next. It runs
            // asynchronously and reports to progressPage.
            if (progressPage == page && App.NextPressed)
            {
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
                burnParams.SetAsynchronous(1);
                burnParams.SetLogHandler(progressPage);
                mediaMgr.BurnProtectedTree(burnParams, App.projectTree, dataDevicePage.CurrentFileSystem.Value, protectedPropPage.Password);
            }

            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                // Totals are shown only on success; on failure only the time.
                if (progressPage.Result == DTERR_ENUM.DTERR_SUCCEEDED)
                {
                    finishPage.SetText(progressPage.TimeElapsed, dataProjectPage.TotalBurned.FilesCount, dataProjectPage.TotalBurned.FoldersCount, dataProjectPage.TotalBurned.Size);
                }
                else
                    finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);

                // Drive info is re-read after burning so the media state is current.
                if (dataDevicePage.CurrentPhysicalDevice != null && dataDevicePage.CurrentPhysicalDevice.Value != null)
                    dataDevicePage.CurrentPhysicalDevice.Value.RefreshDeviceInfo(1);
            }

            page.OnShowPage();
        }
    }
}
