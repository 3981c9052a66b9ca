/*
 * Passes log requests to a set of loggers on a background thread. Log enqueues a request; a
 * below-normal background thread wakes every Interval milliseconds, drains the queue and hands
 * each request to a snapshot of the active loggers. A logger failure is routed to
 * LogService.FallbackLog. Construction adds the default loggers and starts the thread, and the EHR
 * shutdown event disposes the instance, which ends the loop and discards queued requests; requests
 * logged after that are written at once on the caller's thread.
 */
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Service.Logging.Loggers;
using FENLEVEL.VC.Common.Service.Message;
using FENLEVEL.VC.Common.Util;
using FENLEVEL.VC.Common.VueCentric.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FENLEVEL.VC.Common.Service.Logging {
   internal class BackgroundLogger : IDisposable {
      public const int MIN_LOG_INTERVAL = 10;
      public const int MAX_LOG_INTERVAL = 1000;

      /// <summary>
      /// Clamped to 10–1000ms, so 5 becomes 10 and 2000 becomes 1000. A clamped value queues an
      /// extra debug entry, every set queues one giving the final value, and the loop uses the new
      /// value at its next sleep.
      /// </summary>
      public int Interval {
         get => _interval;
         set {
            _interval = Math.Max(MIN_LOG_INTERVAL, Math.Min(MAX_LOG_INTERVAL, value));
            if (_interval != value) {
               _requests.Enqueue(LogRequest.Debug(Caller.MyCaller(), $"Log interval value of {value}ms was requested, but {_interval}ms was set instead due to min/max constraints ({MIN_LOG_INTERVAL}/{MAX_LOG_INTERVAL})", "Background Logger Interval Clamped"));
            }
            LogRequest req = LogRequest.Debug(Caller.MyCaller(), $"Background Logger interval has been set to {_interval}ms", "Background Logger Interval Changed");
            _requests.Enqueue(req);
         }
      }

      private bool _disposed = false;
      private bool _initialized = false;
      /// <summary>
      /// Set by Dispose; the loop and _processLogRequests both check it and stop (the latter not
      /// once a shutdown is in process, when it runs on the logging caller's thread).
      /// </summary>
      private bool _disposing;
      private int _interval = 50;
      private readonly SynchronizedCollection<ILogger> _activeLoggers = new SynchronizedCollection<ILogger>();
      private readonly ConcurrentQueue<LogRequest> _requests = new ConcurrentQueue<LogRequest>();
      private readonly ObjectDataFormatter _formatter = new ObjectDataFormatter();

      public BackgroundLogger() {
         _initialize();
         EventManager.EhrShutdownInProcess += _eventManager_EhrShutdownInProcess;
      }

      private bool _shutdownInProcess;
      private Thread _loggerThread;

      /// <summary>
      /// Dispose runs first and ends the thread; _shutdownInProcess is then set, so the request
      /// logged afterwards, and every later one, is processed at once.
      /// </summary>
      private void _eventManager_EhrShutdownInProcess() {
         Dispose();
         _shutdownInProcess = true;
         Log(LogRequest.Debug(Caller.Current(), "VcCommon Log thread is being dismantled. Logs are now written synchronously", "EHR Shutdown Detected"));
      }

      /// <summary>
      /// With exclusive set, loggers of exactly type T are removed before a new one is built with
      /// T's parameterless constructor.
      /// </summary>
      internal void AddLogger<T>(bool exclusive = false) where T : ILogger {
         if (exclusive)
            this.RemoveLoggers<T>();
         ILogger logger = Activator.CreateInstance<T>();
         _activeLoggers.Add(logger);
      }

      internal void AddLogger(ILogger logger) {
         _activeLoggers.Add(logger);
      }

      internal List<LoggerInfoViewModel> GetActiveLoggerInfo() {
         List<LoggerInfoViewModel> rslt = new List<LoggerInfoViewModel>();
         rslt.AddRange(_activeLoggers.Select(x => new LoggerInfoViewModel(x)));
         return rslt;
      }

      /// <summary>
      /// Normally this only enqueues, and the background thread hands the request to the loggers
      /// later.
      /// </summary>
      internal void Log(LogRequest request) {
         _requests.Enqueue(request);
         // If a shutdown is in process, then we need to process the logs at once. The background thread is being disabled/killed.
         if (_shutdownInProcess) {
            _processLogRequests();
         }
      }

      /// <summary>
      /// Matches the exact type, so loggers of subclasses of T remain.
      /// </summary>
      internal void RemoveLoggers<T>() where T : ILogger {
         ILogger[] matching = _activeLoggers.Where(x => x.GetType() == typeof(T)).ToArray();
         foreach (ILogger logger in matching) {
            _activeLoggers.Remove(logger);
         }
      }

      internal void RemoveLoggers(Func<ILogger, bool> shouldRemove) {
         ILogger[] matching = _activeLoggers.Where(x => shouldRemove(x)).ToArray();
         foreach (ILogger logger in matching) {
            _activeLoggers.Remove(logger);
         }
      }

      internal void RemoveLoggers(params ILogger[] loggers) {
         foreach (ILogger logger in loggers) {
            _activeLoggers.Remove(logger);
         }
      }

      /// <summary>
      /// Exceptions are caught per pass so one failure does not end the thread; only the disposing
      /// or shutdown flag, checked after each sleep, exits the loop.
      /// </summary>
      private void _backgroundLoop() {
         while (true) {
            try {
               Thread.Sleep(_interval);
               if (_disposing || _shutdownInProcess)
                  return;
               _processLogRequests();
            } catch (Exception e) {
               LogService.FallbackLog("Error while processing _backgroundLoop", null, e);
            }
         }
      }

      /// <summary>
      /// _initialized is set before the thread starts, so a second call returns early. On failure
      /// it shows an error, writes the fallback log and rethrows, leaving _initialized set.
      /// </summary>
      private void _initialize() {
         if (_disposed) throw new ObjectDisposedException(nameof(BackgroundLogger));
         if (_initialized) return;
         try {
            _initialized = true;
            _initializeDefaults();
            _loggerThread = new Thread(_backgroundLoop) { Name = "VcCommon Logging Thread", IsBackground = true, Priority = ThreadPriority.BelowNormal };
            _loggerThread.Start();
         } catch (Exception ex) {
            string msg = "Exception while initializing BackgroundLogger";
            string title = "Initialization Failed";
            MessageService.ErrorMessage(msg, ex, title);
            LogService.FallbackLog(msg, title, ex);
            throw;
         }
      }

      /// <summary>
      /// Debugger and standard output loggers are always added; VcTraceLogger only when
      /// ProgramContext.IsEhr.
      /// </summary>
      private void _initializeDefaults() {
         _activeLoggers.Add(new DebuggerOutputLogger());
         _activeLoggers.Add(new StdOutLogger());
         if (ProgramContext.IsEhr)
            _activeLoggers.Add(new VcTraceLogger());
      }

      /// <summary>
      /// Loggers are copied per request, so changes to the list take effect from the next request.
      /// A data object is turned into DataString before a logger sees the request. When _disposing
      /// becomes true, outside a shutdown, the method returns partway through, leaving the rest
      /// queued.
      /// </summary>
      private void _processLogRequests() {
         while (true) {
            LogRequest req;
            if (!_requests.TryDequeue(out req))
               break;
            var loggers = _activeLoggers.ToArray();
            foreach (ILogger log in loggers) {
               if (_disposing && !_shutdownInProcess)
                  return;
               try {
                  if (req.DataObject != null)
                     req.DataString = _formatter.Stringify(req.DataObject);
                  log.Log(req);
               } catch (Exception ex) {
                  LogService.FallbackLog(req, log, ex);
               }
            }
         }
      }

      /// <summary>
      /// Sets _disposing and discards every queued request. It then pumps Windows Forms messages
      /// until the logger thread exits after its current sleep, and sends any error to FallbackLog
      /// instead of throwing.
      /// </summary>
      public void Dispose() {
         try {
            _disposing = true;
            LogRequest req;
            while (_requests.TryDequeue(out req)) {
            }
            while (_loggerThread.IsAlive) Application.DoEvents();
            _disposed = true;
         } catch (Exception ex) {
            LogService.FallbackLog("Exception in BackgroundLogger.Dispose", null, ex);
         }
      }
   }
}
