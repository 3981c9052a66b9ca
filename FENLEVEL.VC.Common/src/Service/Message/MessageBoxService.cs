/*
 * Shows modal dialogs on the UI thread and reports which button was pressed. Each method sends a
 * callback through UiSyncContext.UiContext that shows a WPF MessageBox, or a Windows Forms one for
 * Retry/Cancel. The box is owned by the host window when SetHost has supplied one and unowned
 * otherwise. The result is mapped to an InteractionResult; SetHost may change the owner between
 * calls and Dispose clears it.
 */
using FENLEVEL.VC.Common.Threading;
using System;
using System.Windows;
using System.Windows.Interop;
using WFDialog = System.Windows.Forms.DialogResult;
using WFMessageBox = System.Windows.Forms.MessageBox;
using WFMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WPFMessageBox = System.Windows.MessageBox;

namespace FENLEVEL.VC.Common.Service.Message {
   public class MessageBoxService : IMessageService, IDisposable {
      private Window _hostWindow;

      /* This sets the host window used as a parent for all message boxes */
      public void SetHost(Window host) {
         _hostWindow = host;
      }

      /// <summary>
      /// Adapts a WPF Window to the Windows Forms IWin32Window owner type through its native
      /// handle, since the Forms MessageBox accepts only that type.
      /// </summary>
      private class WindowWrapper : System.Windows.Forms.IWin32Window {
         private readonly IntPtr _hwnd;

         public WindowWrapper(Window window) {
            _hwnd = new WindowInteropHelper(window).Handle;
         }

         public IntPtr Handle { get { return _hwnd; } }
      }

      /// <summary>
      /// Retry/Cancel takes the Forms path because WPF MessageBoxButton has no such pair; other
      /// types go through _getButtons, which throws for unknown values. The response is written
      /// inside the callback and read after Send returns, and a missing title becomes empty.
      /// </summary>
      public InteractionResult Ask(string message, QuestionType qType, string title = null, bool isWarning = false) {
         if (qType == QuestionType.RetryCancel) {
            return _askRetryCancel(message, title);
         }
         MessageBoxButton mButtons = _getButtons(qType);
         MessageBoxResult response = MessageBoxResult.None;
         UiSyncContext.UiContext.Send(v => {
            if (_hostWindow != null) {
               if (isWarning) {
                  response = WPFMessageBox.Show(_hostWindow, message, title ?? "", mButtons, MessageBoxImage.Exclamation);
               } else {
                  response = WPFMessageBox.Show(_hostWindow, message, title ?? "", mButtons);
               }
            } else {
               if (isWarning) {
                  response = WPFMessageBox.Show(message, title ?? "", mButtons, MessageBoxImage.Exclamation);
               } else {
                  response = WPFMessageBox.Show(message, title ?? "", mButtons);
               }
            }
         }, null);
         return _getResult(response);
      }

      /// <summary>
      /// With an owner the box has no icon; without one it adds an exclamation icon and the
      /// ServiceNotification option. The default title is "Retry or Cancel".
      /// </summary>
      private InteractionResult _askRetryCancel(string message, string title) {
         WFDialog response = WFDialog.None;
         UiSyncContext.UiContext.Send(v => {
            if (_hostWindow != null) {
               var owner = new WindowWrapper(_hostWindow);
               response = WFMessageBox.Show(owner, message, title ?? "Retry or Cancel", WFMessageBoxButtons.RetryCancel);
               return;
            } else {
               response = WFMessageBox.Show(message, title ?? "Retry or Cancel", WFMessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
            }

         }, null);
         return _getResult(response);
      }

      /// <summary>
      /// The exception text comes first, then a 40-dash rule, then the message: ex.Message
      /// "Timeout" with message "Save failed" gives those two lines around the dashes. With no
      /// exception and a null or empty message the text becomes "Unspecified error".
      /// </summary>
      public void ErrorMessage(string message, Exception ex, string title = null) {
         message = ex == null ? message : ex.Message + "\n" + new string('-', 40) + "\n" + message;
         if (string.IsNullOrEmpty(message)) {
            message = "Unspecified error";
         }
         ErrorMessage(message, title);
      }

      /// <summary>
      /// Without a host window the box also gets the ServiceNotification option, which the owned
      /// box does not.
      /// </summary>
      public void ErrorMessage(string message, string title = null) {
         UiSyncContext.UiContext.Send(v => {
            if (_hostWindow != null) {
               WPFMessageBox.Show(_hostWindow, message, title ?? "Error", MessageBoxButton.OK, MessageBoxImage.Error);
               return;
            } else {
               WPFMessageBox.Show(message, title ?? "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
         }, null);
      }

      /// <summary>
      /// Info boxes carry no icon and default to an empty title.
      /// </summary>
      public void InfoMessage(string message, string title = null) {
         UiSyncContext.UiContext.Send(v => {
            if (_hostWindow != null) {
               WPFMessageBox.Show(_hostWindow, message, title ?? "", MessageBoxButton.OK);
               return;
            } else {
               WPFMessageBox.Show(message, title ?? "", MessageBoxButton.OK);
            }
         }, null);
      }
      public void WarnMessage(string message, string title = null) {
         UiSyncContext.UiContext.Send(v => {
            if (_hostWindow != null) {
               WPFMessageBox.Show(_hostWindow, message, title ?? "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
               return;
            } else {
               WPFMessageBox.Show(message, title ?? "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
         }, null);
      }

      /// <summary>
      /// Only OkCancel and YesNo have WPF equivalents; Ask sends RetryCancel elsewhere before
      /// reaching this.
      /// </summary>
      private MessageBoxButton _getButtons(QuestionType qType) {
         switch (qType) {
            case QuestionType.OkCancel: return MessageBoxButton.OKCancel;
            case QuestionType.YesNo: return MessageBoxButton.YesNo;
            case QuestionType.RetryCancel: throw new ArgumentException("Retry/Cancel has no System.Windows.MessageBoxButton corollary. Call AskRetryCancel instead.");
            default: throw new NotImplementedException($"Undefined MessageBoxButton corollary for QuestionType '{qType}'");
         }
      }
      /// <summary>
      /// Any Forms result other than OK, Cancel, Retry, Yes or No maps to NoResponse, which
      /// MessageService.Ask treats as unanswered.
      /// </summary>
      private InteractionResult _getResult(WFDialog rslt) {
         switch (rslt) {
            case WFDialog.OK: return InteractionResult.Ok;
            case WFDialog.Cancel: return InteractionResult.Cancel;
            case WFDialog.Retry: return InteractionResult.Retry;
            case WFDialog.Yes: return InteractionResult.Yes;
            case WFDialog.No: return InteractionResult.No;
            default: return InteractionResult.NoResponse;
         }
      }

      private InteractionResult _getResult(MessageBoxResult rslt) {
         switch (rslt) {
            case MessageBoxResult.OK: return InteractionResult.Ok;
            case MessageBoxResult.Cancel: return InteractionResult.Cancel;
            case MessageBoxResult.Yes: return InteractionResult.Yes;
            case MessageBoxResult.No: return InteractionResult.No;
            default: return InteractionResult.NoResponse;
         }
      }

      /// <summary>
      /// Only clears the host; messages shown later appear without an owner until SetHost is called
      /// again.
      /// </summary>
      public void Dispose() {
         _hostWindow = null;
      }

   }
}
