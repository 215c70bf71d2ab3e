/*
 * Builds the disc-erase wizard from three pages in a fixed order: erase settings, progress and
 * finish. Showing the progress page after Next starts an asynchronous erase, set up from the
 * settings page's device, erase type and speed, with the progress page as log handler. Showing the
 * finish page copies the progress page's result and elapsed time, then refreshes the device's
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using EngineLib;

namespace MideRa.ViewModel
{ 
	class EraseDiscWizard : MideRa
	{
		EraseDevicePage eraseDevicePage;
		ProgressPage progressPage;
		FinishPage finishPage;

		public EraseDiscWizard(MideRaViewModel wizardModel)
			: base(wizardModel)
		{
			string erase =
				DTEngine.Localization.GetString(8101).ToLower();

			// Lowercases the localized text and then uppercases only its first character, so "ABC
			// DEF" becomes "Abc def".
			wizardName =
				erase.ElementAt(0).ToString().ToUpper()
				+ erase.Remove(0, 1);

			wizardType = ProjectType.EraseDisc;
		}

        public override void CreatePages()
        {
			// List order is navigation order for the base wizard's Previous and Next commands.
			_pages = new List<MideRaPage>();

			//EraseDevicePage
			eraseDevicePage = new EraseDevicePage(this);
			_pages.Add(eraseDevicePage);

			//ProgressPage
			progressPage = new ProgressPage(this);
			_pages.Add(progressPage);

			//FinishPage
			finishPage = new FinishPage(this);
			_pages.Add(finishPage);
		}


		public override void OnShowPage(MideRaPage page)
		{
			if (ReferenceEquals(progressPage, page))
			{
				if (App.NextPressed)
				{
					Utils.Settings.SetValue("GuiNamespace", "CurrentDevice", App.CurrentDevice);

					{
						IMediaManager mediaManager = App.daemonEngine.GetMediaManager();
						IEraseParameters eraseparams;
						mediaManager.CreateEraseParameters(out eraseparams);
						eraseparams.SetDevice(eraseDevicePage.CurrentPhysicalDevice.Value);
						eraseparams.SetEraseType(eraseDevicePage.CurrentEraseType.Value);
						eraseparams.SetEraseSpeed(eraseDevicePage.CurrentSpeed.Value);
						// The progress page is registered as log handler before Erase is called.
						eraseparams.SetAsynchronous(1);

						eraseparams.SetLogHandler(progressPage);
						
						mediaManager.Erase(eraseparams);
					}
				}
			}

			if (ReferenceEquals(finishPage, page))
			{
				finishPage.SetResult(progressPage.Result);
				finishPage.SetText(progressPage.TimeElapsed, 0, 0, 0);
                if (eraseDevicePage.CurrentPhysicalDevice != null && eraseDevicePage.CurrentPhysicalDevice.Value != null )
				    eraseDevicePage.CurrentPhysicalDevice.Value.RefreshDeviceInfo(1);
			}
			// Every page still gets its own OnShowPage after the wizard-specific work above.
			page.OnShowPage();
		}
	}
}
