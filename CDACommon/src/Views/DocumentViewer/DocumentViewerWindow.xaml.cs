/*
 * Window that shows one document through the DocumentViewer control and adds validation, XML
 * copying and saving or resetting the section display preferences. Each constructor wraps the
 * document in a FlatCcda that becomes the viewer's data context and the source of the preferences.
 * Validation mutes the window and swaps the browser to a validating page. It then hands the work
 * to DocumentValidator, whose callback comes back through the captured SynchronizationContext to
 * restore the page, show the report and unmute. Closing the window deletes temporary rendered
 * documents.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CDACommon.Document;
using CDACommon.Filing.Utilities;
using CDACommon.Render;
using CDACommon.Service.SectionPreference;
using CDACommon.Validation;
using CDACommon.ViewModel;
using FENLEVEL.VC.Common.Service.Message;

namespace CDACommon.Views.DocumentViewer
{
    /// <summary>
    /// Interaction logic for DocumentViewerWindow.xaml
    /// </summary>
    public partial class DocumentViewerWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change. Only the
        /// single-section constructor sets it, which hides the preferences menu.
        /// </summary>
        private bool _singleSectionMode;
        public bool SingleSectionMode { 
            get { return _singleSectionMode; }
            set
            {
                _singleSectionMode = value;
                mnuToolbar.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                NotifyPropertyChanged();
            }
        }
        
        /// <summary>
        ///  The document we're displaying
        /// </summary>
        private ICdaDocument _document;
        /// <summary>
        /// Built from the document in either constructor. The preference commands read and
        /// recalculate its Preferences.
        /// </summary>
        private FlatCcda _flatDoc;
        /// <summary>
        /// Shown in the browser while validation runs. It uses the same centred layout as the
        /// viewer's loading page, with its own heading and colours.
        /// </summary>
        private const string ValidatingMessage = @"<!DOCTYPE html>
<html>
  <head>
    <style>
      html {
        position: absolute;
        left: 0;
        top: 0;
        right: 0;
        bottom: 0;
        min-width: 100vh;
        min-height: 100vh;
        overflow: hidden;
      }
      body {
        display: table;
        background-color: #efeff1;
        width: 100%;
        height: 100%;
        overflow: hidden;
      }
      .centered {
        display: table-cell;
        vertical-align: middle;
        text-align: center;
      }
      .centered h1, .centered h3 {
        display: inline-block;
        color: #336291;
      }
    </style>
  </head>
  <body>
    <div class='centered'>
      <h1>Validating Document</h1>
      <p/>
      <h3>Please Wait...</h3>
    </div>
  </body>
</html>";
        /// <summary>
        /// Holds the first report of a validation that ran, even one delivered to a window that
        /// has since been hidden. It is never cleared, so later Validate clicks reuse it for the
        /// window's lifetime; skipped or failed reports are not kept.
        /// </summary>
        private ValidationReport _validationReport;

        public DocumentViewerWindow(ICdaDocument document)
        {
            InitializeComponent();
            
            FENLEVEL.VC.Common.Service.Message.MessageService.RegisterHostWindow(this);
            _document = document;

            // Documents that DocumentValidator rejects never show the Validate button in this
            // constructor.
            if (!DocumentValidator.CanValidate(_document))
            {
                btnValidate.Visibility = Visibility.Collapsed;
            }

            _flatDoc = new FlatCcda(_document);
            ctlViewer.DataContext = _flatDoc;
        }

        /// <summary>
        /// Show the pretty viewer for just one section of the specified document
        /// </summary>
        public DocumentViewerWindow(ICdaDocument document, string section)
        {
            InitializeComponent();

            FENLEVEL.VC.Common.Service.Message.MessageService.RegisterHostWindow(this);
            // Unlike the full-document constructor, this one leaves Validate visible whatever the
            // document is. QueueValidation answers an unvalidatable document at once with
            // GetNonValidatableReport's report.
            SingleSectionMode = true;

            _document = document;
            _flatDoc = new FlatCcda(document, section);
            ctlViewer.DataContext = _flatDoc;
        }

        /// <summary>
        /// Leaves _document and _flatDoc null. Only the two document constructors set up what the
        /// handlers and commands use.
        /// </summary>
        [Obsolete("Intended for XAML designer use only")]
        public DocumentViewerWindow()
        {
            InitializeComponent();
        }


        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            // A cached report is shown again without muting the window or changing the page.
            if (_validationReport != null)
            {
                ShowValidationReport(_validationReport);
                return;
            }

            // Captured before the browser switches to the validating page, so the callback can
            // navigate back to the document afterwards.
            var documentPath = ctlViewer.Webctl.Source;

            try
            {
                SetMuted(true);

                // Display a validating message while that's happening
                ctlViewer.Webctl.NavigateToString(ValidatingMessage);

                // Synchronization is necessary so the messages later show on the UI thread
                var sync = SynchronizationContext.Current;

                // The callback is marshalled through sync. When QueueValidation rejects the
                // document, it sends the callback straight away, so the callback can finish before
                // this call returns.
                DocumentValidator.QueueValidation(_document, sync, report =>
                {
                    if (!report.IsValidationSkipped)
                        _validationReport = report;

                    // This callback could take a while to return, so once it does we must make sure this window is still visible, or the control
                    // could crash trying to show messages
                    if (!IsVisible) return;

                    ctlViewer.Webctl.Navigate(documentPath);

                    // A skipped report still restores the page and unmutes the window, but no
                    // dialog is shown.
                    if (!report.IsValidationSkipped)
                        ShowValidationReport(report);

                    SetMuted(false);
                });
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while starting the request land here. Failures inside the
                // background validation are reported by DocumentValidator, which still calls back
                // with a fallback report.
                MessageService.ErrorMessage(ex, "Error in DocumentViewerWindow.btnValidate_Click");
                ctlViewer.Webctl.Navigate(documentPath);
                SetMuted(false);
            }
        }

        /// <summary>
        /// Same mute, swap and restore flow as btnValidate_Click, but it uses ApiValidate. It does
        /// not cache the report and shows it even when validation was skipped.
        /// </summary>
        private void btnApiValidate_Click(object sender, RoutedEventArgs e)
        {
            var documentPath = ctlViewer.Webctl.Source;

            try
            {
                SetMuted(true);

                ctlViewer.Webctl.NavigateToString(ValidatingMessage);
                var sync = SynchronizationContext.Current;

                DocumentValidator.ApiValidate(_document, sync, report =>
                {
                    if (!IsVisible) return;
                    ctlViewer.Webctl.Navigate(documentPath);
                    ShowValidationReport(report);
                    SetMuted(false);
                });
            }
            catch (Exception ex)
            {
                MessageService.ErrorMessage(ex, "Error Generating API Validation Report");
                ctlViewer.Webctl.Navigate(documentPath);
                SetMuted(false);
            }
        }

        private void ShowValidationReport(ValidationReport report)
        {
            // A report with neither errors nor warnings gets a plain information message instead
            // of the results window.
            if (!report.HasErrors && !report.HasWarnings)
            {
                MessageService.InfoMessage("There are no errors or warnings for this document.", "Document is valid");
                return;
            }
            // The results dialog is owned by this window's own Owner rather than by this window.
            // ShowDialog blocks until it closes.
            var window = new ValidationResultsView {DataContext = report, Owner = this.Owner};
            window.ShowDialog();
        }

        private void SetMuted(bool mute)
        {
            // grdMuteView spans all three rows at ZIndex 1 with a translucent background, so
            // making it visible covers the whole window.
            var visibility = mute ? Visibility.Visible : Visibility.Collapsed;
            grdMuteView.Visibility = visibility;

            // Window close and validation must be muted, but can re-enable for mute off
            btnClose.IsEnabled = !mute;
            btnValidate.IsEnabled = !mute;

            btnCopyXml.IsEnabled = !mute;
            ctlViewer.IsEnabled = !mute;

            // WindowStyle.None removes the title bar, and with it the window's close button, while
            // muted.
            WindowStyle = mute ? WindowStyle.None : WindowStyle.SingleBorderWindow;
        }

        private void btnCopyXml_Click(object sender, RoutedEventArgs e)
        {
            // Copies the document's SourceXml text unchanged.
            Clipboard.SetText(_document.SourceXml);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Preferences command management
        private ICommand _savePreferencesCommand;
        /// <summary>
        /// Created on first read and then reused. Its can-execute delegate always returns true, so
        /// the menu item is always enabled.
        /// </summary>
        public ICommand SavePreferencesCommand
            =>
                _savePreferencesCommand
                ?? (_savePreferencesCommand
                    = new CommandRelay(x =>
                    {
                        SectionPreferencePersistence.SavePreferences(_flatDoc.Preferences);
                    }, x => true));

        private ICommand _resetPreferencesCommand;
        public ICommand ResetPreferencesCommand
            =>
                _resetPreferencesCommand
                ?? (_resetPreferencesCommand
                    = new CommandRelay(x =>
                    {
                        // Any answer other than Ok, including closing the prompt, leaves the
                        // preferences untouched.
                        if (MessageService.Ask("Are you sure you wish to reset your CCDA display preferences?"
                                            , qType: QuestionType.OkCancel, title: "Reset Preferences") != InteractionResult.Ok)
                            return;

                        var defaultPreferences = new UserSectionPreferences();
                        // The state is recalculated from a freshly constructed
                        // UserSectionPreferences, and then the result of that recalculation is
                        // what gets saved.
                        _flatDoc.RecalculateState(defaultPreferences);

                        SectionPreferencePersistence.SavePreferences(_flatDoc.Preferences);
                    }, x => true));
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs whichever way the window closes.
            XmlRendererBase.CleanUpTempDocuments();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so SingleSectionMode's setter
        /// reports "SingleSectionMode".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
