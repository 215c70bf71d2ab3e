/*
 * Declares a native settings object for burning. The caller writes device, image name and
 * password, speed, log handler, burn type and flags through setters, then passes the object to one
 * of the media manager's burn methods. There are no getters, so settings can only be written.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("E80D58E9-8C36-43D9-A288-875642F0FE0F")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IBurnParameters
    {
        void SetDevice([In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);
        void SetImageFileName([In, MarshalAs(UnmanagedType.BStr)] string bsImageFileName);
        void SetImagePassword([In, MarshalAs(UnmanagedType.BStr)] string bsPassword);
        void SetWriteSpeed([In] TSpeed nSpeed);
        void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
        /// <summary>
        /// Verify, finalize, delete-source, asynchronous and erase-before flags travel as plain int
        /// rather than bool, so no boolean marshaling applies.
        /// </summary>
        void SetVerify([In] int bVerify);
        void SetFinalize([In] int bFinalize);
        void SetDeleteSource([In] int bDeleteSource);
        void SetBurnType([In] BurnType BurnType);
        void SetAsynchronous([In] int bAsynch);
        void SetEraseBeforeBurning([In] int bEraseBefore);
    }
}
