/*
 * Runs wizard pages and the home view model without a window. The constructor installs
 * IdLanguageManager before every test, so each localized text is "#" plus its id and no language
 * data is needed; wizards are built with a null MideRaViewModel.
 */
using System.Collections.Generic;
using EngineLib;
using MideRa.ViewModel;
using Xunit;

namespace MideRa.Tests
{
    /// <summary>
    /// The wizard pages that load without WPF, read with string ids for their texts.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// Reports no languages and turns any id into "#id", so GetString(8415) gives "#8415".
        /// </summary>
        private class IdLanguageManager : ILanguageManager
        {
            public int GetLanguagesCount() { return 0; }
            public ILanguage GetLanguageByIdx(int Index) { return null; }
            public ILanguage GetActiveLanguage() { return null; }
            public void SetActiveLanguage(ILanguage pLang) { }
            public string GetString(int StrId) { return "#" + StrId; }
        }

        public ViewModelTests()
        {
            DTEngine.Localization.InitLocalization(new IdLanguageManager());
        }

        [Fact]
        public void FinishPageShowsTheTotalsSetAfterItIsBound()
        {
            // global:: is needed because inside MideRa.Tests the name MideRa resolves to the
            // namespace, not the class.
            var page = new FinishPage(new global::MideRa.ViewModel.MideRa(null));
            var changed = new List<string>();
            page.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Each of the four totals must raise PropertyChanged so bound views update.
            page.SetText("00:01:00", 3, 1, 2048);

            Assert.Contains("TotalTimeElapsed", changed);
            Assert.Contains("TotalDataBurned", changed);
            Assert.Contains("TotalFilesCount", changed);
            Assert.Contains("TotalFoldersCount", changed);
        }

        [Fact]
        public void DiscWithUdfAndJolietKeptByTheProjectOffersUdf()
        {
            var page = new DataDevicePage(new global::MideRa.ViewModel.MideRa(null));
            // The engine's file system record is an embedded interop type, set here through
            // reflection.
            var discFS = typeof(DeviceInfo).GetField("CurrentDiscFS");
            // The field belongs to DeviceInfo yet is read from the page, so DataDevicePage derives
            // from DeviceInfo; the changed record is written back with SetValue.
            object fileSystems = discFS.GetValue(page);
            fileSystems.GetType().GetField("bUDFPresent").SetValue(fileSystems, (byte)1);
            fileSystems.GetType().GetField("bJolietPresent").SetValue(fileSystems, (byte)1);
            discFS.SetValue(page, fileSystems);
            // With Clear chosen, only UDF should be offered although Joliet is present too.
            page.CurrentProjectType = (int)EditProjectTypeOption.Clear;

            var offered = page.FileSystemsCollection;

            Assert.Single(offered);
            Assert.Equal(DiskFileSystemType.fsUDF, page.CurrentFileSystem.Value);
        }

        [Fact]
        public void LeavingAWizardHidesItsPageAndALanguageChangeShowsTheNewWizards()
        {
            var wizard = new global::MideRa.ViewModel.MideRa(null);
            var page = new FinishPage(wizard);
            wizard.CurrentPage = page;

            // Clearing CurrentPage must reset IsCurrentPage on the page that was current.
            wizard.CurrentPage = null;

            Assert.False(page.IsCurrentPage);

            var home = new MideRaViewModel();
            var changed = new List<string>();
            home.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Refreshing languages must announce Wizards and leave the first wizard selected.
            home.RefreshLanguages();

            Assert.Contains("Wizards", changed);
            Assert.Same(home.Wizards[0], home.CurrentWizard);
        }
    }
}
