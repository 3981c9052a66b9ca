/*
 * The library's one-time start, run by the Context static constructor before any Context member
 * is used: it takes a UI thread as the UI synchronization context when called on one, and starts
 * the design mode tracker. A failure is logged and does not stop Context from being used.
 */
using System;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Threading;

namespace FENLEVEL.VC.Common.VueCentric
{
    internal static class Initialization
    {
        private static bool _initialized;

        internal static void Initialize()
        {
            if (_initialized)
                return;

            _initialized = true;

            try
            {
                if (!UiSyncContext.IsInitialized && UiSyncContext.IsUiAccess)
                    UiSyncContext.Initialize();

                DesignModeTracker.Initialize();
            }
            catch (Exception ex)
            {
                LogService.Error("VcCommon initialization failed", ex);
            }
        }
    }
}
