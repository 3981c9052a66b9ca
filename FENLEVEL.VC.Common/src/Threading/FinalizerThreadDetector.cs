/*
 * Tells whether code runs on the garbage collector's finalizer thread, where it must not wait on
 * the UI thread. A sentinel object learns the finalizer thread's id when it is finalized and then
 * registers itself again, so the id is known from the first collection on.
 */
using System;
using System.Threading;

namespace FENLEVEL.VC.Common.Threading
{
    public static class FinalizerThreadDetector
    {
        private static int _finalizerThreadId = -1;

        static FinalizerThreadDetector()
        {
            new Sentinel();
        }

        public static bool IsInFinalizerThread => Thread.CurrentThread.ManagedThreadId == _finalizerThreadId;

        private class Sentinel
        {
            ~Sentinel()
            {
                _finalizerThreadId = Thread.CurrentThread.ManagedThreadId;
                if (!Environment.HasShutdownStarted && !AppDomain.CurrentDomain.IsFinalizingForUnload())
                    GC.ReRegisterForFinalize(this);
            }
        }
    }
}
