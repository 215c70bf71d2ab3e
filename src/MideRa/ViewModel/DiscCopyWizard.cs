/*
 * Wizard for copying a disc, built from three pages shown in order: copy settings, progress and
 * finish. When the progress page is reached by pressing Next, the settings from the first page are
 * copied into engine copy parameters and the copy starts asynchronously, reporting to the progress
 * page. On the finish page, the progress page's result and elapsed time are shown and the target
 * device's information is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using DTEngine;
using EngineLib;

namespace MideRa.ViewModel
{
    class DiscCopyWizard : MideRa
    {
        DiscCopyPage discCopyPage;
        ProgressPage progressPage;
        FinishPage finishPage;

        public DiscCopyWizard(MideRaViewModel wizardModel)
            : base(wizardModel)
        {
            string wizName = Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_COPY_DISC_TITLE).ToLower();
            // Capitalizes only the first letter of the lowercased title, so COPY DISC becomes Copy
            // disc.
            this.wizardName = wizName.ElementAt(0).ToString().ToUpper() + wizName.Remove(0, 1);
            this.wizardType = ProjectType.CopyDisc; 
        }

        public override void CreatePages()
        {
            _pages = new List<MideRaPage>();

            discCopyPage = new DiscCopyPage(this);
            _pages.Add(discCopyPage);

            progressPage = new ProgressPage(this);
            _pages.Add(progressPage);

            finishPage = new FinishPage(this);
            _pages.Add(finishPage);
        }

        public override void OnShowPage(MideRaPage page)
        {
            // The copy starts only when the progress page is shown with App.NextPressed set.
            if (progressPage == page && App.NextPressed)
            {
                IMediaManager mediaManager = App.daemonEngine.GetMediaManager();

                IDiskCopyParameters diskCopyParameters;
                mediaManager.CreateDiskCopyParameters(out diskCopyParameters);

                // The source device, target device and speed come from the first page's current
                // selections.
                diskCopyParameters.SetReadDevice(discCopyPage.CurrentSourcePhysicalDevice.Value);
                diskCopyParameters.SetWriteDevice(discCopyPage.CurrentPhysicalDevice.Value);
                diskCopyParameters.SetWriteSpeed(discCopyPage.CurrentSpeed.Value);
                diskCopyParameters.SetFlyCopy(discCopyPage.CopyOnFly);
                diskCopyParameters.SetFinalize(discCopyPage.Finalize);
                diskCopyParameters.SetDeleteSource(discCopyPage.ClearOnFinish);
                diskCopyParameters.SetImageFileName(discCopyPage.ImagePath);
                diskCopyParameters.SetAsynchronous( 1);

                // Registering the progress page as log handler lets it receive the copy's reports
                // while the copy runs.
                diskCopyParameters.SetLogHandler(progressPage); 

                mediaManager.CopyDisk(diskCopyParameters);
            }

            if(finishPage == page)
            { 
                finishPage.SetResult(progressPage.Result);
                finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);

                // Refreshes the target device's information after the copy, and skips this when no
                // target is selected.
                if (discCopyPage.CurrentPhysicalDevice != null && discCopyPage.CurrentPhysicalDevice.Value != null )
                    discCopyPage.CurrentPhysicalDevice.Value.RefreshDeviceInfo( 1); 
            }

            // The page's own OnShowPage runs last, after the copy has started or the finish page
            // has been filled in.
            page.OnShowPage();
        }}}
