/*
 * Declares info about an image file: a settable file size, a validation refresh and the media info
 * it holds.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    [Guid("946D371C-D1B4-4092-9C95-FABDBFA61DE1")]
    public interface IImageInfo
    {
        /// <summary>
        /// Under IUnknown the property takes two vtable slots, getter then setter, in declaration
        /// order.
        /// </summary>
        long FileSize { get; [param: In]set; }
        void RefreshValidation([In] int bForcedRefresh);
        [return: MarshalAs(UnmanagedType.Interface)]
        IMediaInfo GetMediaInfo();
    }
}
