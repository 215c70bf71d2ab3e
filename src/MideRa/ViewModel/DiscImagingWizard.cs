/*
 * Drives a three-page wizard that copies a disc into an image file: a settings page, a progress
 * page and a finish page, in that order. When the progress page is reached by pressing Next, it
 * stores the image folder in settings, builds grab parameters from the settings page and starts an
 * asynchronous grab that reports to the progress page. When the finish page is shown, it receives
 * the progress page's result and elapsed time. CreatePages must run before OnShowPage, because the
 * page fields compared there are assigned in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EngineLib;
using MideRa.Utils;

namespace MideRa.ViewModel
{
    class DiscImagingWizard : MideRa
    {
        #region Private Members

        private ProgressPage progressPage;
        private DiscImagingPage discImagingPage;
        private FinishPage finishPage;

        #endregion

        #region Constructor
        public DiscImagingWizard(MideRaViewModel wizardModel) : base(wizardModel)
        {

            string _wizardName = DTEngine.Localization.GetString(8418).ToLower();
            // Upper-cases only the first character of the lower-cased string, e.g. "DISC IMAGING"
            // becomes "Disc imaging"; an empty string would make ElementAt(0) throw.
            wizardName = _wizardName.ElementAt(0).ToString().ToUpper() + _wizardName.Remove(0, 1);
            wizardType = ProjectType.GrabDisc;
        }
        #endregion

        #region Base Implementation

        public override void CreatePages()
        {
            // List order is the page order, so the settings page comes first and the finish page
            // last.
            _pages = new List<MideRaPage>();

            discImagingPage = new DiscImagingPage(this);
            _pages.Add(discImagingPage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);
            
            finishPage = new FinishPage(this);
            _pages.Add(finishPage);

        }

        public override void OnShowPage(MideRaPage page)
        {
            // The NextPressed check keeps a Back step onto the progress page from starting a
            // second grab.
            if (progressPage == page && App.NextPressed)
            {
                // Keeps everything up to and including the last backslash, e.g. "C:\img\disc.iso"
                // gives "C:\img\"; with no backslash, LastIndexOf gives -1 and the stored folder
                // is "".
                Settings.SetString("GuiNamespace", "SaveImageFolder", discImagingPage.ImagePath.Remove(discImagingPage.ImagePath.LastIndexOf("\\")+1));

                EngineLib.IMediaManager mediaManager = App.daemonEngine.GetMediaManager();
                EngineLib.IGrabParameters grabImageParams;
                mediaManager.CreateGrabParameters(out grabImageParams);

                grabImageParams.SetDevice(discImagingPage.CurrentPhysicalDevice.Value);
                grabImageParams.SetOutputFileName(discImagingPage.ImagePath);
                grabImageParams.SetSkipBadBlocks(discImagingPage.SkipBadBlocks);
                grabImageParams.SetSpeed(discImagingPage.CurrentSpeed.Value);
                // Asynchronous mode lets GrabImage return at once while progress reaches the
                // progress page through the log handler.
                grabImageParams.SetAsynchronous(1);

                grabImageParams.SetLogHandler(progressPage); // the log handler

                mediaManager.GrabImage(grabImageParams);
            }
            if (finishPage == page)
            {
                finishPage.SetResult(progressPage.Result);
                // Grabbing reports no file, folder or size totals, so zeros are passed and the
                // finish page hides those lines.
                finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);
            }
            // The page's own handler runs after the wizard has prepared it.
            page.OnShowPage();
        }
        #endregion
    }
}
