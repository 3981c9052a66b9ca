/*
 * Library-wide host events. EhrShutdownInProcess is raised once when the host process is closing
 * (its application domain exits or unloads), so that background threads and host logging stop
 * before the host's objects go away.
 */
using System;
using System.Threading;

namespace FENLEVEL.VC.Common.VueCentric.Events
{
    public static class EventManager
    {
        private static int _shutdownRaised;

        static EventManager()
        {
            AppDomain.CurrentDomain.ProcessExit += _hostClosing;
            AppDomain.CurrentDomain.DomainUnload += _hostClosing;
        }

        public static event Action EhrShutdownInProcess;

        private static void _hostClosing(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _shutdownRaised, 1) == 0)
                EhrShutdownInProcess?.Invoke();
        }
    }
}
