/*
 * One-shot timer that calls back on the dispatcher of the thread that created it, so the
 * callback may touch that thread's controls. Start replaces any pending callback; Stop cancels it.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace CDACommon.Util {
    public class TimerReturnOnDispatcher {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private Timer _timer;

        public void Start(double ms, Action action) {
            Stop();
            Timer timer = null;
            timer = new Timer(_ => {
                timer.Dispose();
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    if (_timer == timer) {
                        _timer = null;
                        action();
                    }
                }));
            });
            _timer = timer;
            timer.Change(TimeSpan.FromMilliseconds(ms), Timeout.InfiniteTimeSpan);
        }

        public void Stop() {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
