/*
 * Declares the .NET side of a COM type library: enums, fixed-layout structs and IUnknown-based
 * interfaces shared with a native engine. Every enum and struct names the same library GUID in
 * TypeIdentifier, and every interface also carries TypeIdentifier, so copies of these types in
 * different assemblies count as one type. Plain data crosses as enum codes and structs passed by
 * value, and objects cross as interface pointers. A tree hands out node lists, lists hand out
 * nodes, and nodes hand back parent and child lists, while the device and supported-format
 * collections are walked by count and index.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.InteropServices;

    #pragma warning disable 108

    /// <summary>
    /// The explicit numbers are what crosses the boundary, for example into
    /// ITree.SetBootParameters, so renumbering or reordering members changes what the native side
    /// receives.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TEmulationType")]
    public enum TEmulationType
    {
        etNoEmulation = 0,
        et120diskette = 1,
        et144diskette = 2,
        et288diskette = 3,
        etHardDrive = 4,
    }

    /// <summary>
    /// InstanceInfo holds this type twice. A zeroed struct reads as ltNotSelected for both fields.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.LicenseType")]
    public enum LicenseType
    {
        ltNotSelected = 0,
        ltFree = 1,
        ltTrial = 2,
        ltPaid = 3,
    }

    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TServerMessageType")]
    public enum TServerMessageType
    {
        smtError = 0,
        smtWarning = 1,
        smtInfo = 2,
    }

    /// <summary>
    /// The values run without gaps from 0 to 17. Zero is lcrSuccess, so a zero-initialised
    /// TCheckingResultInfo that was never filled in still reads as success in Result.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TLicenseCheckingResult")]
    public enum TLicenseCheckingResult
    {
        lcrSuccess = 0,
        lcrFailed = 1,
        lcrInvalidLicense = 2,
        lcrRequestEmail = 3,
        lcrTryLater = 4,
        lcrTrialExpired = 5,
        lcrConnectionError = 6,
        lcrUncheckedWarning = 7,
        lcrUncheckedTimeout = 8,
        lcrSystemIdChanged = 9,
        lcrOnAnotherSystemId = 10,
        lcrNetServiceUnsupportedVersion = 11,
        lcrApplicationIsCorrupted = 12,
        lcrNetServiceConnectionError = 13,
        lcrTrialWarning = 14,
        lcrNotActivated = 15,
        lcrUpdatePeriodRanOut = 16,
        lcrDataFileSavingError = 17,
    }

    /// <summary>
    /// TTrackInfo stores this enum as a four-byte int.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TTrackType")]
    public enum TTrackType
    {
        ttMaintenance = 0,
        ttAudio = 1,
        ttMode1 = 2,
        ttMode2 = 3,
        ttMode2Form1 = 4,
        ttMode2Form2 = 5,
    }

    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TMediaProcessLogMessageType")]
    public enum TMediaProcessLogMessageType
    {
        lmtInformation = 0,
        lmtError = 1,
    }

    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.ImageType")]
    public enum ImageType
    {
        itFolder = 0,
        itImageFile = 1,
    }

    /// <summary>
    /// IPhysicalDevice.GetState returns this type. A default value is vdsEmpty, not vdsNone.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TypeDeviceState")]
    public enum TypeDeviceState
    {
        vdsEmpty = 0,
        vdsMediaPresent = 1,
        vdsEjected = 2,
        vdsNone = 3,
    }

    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.MountResult")]
    public enum MountResult
    {
        mrSuccess = 0,
        mrFailed = 1,
        mrInvalidPassword = 2,
        mrAccessDenied = 3,
    }

    /// <summary>
    /// With Pack=1 and four byte fields, the struct is exactly four bytes with no padding. Each
    /// flag is a byte rather than a bool, so it keeps a one-byte native size.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TDiskFileSystem")]
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct TDiskFileSystem
    {
        public byte bUDFPresent;
        public byte bJolietPresent;
        public byte bISO9660Present;
        public byte bElToritoBootRecordPresent;
    }

    /// <summary>
    /// Pack=8 aligns each long to 8 bytes. SessionIdx sits at offset 0, then 4 padding bytes put
    /// TrackIdx at 8, TrackType at 16, SectorsNum at 20, Size at 24 and Index01 at 56. The two BSTR
    /// pointers start at 64, and the second lands at 72 on 64-bit or 68 on 32-bit.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TTrackInfo")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TTrackInfo
    {
        public int SessionIdx;
        public long TrackIdx;
        public TTrackType TrackType;
        public int SectorsNum;
        public long Size;
        public long Index;
        public long IndexLength;
        public long Index00;
        public long Index01;
        /// <summary>
        /// The marshaler converts between these strings and BSTR pointers in both directions. A
        /// null string becomes a null pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string bsCDTextAuthor;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsCDTextTitle;
    }

    /// <summary>
    /// With Pack=4 the offsets are Result 0, IsSuccessResult 4, Message 8 (2048 ushorts, 4096
    /// bytes), URL 4104, NewVersionAvailable 4616, UpdateURL 4620, TrialDaysLeft 5132, MessageType
    /// 5136, the two 32-element button arrays at 5140 and 5204, and MessageHideCloseBtn 5268, for
    /// 5272 bytes in total.
    /// </summary>
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TCheckingResultInfo")]
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TCheckingResultInfo
    {
        public TLicenseCheckingResult Result;
        public int IsSuccessResult;
        /// <summary>
        /// A ByValArray is stored inline, not as a pointer. Before the struct is marshaled to
        /// native code, the managed array must have exactly SizeConst elements, for example new
        /// ushort[2048]. Casting each element to char turns the contents into text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=2048)]
        public ushort[] Message;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=256)]
        public ushort[] URL;
        public int NewVersionAvailable;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=256)]
        public ushort[] UpdateURL;
        public int TrialDaysLeft;
        public TServerMessageType MessageType;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=32)]
        public ushort[] MessageOpenLinkBtnText;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=32)]
        public ushort[] MessageCloseBtnText;
        public int MessageHideCloseBtn;
    }

    /// <summary>
    /// Layout with Pack=4: Serial uses 66 bytes from offset 0, InstallationName 258 bytes from 66,
    /// License 324, SecondLicenseType 328, and HardwareId 130 bytes from 332. Two padding bytes
    /// move TrackDaysLeft to 464, VerifiedLicense follows at 468, and the total is 472 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.InstanceInfo")]
    public struct InstanceInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=33)]
        public ushort[] Serial;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=129)]
        public ushort[] InstallationName;
        public LicenseType License;
        public LicenseType SecondLicenseType;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=65)]
        public ushort[] HardwareId;
        public int TrialDaysLeft;
        public int VerifiedLicense;
    }

    /// <summary>
    /// Pack=4 caps the pointer's alignment at 4. On 64-bit, pSpeedX therefore sits at offset 4 and
    /// the struct is 12 bytes; on 32-bit it is 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [TypeIdentifier("36eddff6-ebfb-41cc-bd63-b84833aa20a1", "EngineLib.TSpeed")]
    public struct TSpeed
    {
        public uint ulSpeedInKBps;
        /// <summary>
        /// This file only stores the pointer-sized value; nothing here dereferences it.
        /// </summary>
        public IntPtr pSpeedX;
    }

    /// <summary>
    /// For an IUnknown interface, declaration order sets the vtable slots, and each property
    /// accessor takes its own slot (getter before setter). Adding, removing or reordering any
    /// accessor or method shifts every later call to the wrong native function.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D51197CE-6D1A-4447-8250-94E282000961")]
    [TypeIdentifier]
    public interface INode
    {
        string Name { [DispId(1610678272)][return: MarshalAs(UnmanagedType.BStr)]get; [DispId(1610678272)][param: In, MarshalAs(UnmanagedType.BStr)]set; }
        string Source { [DispId(1610678277)][return: MarshalAs(UnmanagedType.BStr)]get; [DispId(1610678277)][param: In, MarshalAs(UnmanagedType.BStr)]set; }
        /// <summary>
        /// Size can only be written. Reading it goes through GetSize, which also returns the
        /// imported size.
        /// </summary>
        long Size { [DispId(1610678281)][param: In]set; }
        ImageType Type { [DispId(1610678283)]get; }
        /// <summary>
        /// With no MarshalAs, these bool properties use the COM default VARIANT_BOOL.
        /// </summary>
        bool PickedUp { [DispId(1610678284)]get; [DispId(1610678284)][param: In]set; }
        bool Burnt { [DispId(1610678286)]get; [DispId(1610678286)][param: In]set; }
        bool Imported { [DispId(1610678288)]get; [DispId(1610678288)][param: In]set; }
        [DispId(1610678294)]
        void GetSize(out long pnSize, out long pnImportedSize);
        /// <summary>
        /// The out parameter is wrapped as a runtime callable wrapper over the returned native
        /// list.
        /// </summary>
        [DispId(1610678295)]
        void GetParentNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
        [DispId(1610678297)]
        void GetNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
    }

    /// <summary>
    /// Navigation runs GetRootNodeList, then INodeList.GetItem, then INode.GetNodeList for
    /// children. MoveNode, AddNodeAsFile and AddNodeAsFolder all take an INodeList as the target.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("1DF875C6-3817-43B5-AAC8-69B1D59D0DAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITree
    {
        string Label { [DispId(1610678272)][return: MarshalAs(UnmanagedType.BStr)]get; [DispId(1610678272)][param: In, MarshalAs(UnmanagedType.BStr)]set; }
        [DispId(1610678274)]
        void GetRootNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
        [DispId(1610678275)]
        void MoveNode([In, MarshalAs(UnmanagedType.Interface)] INode pSource, [In, MarshalAs(UnmanagedType.Interface)] INodeList pDest);
        [DispId(1610678277)]
        void DeleteNode([In, MarshalAs(UnmanagedType.Interface)] INode pNode);
        [DispId(1610678279)]
        void DeleteAll();
        [DispId(1610678280)]
        void AddNodeAsFile([In, MarshalAs(UnmanagedType.Interface)] INodeList pNodeList, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [DispId(1610678281)]
        void AddNodeAsFolder([In, MarshalAs(UnmanagedType.Interface)] INodeList pNodeList, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [DispId(1610678282)]
        void DeleteAllImported();
        [DispId(1610678284)]
        void SetBootImage([In, MarshalAs(UnmanagedType.Interface)] INode pNode);
        [DispId(1610678285)]
        void GetBootImage([MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        /// <summary>
        /// Both counts are 16-bit unsigned, limited to 0 through 65535.
        /// </summary>
        [DispId(1610678288)]
        void SetBootParameters([In] TEmulationType EmulationType, [In] ushort wLoadSegment, [In] ushort wSectorsCount);
        [DispId(1610678290)]
        void SortTree();
    }

    /// <summary>
    /// Callers read Count first, then pass indices from 0 to count minus 1 to GetItem. FindNode
    /// looks up an entry by its name string instead.
    /// </summary>
    [ComImport]
    [Guid("A8317200-5236-43FB-A08A-393EE66790CA")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INodeList
    {
        [DispId(1610678272)]
        void Count(out int pnCount);
        [DispId(1610678273)]
        void GetItem([In] int nIndex, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        /// <summary>
        /// Returns four totals in one call: size, imported size, file count and folder count.
        /// </summary>
        [DispId(1610678275)]
        void GetFullSize(out long pnSize, out long pnImportedSize, out uint pdwFilesCount, out uint pdwFoldersCount);
        [DispId(1610678276)]
        void FindNode([In, MarshalAs(UnmanagedType.BStr)] string bsNodeName, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
    }

    /// <summary>
    /// Without PreserveSig, GetCount maps to an HRESULT method with a retval out parameter. A
    /// failing HRESULT surfaces as an exception instead of a return value.
    /// </summary>
    [ComImport]
    [Guid("6C512B6D-E440-4FCE-891C-690418AE361A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IPhysicalDeviceCollection
    {
        int GetCount();

        [return: MarshalAs(UnmanagedType.Interface)]
        IPhysicalDevice GetItem([In] int Index);
    }

    [ComImport]
    [Guid("65356C4E-774C-43AA-80FD-C7AB9EB55064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IPhysicalDevice
    {
        /// <summary>
        /// The letter comes back as one signed byte, not a char.
        /// </summary>
        sbyte GetLetter();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetId();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDeviceId();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMediaLabel();

        TypeDeviceState GetState();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSysName();

        /// <summary>
        /// The flag is passed as a four-byte int rather than a bool.
        /// </summary>
        void RefreshDeviceInfo([In] int pForce);

        [return: MarshalAs(UnmanagedType.Interface)]
        IDeviceInfo GetDeviceInfo([In] int pSkipMediaInfo);
    }

    /// <summary>
    /// Walked like the device collection, by GetCount then GetItem for each index. Each item gives
    /// a mask string and a description.
    /// </summary>
    [ComImport]
    [Guid("ED939A8C-25EC-464E-BA4A-301B25DBA9AA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface ISupportedAudioFiles
    {
        int GetCount();

        [return: MarshalAs(UnmanagedType.Interface)]
        ISupportedAudio GetItem([In] int Index);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("1B770A85-F1EF-4009-8B15-CCB6181C61BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISupportedAudio
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMask();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDescription();
    }

    /// <summary>
    /// Same count-and-index pattern and the same two string getters as the audio list, under
    /// different interface GUIDs.
    /// </summary>
    [ComImport]
    [Guid("9251E64E-C2BF-44E6-A05D-7C8B63370B32")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISupportedImages
    {
        int GetCount();

        [return: MarshalAs(UnmanagedType.Interface)]
        ISupportedImage GetItem([In] int Index);
    }

    [ComImport]
    [Guid("45DEB8CF-6A26-4370-8BC1-73EF74776A74")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface ISupportedImage
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMask();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDescription();
    }

    /// <summary>
    /// Stores and returns a pointer-sized window handle. For each file name passed in,
    /// NeedReplaceFile returns an int answer.
    /// </summary>
    [ComImport]
    [Guid("341B0647-B7C2-4E28-82B9-3C46460ED99B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IReplaceItemEvents
    {
        void SetHWND([In] IntPtr hWnd);
        void GetHWND(out IntPtr phWnd);
        int NeedReplaceFile([In, MarshalAs(UnmanagedType.BStr)] string bsFileName);
    }
}
