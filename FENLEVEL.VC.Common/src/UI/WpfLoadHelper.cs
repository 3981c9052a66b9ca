/*
 * Helps WPF load inside a native host: a host can leave floating-point exceptions pending in the
 * processor's status word, which WPF then trips over. ClearFpError clears that status on Windows;
 * elsewhere there is nothing to clear.
 */
using System;
using System.Runtime.InteropServices;

namespace FENLEVEL.VC.Common.UI
{
    public static class WpfLoadHelper
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint _clearfp();

        public static void ClearFpError()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                _clearfp();
        }
    }
}
