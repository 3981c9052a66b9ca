/*
 * Static entry point for user messages. Each call logs the message, makes sure at least one
 * IMessageService is registered (MessageBoxService by default) and points every MessageBoxService
 * at the active registered window. It then passes the message to each registered service.
 * Questions stop at the first service that answers with something other than NoResponse. A missing
 * title becomes the full name of the method that called the public entry point, and the debug
 * variants do nothing outside a debug session.
 */
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Threading;
using FENLEVEL.VC.Common.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;

namespace FENLEVEL.VC.Common.Service.Message {
   public static class MessageService {
      /// <summary>
      /// Read once at type load; in design mode _ensureService returns at once, so no default
      /// service is registered and no host is set.
      /// </summary>
      private static readonly bool _isBeingRunInDesigner = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
      private static readonly SynchronizedCollection<IMessageService> _services = new SynchronizedCollection<IMessageService>();
      /// <summary>
      /// Windows that may own message boxes; each one removes itself from this list on its Closed
      /// event.
      /// </summary>
      private static readonly SynchronizedCollection<Window> _windowHosts = new SynchronizedCollection<Window>();

      /// <summary>
      /// Duplicate instances are ignored, but two separate instances of one type can both be
      /// registered.
      /// </summary>
      public static void RegisterService(IMessageService instance) {
         if (!_services.Contains(instance))
            _services.Add(instance);
      }

      /// <summary>
      /// A type marked SingleInstanceAttribute is skipped when an instance of exactly that type
      /// already exists; other types get a new instance on every call.
      /// </summary>
      public static void RegisterService<T>() where T : IMessageService {
         Type type = typeof(T);
         if (type.HasAttribute<SingleInstanceAttribute>(false)) {
            var existing = (T)_services.FirstOrDefault(x => x.GetType() == type);
            if (existing != null) {
               return;
            }
         }
         T service = _buildService<T>();
         _services.Add(service);
      }

      /// <summary>
      /// Removes every service assignable to T, subclasses included, and snapshots with ToArray so
      /// the collection is not changed while being enumerated.
      /// </summary>
      public static void UnRegister<T>() where T : IMessageService {
         IEnumerable<IMessageService> toRemove = _services.Where(x => x is T).ToArray();
         foreach (IMessageService service in toRemove)
            _services.Remove(service);
      }
      /// <summary>
      /// The Closed handler is attached only on first registration, so repeated calls add no extra
      /// handlers.
      /// </summary>
      public static void RegisterHostWindow(Window host) {
         if (_windowHosts.Contains(host))
            return;
         _windowHosts.Add(host);
         host.Closed += _host_Closed;
      }
      /// <summary>
      /// Services are asked in registration order, and a later one sees the question only when all
      /// earlier ones returned NoResponse; both outcomes are logged with the response.
      /// </summary>
      public static InteractionResult Ask(string message, QuestionType qType, string title = null, bool isWarning = false) {
         _ensureService();
         if (title == null) title = _getCallerName();
         InteractionResult r = InteractionResult.NoResponse;
         foreach (IMessageService s in _services) {
            r = s.Ask(message, qType, title, isWarning);
            if (r != InteractionResult.NoResponse) {
               LogService.Debug(Logging.Caller.MyCaller(), _logString(MessageType.Question, message, title, isWarning, qType, r), "Question Answered");
               return r;
            }
         }
         LogService.Debug(Logging.Caller.MyCaller(), _logString(MessageType.Question, message, title, isWarning, qType, r), "Question Not Answered");
         return InteractionResult.NoResponse;
      }

      /// <summary>
      /// Logging comes before _ensureService, so the message is logged even in design mode when no
      /// service shows it; the logged title is the one passed in, possibly null.
      /// </summary>
      public static void InfoMessage(string message, string title = null) {
         LogService.Info(Logging.Caller.MyCaller(), _logString(MessageType.Info, message), title);
         _ensureService();
         if (title == null) title = _getCallerName();
         foreach (IMessageService s in _services) s.InfoMessage(message, title);
      }

      public static void WarnMessage(string message, string title = null) {
         LogService.Warn(Logging.Caller.MyCaller(), _logString(MessageType.Warning, message), title);
         _ensureService();
         if (title == null) title = _getCallerName();
         foreach (IMessageService s in _services) s.WarnMessage(message, title);
      }

      public static void ErrorMessage(string message, string title = null) {
         LogService.Error(Logging.Caller.MyCaller(), _logString(MessageType.Error, message), null, title);
         _ensureService();
         if (title == null) title = _getCallerName();
         foreach (IMessageService s in _services) s.ErrorMessage(message, title);
      }

      public static void ErrorMessage(string message, Exception ex, string title = null) {
         LogService.Error(Logging.Caller.MyCaller(), _logString(MessageType.Error, message), ex, title);
         _ensureService();
         if (title == null) title = _getCallerName();
         foreach (IMessageService s in _services) s.ErrorMessage(message, ex, title);
      }
      /// <summary>
      /// Supplies a generic message, and the service places the exception text above it.
      /// </summary>
      public static void ErrorMessage(Exception ex, string title = null) {
         LogService.Error(Logging.Caller.MyCaller(), "No message supplied", ex, title);
         _ensureService();
         if (title == null) title = _getCallerName();
         string message = $"An error has occurred. ";
         foreach (IMessageService s in _services) s.ErrorMessage(message, ex, title);
      }

      /// <summary>
      /// The default title, the caller's name plus " [DEBUG]", is computed here so ErrorMessage
      /// skips its own stack walk. ErrorMessage then logs the message again at error level and
      /// shows it.
      /// </summary>
      public static void DebugErrorMessage(string message, string title = null) {
         if (!DebugUtil.IsDebugSession) {
            return;
         }
         LogService.DebugError(Logging.Caller.MyCaller(), message, null, title);
         if (title == null) title = _getCallerName() + " [DEBUG]";
         ErrorMessage(message, title);
      }

      public static void DebugErrorMessage(string message, Exception ex, string title = null) {
         if (!DebugUtil.IsDebugSession) {
            return;
         }
         LogService.DebugError(Logging.Caller.MyCaller(), message, ex, title);
         if (title == null) title = _getCallerName() + " [DEBUG]";
         ErrorMessage(message, ex, title);
      }

      public static void DebugErrorMessage(Exception ex, string title = null) {
         if (!DebugUtil.IsDebugSession) {
            return;
         }
         LogService.DebugError(Logging.Caller.MyCaller(), ex, title);
         if (title == null) title = _getCallerName() + " [DEBUG]";
         ErrorMessage(ex, title);
      }

      /// <summary>
      /// Picks the first public constructor that takes no parameters or only optional ones, calls
      /// it with the optional parameters' defaults, and throws ArgumentException when there is none.
      /// </summary>
      private static T _buildService<T>() where T : IMessageService {
         Type type = typeof(T);
         ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(x => x.GetParameters().Length == 0 || x.GetParameters().All(s => s.IsOptional));
         if (ctor == null) {
            throw new ArgumentException("The IMessageService type specified (" + type.Name + ") does not have a parameterless constructor");
         }
         return (T)ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray());
      }

      /// <summary>
      /// The host is refreshed on every message, so boxes follow whichever registered window is
      /// active at that moment.
      /// </summary>
      private static void _ensureService() {
         if (_isBeingRunInDesigner)
            return;
         if (_services.Count == 0)
            RegisterService<MessageBoxService>();
         _setMessageBoxHost();
      }
      /// <summary>
      /// Frame 0 is this method and frame 1 the public MessageService method, so frame 2 is the
      /// code that called it, giving "Namespace.Type.Method"; this holds only when called directly
      /// from a public entry point.
      /// </summary>
      private static string _getCallerName() {
         StackFrame st = new StackFrame(2);
         MethodBase mb = st.GetMethod();
         return mb.DeclaringType.FullName + "." + mb.Name;
      }

      private static void _host_Closed(object sender, EventArgs e) {
         Window window = (Window)sender;
         _windowHosts.Remove(window);
      }

      /// <summary>
      /// These are all the parameters currently considered loggable
      /// </summary>
      private static string _logString(MessageType mType, string message, string title = null, bool isWarning = false, QuestionType qType = QuestionType.OkCancel, InteractionResult response = InteractionResult.NoResponse) {
         StringBuilder sb = new StringBuilder();

         sb.AppendLine($"MessageType: {mType}");
         sb.AppendLine("Title: " + title);
         sb.AppendLine($"Is Warning: {isWarning}");
         if (mType == MessageType.Question) {
            sb.AppendLine($"Question Type: {qType}");
            sb.AppendLine($"Response: {response}");
         }
         sb.AppendLine("Message: " + message);

         return sb.ToString();
      }

      /// <summary>
      /// Reads Window.IsActive on the UI thread, which the window's thread affinity requires. It
      /// takes the last registered active window; when none is active, every MessageBoxService gets
      /// null and shows unowned boxes.
      /// </summary>
      private static void _setMessageBoxHost() {
         UiSyncContext.OnUI(v => {
            Window lastActiveWindow = _windowHosts.LastOrDefault(x => x.IsActive);
            foreach (MessageBoxService mb in _services.Where(x => x is MessageBoxService)) {
               mb.SetHost(lastActiveWindow);
            }
         });
      }

   }
}
