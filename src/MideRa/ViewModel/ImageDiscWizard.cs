using System.Collections.Generic;
using EngineLib;
using MideRa.Utils;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Wizard that burns an image file to a disc through three pages: drive and image, progress
    /// and finish.
    /// </summary>
    class ImageDiscWizard : MideRa
    {
        #region Private Members

        private DeviceAndImagePage deviceAndImagePage;
        private ProgressPage progressPage;
        private FinishPage finishPage;

        #endregion

        #region Constructor
        public ImageDiscWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {
            wizardName = DTEngine.Localization.GetString(5341);
            wizardType = ProjectType.BurnImage;
        }
        #endregion

        #region Base Implementation

        public override void CreatePages()
        {
            // The drive and image page stays first: the main window puts a start-up image into
            // Pages[0].
            _pages = new List<MideRaPage>();

            deviceAndImagePage = new DeviceAndImagePage(this);
            _pages.Add(deviceAndImagePage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);

            finishPage = new FinishPage(this);
            _pages.Add(finishPage);
        }

        public override void OnShowPage(MideRaPage page)
        {
            // The burn starts only when the progress page is reached by Next.
            if (progressPage == page && App.NextPressed)
            {
                Settings.SetValue("GuiNamespace", "CurrentDevice", App.CurrentDevice);

                IMediaManager mediaManager = App.daemonEngine.GetMediaManager();
                IBurnParameters burnParams;
                mediaManager.CreateBurnParameters(out burnParams);

                burnParams.SetDevice(deviceAndImagePage.CurrentPhysicalDevice.Value);
                burnParams.SetWriteSpeed(deviceAndImagePage.CurrentSpeed.Value);
                burnParams.SetImageFileName(deviceAndImagePage.ImagePath);
                // Empty for an image without a password; set by the page after PasswordModal.
                burnParams.SetImagePassword(deviceAndImagePage.Password);
                burnParams.SetEraseBeforeBurning(deviceAndImagePage.NeedErase);
                // The burn runs asynchronously; progress and result reach progressPage through the
                // log handler.
                burnParams.SetAsynchronous(1);
                burnParams.SetLogHandler(progressPage);

                mediaManager.BurnImage(burnParams);
            }

            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);

                // Drive info is re-read after burning so the media state is current.
                if (deviceAndImagePage.CurrentPhysicalDevice != null && deviceAndImagePage.CurrentPhysicalDevice.Value != null)
                    deviceAndImagePage.CurrentPhysicalDevice.Value.RefreshDeviceInfo(1);
            }

            page.OnShowPage();
        }
        #endregion
    }
}
