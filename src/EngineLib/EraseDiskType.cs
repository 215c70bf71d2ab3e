/*
 * Gives the two erase modes passed to SetEraseType, with edQuick as 0 and eqFull as 1.
 */
using System.Runtime.InteropServices;

namespace EngineLib
{
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    public enum EraseDiskType
    {
        edQuick,
        eqFull
    }
}
