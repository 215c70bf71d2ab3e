/*
 * Declares the engine's entry interface, from which a caller obtains the language, device and
 * media managers, the supported image and audio lists, image info and a files tree. It has no
 * InterfaceType attribute, so the runtime treats it as dual and its vtable slots follow the
 * IDispatch ones. A failing HRESULT from any of its methods surfaces as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FAppObject)]
    [Guid("9E3F4C8E-B40C-40F1-B5EA-82B8883B2192")]
    
    public interface IDaemonProEngine
    {
        [DispId(0x60020001)]
        InstanceInfo GetInstanceInfo([In] int ForceReloadLicense);
        [DispId(0x60020003)]
        void CheckActivation([In] int ForceOffLineChecking, [In] int ForceServerChecking, out TCheckingResultInfo res);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020006)]
        ILanguageManager GetLanguageManager();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020007)]
        IDeviceManager GetDeviceManager();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x6002000a)]
        IMediaManager GetMediaManager();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x6002000b)]
        ISupportedImages GetSupportedImages();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x6002000c)]
        ISupportedAudioFiles GetSupportedAudio();
        /// <summary>
        /// Unlike the other getters, this one hands back its interface through an out parameter.
        /// </summary>
        [DispId(0x6002000d)]
        void GetImageInfo([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [MarshalAs(UnmanagedType.Interface)] out IImageInfo ppImageInfo);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020011)]
        ITree CreateFilesTree();
    }
}
