/*
 * Declares the language manager. Languages are read by index up to GetLanguagesCount, an ILanguage
 * can be made active, and GetString returns text for a numeric string ID.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [Guid("A857AA74-512F-438B-9A54-16FF6F0FCD18")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface ILanguageManager
    {
        int GetLanguagesCount();

        [return: MarshalAs(UnmanagedType.Interface)]
        ILanguage GetLanguageByIdx([In] int Index);

        [return: MarshalAs(UnmanagedType.Interface)]
        ILanguage GetActiveLanguage();

        void SetActiveLanguage([In, MarshalAs(UnmanagedType.Interface)] ILanguage pLang);

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetString([In] int StrId);
    } 
}
