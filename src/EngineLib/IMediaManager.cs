/*
 * Runs the engine's media operations in two steps: a Create method returns a parameter or audio
 * list object through an out parameter, the caller fills it in, and the matching call runs the
 * job. Grab parameters go to GrabImage, burn parameters to BurnImage, BurnTree, BurnProtectedTree
 * or BurnAudioList, disc copy parameters to CopyDisk, and erase parameters to Erase. No method
 * keeps its HRESULT, so failures come back as exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [Guid("02E06802-E28F-4021-B74B-50072AB28DD7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IMediaManager
    {
        void CreateGrabParameters([MarshalAs(UnmanagedType.Interface)] out IGrabParameters pGrabParameters);
        void GrabImage([In, MarshalAs(UnmanagedType.Interface)] IGrabParameters pGrabParameters);
        /// <summary>
        /// Checks an image file against a password and a given size, and reports the outcome
        /// through the MountResult out value rather than a return.
        /// </summary>
        void CheckImageFile([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword, [In] long nFileSize, out MountResult pMountResult);
        void CreateBurnParameters([MarshalAs(UnmanagedType.Interface)] out IBurnParameters pBurnParameters);
        void CreateDiskCopyParameters([MarshalAs(UnmanagedType.Interface)] out IDiskCopyParameters pDiskCopyParameters);
        void BurnImage([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters);
        void CreateEraseParameters([MarshalAs(UnmanagedType.Interface)] out IEraseParameters pEraseParameters);
        void Erase([In, MarshalAs(UnmanagedType.Interface)] IEraseParameters pEraseParameters);
        void CreateAudioList([MarshalAs(UnmanagedType.Interface)] out IAudioList ppAudioList);
        void BurnTree([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] ITree pTree, [In] DiskFileSystemType fileSystem);

        void BurnProtectedTree([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] ITree pTree, [In] DiskFileSystemType fileSystem, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword);
        void BurnAudioList([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] IAudioList pAudioList);
        void CopyDisk([In, MarshalAs(UnmanagedType.Interface)] IDiskCopyParameters pDiskCopyParameters);
        /// <summary>
        /// pbCancelState is a single byte passed by reference, so the callee works on the caller's
        /// variable rather than a separate value.
        /// </summary>
        void ImportTreeFromDevice([In, MarshalAs(UnmanagedType.Interface)] ITree pTree, [In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pPhysicalDevice, [In, MarshalAs(UnmanagedType.Interface)] IReplaceItemEvents pEventHandler, [In] ref byte pbCancelState);        
    }
}
