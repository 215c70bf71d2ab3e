/*
 * Declares settings for grabbing a disc into an image file: a log handler, device, speed, output
 * file, and int flags for skipping bad blocks and for running asynchronously. The object is then
 * passed to GrabImage.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("66C5F962-9B7D-45D7-9585-19F70DDCA9B3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IGrabParameters
    {
        void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
        void SetDevice([In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);
        void SetSpeed([In] TSpeed nKbInSec);
        void SetOutputFileName([In, MarshalAs(UnmanagedType.BStr)] string bsFileName);
        void SetSkipBadBlocks([In] int bSkipBadBlocks);
        void SetAsynchronous([In] int bAsynch);
    }
}
