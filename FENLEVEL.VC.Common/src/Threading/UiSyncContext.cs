/*
 * Remembers the UI thread and its synchronization context so that work from any thread can run
 * there. Initialize is called on the UI thread; OnUI then runs its delegate inline when already on
 * that thread and otherwise sends it there, waiting for it to finish. Before Initialize,
 * IsUiAccess tells whether the current thread is a UI thread (a single-threaded apartment, or one
 * running a Windows Forms or WPF synchronization context).
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace FENLEVEL.VC.Common.Threading
{
    public static class UiSyncContext
    {
        private static int _uiThreadId;

        public static bool IsInitialized => UiContext != null;

        public static SynchronizationContext UiContext { get; private set; }

        public static bool IsUiAccess
        {
            get
            {
                if (IsInitialized)
                    return Thread.CurrentThread.ManagedThreadId == _uiThreadId;

                var current = SynchronizationContext.Current;
                return current is WindowsFormsSynchronizationContext
                       || current?.GetType().FullName == "System.Windows.Threading.DispatcherSynchronizationContext"
                       || Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
            }
        }

        /// <summary>
        /// Takes the current thread as the UI thread, with its synchronization context (a Windows
        /// Forms one when the thread has none yet).
        /// </summary>
        public static void Initialize()
        {
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
            UiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
        }

        public static void OnUI(Action action)
        {
            if (IsUiAccess)
                action();
            else
                _send(() => action());
        }

        public static void OnUI(Action<object> action)
        {
            OnUI(() => action(null));
        }

        public static T OnUI<T>(Func<T> func)
        {
            if (IsUiAccess)
                return func();

            T result = default(T);
            _send(() => result = func());
            return result;
        }

        private static void _send(Action action)
        {
            if (!IsInitialized)
                throw new InvalidOperationException("The FENLEVEL.VC.Common.Threading.UiSyncContext has not been initialized on the UI thread.");

            ExceptionDispatchInfo error = null;
            UiContext.Send(x =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            }, null);

            if (error != null)
                error.Throw();
        }
    }
}
