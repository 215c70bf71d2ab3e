/*
 * Declares a native ordered list of audio tracks that BurnAudioList later takes whole. Each entry
 * holds a track name, file name, start position and size, and entries are addressed by an index
 * that Count bounds. Deleting, inserting and swapping change positions, so an index read before
 * such a call can name a different track afterwards. Methods bind by vtable order under IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [Guid("4C3AA838-9BCA-435F-B5B0-2C8D97A30A64")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IAudioList
    {
        /// <summary>
        /// The count comes back through an out parameter instead of a return value, and it bounds
        /// the index for every per-item method.
        /// </summary>
        [DispId(0x60010000)]
        void Count(out int pnCount);
        [DispId(0x60010001)]
        void DeleteAll();
        [DispId(0x60010002)]
        void DeleteItem([In] int nIndex);
        /// <summary>
        /// Start position and size are 64-bit, so offsets past 4 GB fit.
        /// </summary>
        [DispId(0x60010003)]
        void AddFile([In, MarshalAs(UnmanagedType.BStr)] string bsTrackName, [In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In] long nStartPos, [In] long nSize);
        /// <summary>
        /// The bool is passed by reference with no MarshalAs, so it takes the COM interop default
        /// of VARIANT_BOOL.
        /// </summary>
        [DispId(0x60010005)]
        void IsFileSupported([MarshalAs(UnmanagedType.BStr)] string bsFileName, ref bool pvbSupported);
        [DispId(0x60010007)]
        void SwapElements([In] int nIndex1, [In] int nIndex2);
        [DispId(0x60010009)]
        void CreateAudioFile([In, MarshalAs(UnmanagedType.BStr)] string fileName, [MarshalAs(UnmanagedType.Interface)] out IAudioFile ppAudioFile);
        [DispId(0x6001000a)]
        void InsertFile([In] int nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsTrackName, [In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In] long nStartPos, [In] long nSize);
        [DispId(0x6001000b)]
        void GetItem([In] int nIndex, [MarshalAs(UnmanagedType.BStr)] out string pbsTrackName, [MarshalAs(UnmanagedType.BStr)] out string pbsAuthor, [MarshalAs(UnmanagedType.BStr)] out string pbsFileName, out int pnPause, out long pnSize, out long pnStartPos);
        [DispId(0x6001000c)]
        void GetFileSize([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, out long pnSize);
        [DispId(0x6001000d)]
        void GetFileInfo([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [MarshalAs(UnmanagedType.BStr)] out string bsTitle, [MarshalAs(UnmanagedType.BStr)] out string bsAuthor);
        [DispId(0x6001000e)]
        void SetTitle([In] int nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsTitle);
        [DispId(0x6001000f)]
        void SetAuthor([In] int nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsAuthor);
        /// <summary>
        /// Author and pause have no place in AddFile or InsertFile, so they are set per index only
        /// after an entry exists.
        /// </summary>
        [DispId(0x60010010)]
        void SetPause([In] int nIndex, [In] int nPause);
    }
}
