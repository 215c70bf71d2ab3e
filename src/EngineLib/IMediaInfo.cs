/*
 * Declares media info: a track count, a total size, and per-track info returned by value for an
 * index that GetTracksNum bounds.
 */
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3BB86DDD-EE81-4B32-86E1-5992E57781ED")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface IMediaInfo
    {
        TTrackInfo GetTrack([In] int idx, [In] int bCopyStrData);
        int GetTracksNum();
        long GetSize();
    }
}
