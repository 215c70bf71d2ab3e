using System.Collections.Generic;
using EngineLib;

namespace MideRa.ViewModel
{
    /// <summary>
    /// View model of the options dialog: the engine's interface languages with the active one
    /// chosen. The choice takes effect only through ApplyChanges.
    /// </summary>
    class OptionsWindow
    {
        private List<ViewModelItem<ILanguage>> languages;
        private ViewModelItem<ILanguage> currentLanguage;

        public OptionsWindow()
        {
            languages = new List<ViewModelItem<ILanguage>>();

            // Languages are matched by name, since the engine may hand out a new object for the
            // same language on every call.
            string activeName = App.langManager.GetActiveLanguage().GetName();
            int count = App.langManager.GetLanguagesCount();
            for (int i = 0; i < count; i++)
            {
                ILanguage language = App.langManager.GetLanguageByIdx(i);
                ViewModelItem<ILanguage> item = new ViewModelItem<ILanguage>(language.GetNativeName(), language);
                languages.Add(item);
                if (language.GetName() == activeName)
                    currentLanguage = item;
            }
        }

        public List<ViewModelItem<ILanguage>> Languages
        {
            get { return languages; }
        }

        public ViewModelItem<ILanguage> CurrentLanguage
        {
            get { return currentLanguage; }
            set { currentLanguage = value; }
        }

        /// <summary>
        /// Makes the chosen language active and has the main window re-read every caption.
        /// </summary>
        public void ApplyChanges()
        {
            if (currentLanguage == null)
                return;

            App.langManager.SetActiveLanguage(currentLanguage.Value);
            ((MideRaViewModel)App.m_MainWnd.DataContext).RefreshLanguages();
        }
    }
}
