/*
 * Hosts the Windows Forms WebBrowser inside WPF through WindowsFormsHost, so the host itself is
 * the element placed in the UI. The browser is created eagerly in the constructor, and its events
 * drive the toolbar state. Navigating enables Stop and disables Refresh, DocumentCompleted
 * reverses that and records the final URL, and the back and forward change events are forwarded as
 * property notifications. CurrentAddress is a stored value, set when navigation is requested and
 * again when a document completes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FENLEVEL.VC.Common.Service.Logging;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace EdgeBrowserComponent.Engines {
    public class IExplore : WindowsFormsHost, INotifyPropertyChanged, IBrowserEngine {
        private WebBrowser _browser;
        private bool       _canRefresh;
        private bool       _canStop;
        private string     _currentAddress;

        public IExplore() {
            _browser = _generateBrowser();
            // Assigning Child is what makes the WinForms control render inside this host.
            Child = _browser;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WebBrowser Browser => _browser ??= _generateBrowser();

        public FrameworkElement BrowserControl => this;
        public bool             CanGoBack      => Browser.CanGoBack;
        public bool             CanGoForward   => Browser.CanGoForward;

        public bool CanRefresh {
            get => _canRefresh;
            set {
                _canRefresh = value;
                NotifyPropertyChanged(nameof(CanRefresh));
            }
        }

        public bool CanStop {
            get => _canStop;
            set {
                _canStop = value;
                NotifyPropertyChanged(nameof(CanStop));
            }
        }

        public string CurrentAddress {
            get => _currentAddress;
            set {
                _currentAddress = value;
                NotifyPropertyChanged(nameof(CurrentAddress));
            }
        }

        public BrowserType EngineType => BrowserType.InternetExplorer;

        public void GoBack() {
            Browser.GoBack();
        }

        public void GoForward() {
            Browser.GoForward();
        }

        public void NavigateTo(string address) {
            // Stored before navigating so the address shows at once; DocumentCompleted later
            // overwrites it with the URL actually loaded, for example after a redirect.
            CurrentAddress = address;
            _browser.Navigate(address);
        }

        public void NotifyPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Print() {
            Browser.ShowPrintDialog();
        }

        public void Refresh() {
            Browser.Refresh();
        }

        public void SetDocumentContent(string html) {
            // Setting DocumentText starts a navigation, so Navigating and DocumentCompleted still
            // fire and update the button states as they do for a normal page.
            _browser.DocumentText = html;
        }

        public void Stop() {
            Browser.Stop();
        }

        protected override void Dispose(bool disposing) {
            try {
                base.Dispose(disposing);
                _browser.Dispose();
                // Clearing the event drops every subscriber, so none of them stay referenced by
                // this engine after disposal.
                PropertyChanged = null;
            } catch (Exception ex) {
                LogService.Error(ex, "Exception disposing IExplore");
            }
        }

        private WebBrowser _generateBrowser() {
            var wb = new WebBrowser {
                Dock = DockStyle.Fill
            };
            wb.CanGoBackChanged += (x, e) => NotifyPropertyChanged(nameof(CanGoBack));
            wb.CanGoForwardChanged += (x, e) => NotifyPropertyChanged(nameof(CanGoForward));
            wb.Navigating += (x, e) => {
                CanStop    = true;
                CanRefresh = false;
            };
            wb.DocumentCompleted += (x, e) => {
                CanStop    = false;
                CanRefresh = true;
                // Read after completion so the stored address reflects the page that was
                // actually loaded rather than the one that was requested.
                CurrentAddress = Browser.Url.ToString();
            };
            return wb;
        }
    }
}
