/*
 * What the library runs in: IsEhr is true inside the EHR host, a native program, so the process
 * has no managed entry assembly (a managed host may set it); SessionInitialized becomes true once
 * a host session has been obtained.
 */
using System.Reflection;

namespace FENLEVEL.VC.Common.Util
{
    public static class ProgramContext
    {
        public static bool IsEhr { get; set; } = Assembly.GetEntryAssembly() == null;

        public static bool SessionInitialized { get; set; }
    }
}
