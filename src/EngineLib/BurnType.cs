/*
 * Enumerates the burn types passed to SetBurnType. Neither member has an explicit value, so btTAO
 * is 0 and btDAO is 1, and reordering them changes what crosses COM.
 */
using System.Runtime.InteropServices;

namespace EngineLib
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    [ComVisible(false)]
    public enum BurnType
    {
        btTAO,
        btDAO
    } 
}
