/*
 * Declares settings for an erase: the device, erase type, speed, asynchronous flag and log handler
 * are set here, then the object is passed to Erase.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0BDEEDDF-B549-447F-BA86-0CFF75590384")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IEraseParameters
    {
        void SetDevice([In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pPhysicalDevice);
        void SetEraseType([In] EraseDiskType EraseDiskType);
        void SetEraseSpeed([In] TSpeed nSpeed);
        void SetAsynchronous([In] int bAsynch);
        void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
    }
}
