/*
 * Declares the callback given to each parameter object's SetLogHandler. Through it, an operation
 * reports messages, progress, buffer fill, stages and its final result, and asks for message boxes
 * or text input. GetIsCanceled exposes a cancel flag as an out int.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6DD934FE-018A-40C5-870F-1D544F26FFA4")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IMediaProcessLogHandler
    {
        void OnBurnMessage([In, MarshalAs(UnmanagedType.BStr)] string Message, TMediaProcessLogMessageType MessageType);
        void OnSetProgress([In] double nPercent);
        void OnSetBuferStatus([In] int nPercent);
        void OnMessageBox([In, MarshalAs(UnmanagedType.BStr)] string Message, [In] int MessageType);
        void GetIsCanceled(out int pbIsCanceled);
        /// <summary>
        /// hrResult is marked as an HRESULT yet arrives as a plain int, so a failure code is passed
        /// in as a value and does not throw.
        /// </summary>
        void OnFinish([MarshalAs(UnmanagedType.Error)] int hrResult);
        void SetMaxStages([In] int nMaxStages);
        void SetCurrentStage([In] int nStage);
        void GetMaxStages(out int pnMaxStages);
        void GetCurrentStage(out int pnStage);
        /// <summary>
        /// The entered text comes back as an out BSTR and the outcome as an out int, alongside the
        /// TextSize value and password flag given to the handler.
        /// </summary>
        void OnMessageEdit([In, MarshalAs(UnmanagedType.BStr)] string Caption, [In, MarshalAs(UnmanagedType.BStr)] string Label, [MarshalAs(UnmanagedType.BStr)] out string Text, [In] int TextSize, [In, MarshalAs(UnmanagedType.BStr)] string ImageFile, [In] int IsPassword, out int bRet);
    }
}
