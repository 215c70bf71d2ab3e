using MideRa.Utils;
using EngineLib;
using System.Collections.Generic;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Audio CD wizard. Page order is device (only when shown), track list, progress, finish.
    /// </summary>
    internal class AudioDiscWizard : MideRa
    {
        DataDevicePage dataDevicePage;
        AudioProjectPage audioProjectPage;
        ProgressPage progressPage;
        FinishPage finishPage;

        public AudioDiscWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {
            this.wizardName = DTEngine.Localization.GetString(8417);
            wizardType = ProjectType.BurnAudio;
        }

        public override void ClearProject()
        {
            if (audioProjectPage != null)
            {
                audioProjectPage.Clear();
            }
        }

        public override void CreatePages()
        {
            _pages = new List<MideRaPage>();

            // The device page is always created, even when hidden, because the track list and the
            // burn read its settings.
            dataDevicePage = new DataDevicePage(this);
            if (dataDevicePage.WillBeShown())
                _pages.Add(dataDevicePage);

            audioProjectPage = new AudioProjectPage(this);
            _pages.Add(audioProjectPage);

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
            if (audioProjectPage == page)
            {
                audioProjectPage.AdvancedPage = dataDevicePage;
            }

            // The burn starts only when the progress page is reached by going forward. It runs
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
                // The device page sets Finalize for audio discs.
                burnParams.SetFinalize(dataDevicePage.Finalize);
                burnParams.SetAsynchronous(1);
                burnParams.SetLogHandler(progressPage);
                mediaMgr.BurnAudioList(burnParams, audioProjectPage.AudioList);
            }

            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                // Totals are the tracks and the audio size burned, shown only for result 0.
                if (progressPage.Result == DTERR_ENUM.DTERR_SUCCEEDED)
                    finishPage.SetText(progressPage.TimeElapsed, (uint)audioProjectPage.ListViewAudio.Count,
                        0, audioProjectPage.TotalSize);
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
