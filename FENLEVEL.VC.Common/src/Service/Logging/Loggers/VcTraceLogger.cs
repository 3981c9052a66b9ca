/*
 * Sends entries into the host session's trace log through Context.Session, one trace block per
 * request. It writes only when the UI synchronization context can be set up and a program session
 * exists. It removes itself from LogService when the host signals shutdown, when it is disposed,
 * or when a COM, access-violation or disposed-object error shows the session is unusable. The last
 * two cases also set _terminateLogging, so later writes through a held reference are ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Threading;
using FENLEVEL.VC.Common.Util;
using FENLEVEL.VC.Common.VueCentric;
using FENLEVEL.VC.Common.VueCentric.Events;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    [Util.TypeDescription("Outputs messages to the EHR trace log.")]
    [Util.SingleInstance]
    public class VcTraceLogger : LoggerBase, IDisposable
    {
        public VcTraceLogger()
        {
            // The handler removes every VcTraceLogger from the service once the host reports that
            // shutdown has begun.
            EventManager.EhrShutdownInProcess += _eventManager_EhrShutdownInProcess;
        }

        private void _eventManager_EhrShutdownInProcess()
        {
            // Logged before removal, while this logger is still registered.
            LogService.Info("VcTraceLogger detected EHR is closing. VcCommon trace events end here to protect shutdown integrity.");
            LogService.RemoveLoggers<VcTraceLogger>();
        }

        public override string OutputsTo => "EHR Trace Log";

        public override bool CanOpenOutput => false;

        public override string Description => "Logs messages to the EHR trace log.";

        public void Dispose()
        {
            _terminateLogging = true;
            EventManager.EhrShutdownInProcess -= _eventManager_EhrShutdownInProcess;

            LogService.RemoveLoggers<VcTraceLogger>();
        }

        public override void OpenOutput()
        {
        }

        protected override void Write(LogRequest request)
        {
            // Checked again because Write can be reached without going through Log. When the
            // LoggerBase setter resumes output, the flag is still set at that moment, so the
            // resume marker is dropped here.
            if (PauseLogging) return;

            try
            {
                // If the sync context is not ready, it is initialized only when UiSyncContext
                // reports UI access; otherwise the entry is dropped.
                if (!UiSyncContext.IsInitialized)
                    if (UiSyncContext.IsUiAccess) UiSyncContext.Initialize();
                    else return;

                // Entries that arrive before the session exists are dropped, not queued.
                if (!ProgramContext.SessionInitialized) return;

                var title = GetTitle(request);
                // DebugCustom entries use their custom level name as the trace level; all others
                // use the enum name, such as "Warn".
                var level = request.Level == LogLevel.DebugCustom ? request.CustomDebugLevel : request.Level.ToString();

                // The Caller's Name labels the block when it is set, otherwise the caller text
                // does. TraceBegin returns the position that every TraceAdd and the closing
                // TraceEnd must use.
                var position = Context.Session.TraceBegin(level, request.Caller.Name ?? (string)request.Caller);
                Context.Session.TraceAdd(position, title, true);
                Context.Session.TraceAdd(position, request.Message, false);
                if (request.Exception != null)
                    Context.Session.TraceAdd(position, request.Exception.Unroll(), false);

                if (request.DataString != null)
                {
                    Context.Session.TraceAdd(position, "Object Data:", false);
                    Context.Session.TraceAdd(position, request.DataString, false);
                }

                Context.Session.TraceEnd(position);
            }
            catch (AccessViolationException ex)
            {
                // Only these exception types mark the session as unusable; any other exception
                // passes out of Write.
                _destroyLogger(ex);
            }
            catch (InvalidComObjectException ex)
            {
                _destroyLogger(ex);
            }
            catch (COMException ex)
            {
                _destroyLogger(ex);
            }
            catch (ObjectDisposedException ex)
            {
                _destroyLogger(ex);
            }
        }

        private void _destroyLogger(Exception ex)
        {
            // Set before removal, so any Write reached later through a held reference stops at the
            // pause check.
            _terminateLogging = true;

            LogService.RemoveLoggers<VcTraceLogger>();

            // Reported after removal, so this error goes to the remaining outputs and not back
            // into this logger.
            LogService.Error("Error using VcTraceLogger - VueCentric Session is not usable", ex);
        }
    }
}
