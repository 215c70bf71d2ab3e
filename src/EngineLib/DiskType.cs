/*
 * Names the disc kinds that device info reports. Members take 0 upward in declaration order, for
 * example dtUNKNOWN 0, dtNO_MEDIA 14 and dtHDDVDRW 22, so inserting one earlier shifts every later
 * value seen across COM.
 */
using System.Runtime.InteropServices;

namespace EngineLib
{
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public enum DiskType
    {
        dtUNKNOWN,
        dtCDROM,
        dtCDR,
        dtCDRW,
        dtDVDROM,
        dtDVDR,
        dtDVDRAM,
        dtDVDRWRO,
        dtDVDRWSR,
        dtDVDPLUSRW,
        dtDDCDROM,
        dtDDCDR,
        dtDDCDRW,
        dtDVDPLUSR,
        dtNO_MEDIA,
        dtDVDPLUSR_DL,
        dtDVDR_DL,
        dtBDROM,
        dtBDR,
        dtBDRE,
        dtHDDVDROM,
        dtHDDVDR,
        dtHDDVDRW        
    }
}
