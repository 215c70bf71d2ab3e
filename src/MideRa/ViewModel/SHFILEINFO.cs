using System;
using System.Runtime.InteropServices;

namespace MideRa.ViewModel
{
    /// <summary>
    /// shell32's SHFILEINFO, filled by SHGetFileInfo with a file's icon.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
