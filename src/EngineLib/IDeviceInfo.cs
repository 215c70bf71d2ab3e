/*
 * Declares a per-device query interface giving vendor and model, write formats and speeds, and
 * details of the loaded disc: its type, file system, writability, blankness, free space, whether
 * it is a CD, and its media info.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("AC265ACE-C759-4596-95FE-A31881C71213")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IDeviceInfo
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetVendor();
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetModel();
        uint GetDeviceWriteFormats();
        /// <summary>
        /// Speeds form two lists selected by the read flag, and idx in GetSupportedSpeed should
        /// stay below the count returned here for the same flag.
        /// </summary>
        int GetSupportedSpeedsCount([In] int IsReadSpeed);
        TSpeed GetSupportedSpeed([In] int IsReadSpeed, [In] int idx);
        DiskType GetDiskType();
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDiskTypeStr();
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSimpleDiskTypeStr();
        TDiskFileSystem GetDiskFileSystem();
        int GetDiskIsWritable();
        int GetDiskIsBlank();
        long GetDiskFreespace();
        int GetDiskIsCD();        
        [return: MarshalAs(UnmanagedType.Interface)]
        IMediaInfo GetMediaInfo();        
    }
}
