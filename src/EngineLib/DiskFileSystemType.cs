/*
 * Lists the file system choices passed to tree burning. Members number from 0 in order, so
 * fsISO9660 is 0 and fsNone is 5, and reordering them shifts the values the native side receives.
 */
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public enum DiskFileSystemType
    {
        fsISO9660,
        fsISO9660Joliet,
        fsUDF,
        fsAudioCD,
        fsVideoDVD,
        fsNone
    }
}
