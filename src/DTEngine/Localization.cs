/*
 * Holds one static ILanguageManager; InitLocalization must store it before any GetString call,
 * which forwards the string id to it.
 */
using System.Text;
using EngineLib;

namespace DTEngine
{
    class Localization
    {
        public static ILanguageManager langManager;
        
        public static void InitLocalization(ILanguageManager _langManager)
        {
            langManager = _langManager;
        }

        public static string GetString(int strId)
        {
            return langManager.GetString(strId);
        }

    }
}
