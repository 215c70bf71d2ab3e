/*
 * Declares one interface language, giving its name and native name as BSTRs that the marshaler
 * turns into managed strings.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [Guid("4BA1A44F-7A5B-471F-8BFA-46DA7CE35D99")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface ILanguage
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetNativeName();
    }
}
