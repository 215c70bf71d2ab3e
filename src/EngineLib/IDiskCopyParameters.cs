/*
 * Declares a native settings object for copying a disc. Separate read and write devices, an image
 * file name, write speed, log handler and flags are set one by one, then the object is passed to
 * CopyDisk. Like the other parameter objects, it has setters only, and its flags travel as int.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("60BED6CE-3E3B-4205-971C-627F48DA6D56")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IDiskCopyParameters
    {
        void SetReadDevice([In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);
        void SetWriteDevice([In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);
        void SetImageFileName([In, MarshalAs(UnmanagedType.BStr)] string bsImageFileName);
        void SetWriteSpeed([In] TSpeed nSpeed);
        void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
        void SetDeleteSource([In] int bDeleteSource);
        void SetFinalize([In] int bFinalize);
        void SetFlyCopy([In] int bFlyCopy);
        void SetAsynchronous([In] int bAsynch);
    }
}
