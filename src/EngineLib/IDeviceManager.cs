/*
 * Declares the device manager, which lists physical devices, registers a change handler and
 * refreshes the device list.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [Guid("E6DD8CEA-7441-4F9E-B7C3-9C035BF7755E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IDeviceManager
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        IPhysicalDeviceCollection GetPhysicalDevices();
        /// <summary>
        /// Handler and context are raw pointers passed with no marshaling, so the caller builds and
        /// owns whatever they point to.
        /// </summary>
        void DevicesMonitorAddHandler([In] IntPtr pEventHandler, [In] IntPtr pContext);
        void RefreshDevices([In] int wait);

    }
}
