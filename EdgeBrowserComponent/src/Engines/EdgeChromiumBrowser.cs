/*
 * Wraps a WebView2 control in a WPF UserControl so that it meets IBrowserEngine. The control is
 * built lazily the first time the Browser property is read, and it uses a per-user data folder.
 * Its navigation events toggle CanStop and CanRefresh, then raise change notifications for every
 * command-related property so a bound toolbar re-reads them. CanGoBack, CanGoForward and
 * CurrentAddress are read straight from the control, so only those notifications tell listeners
 * that they changed. Navigation and HTML errors are shown to the user rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EdgeBrowserComponent.Install;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Service.Message;

namespace EdgeBrowserComponent.Engines; 

public class EdgeChromiumBrowser : UserControl, INotifyPropertyChanged, IBrowserEngine {
    /// <summary>
    /// Evaluated once per process as LocalApplicationData with its surrounding backslashes trimmed,
    /// plus a fixed subfolder, so every instance shares one WebView2 profile folder.
    /// </summary>
    private static readonly string _userDataFolder =
        $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).Trim('\\')}\\EHR_Edge_Browser_Data";
    private WebView2 _browser;
    private bool _canRefresh;
    private bool _canStop;

    public EdgeChromiumBrowser() {
        // Only queries and logs the installed runtime version; the WebView2 control is not created
        // until Browser is first read. A missing runtime is reported as EdgeNotFoundException.
        string ver;
        try {
            ver = CoreWebView2Environment.GetAvailableBrowserVersionString();
        } catch (WebView2RuntimeNotFoundException ex) {
            throw new EdgeNotFoundException("The Edge WebView2 Runtime is not installed.", ex);
        }
        LogService.Debug($"Instantiating WebView2 control for Edge version '{ver}'");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public FrameworkElement BrowserControl => Browser;
    public bool            CanGoBack       => Browser.CanGoBack;
    public bool            CanGoForward    => Browser.CanGoForward;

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

    public string CurrentAddress => Browser.Source?.ToString();

    public BrowserType EngineType => BrowserType.EdgeChromium;

    /// <summary>
    /// Lazy creation means any member that touches Browser builds the control on first use,
    /// including BrowserControl when the host inserts it into the UI.
    /// </summary>
    private WebView2 Browser => _browser ??= _buildBrowser();

    public void Dispose() {
        Browser?.Dispose();
    }

    public void GoBack() {
        Browser.GoBack();
    }

    public void GoForward() {
        Browser.GoForward();
    }

    public void NavigateTo(string address) {
        try {
            // new Uri throws on relative or malformed text, for example "example" with no scheme,
            // and the catch turns that into an error message instead of letting it propagate.
            Browser.Source = new Uri(address);
        } catch (Exception ex) {
            MessageService.ErrorMessage($"Unable to navigate to address '{address}'.", ex);
        }
    }

    public void NotifyPropertyChanged(string propertyName) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Print() {
        // Asks the page to open its own print dialog; the returned task is not awaited, so script
        // failures are not observed here.
        Browser.ExecuteScriptAsync("window.print();");
    }

    public void Refresh() {
        Browser.Reload();
    }

    public void SetDocumentContent(string html) {
        try {
            Browser.NavigateToString(html);
        } catch (Exception ex) {
            LogService.Debug($"Error rendering custom HTML:\n\n{ex.Unroll()}\n\n{html}");
            MessageService.ErrorMessage("Error rendering custom HTML", ex);
        }
    }

    public void Stop() {
        Browser.Stop();
        // Stopping changes the button states, so listeners are told to re-read all of them right
        // away without waiting for a navigation event.
        _recheckCommandStates();
    }

    private WebView2 _buildBrowser() {
        var wv = new WebView2();
        LogService.Debug($"Using UserDataFolder={_userDataFolder}");
        // CreationProperties has to be set before the control initializes its core, which is why
        // it is assigned straight after construction.
        wv.CreationProperties = new CoreWebView2CreationProperties {
            UserDataFolder = _userDataFolder
        };

        wv.CoreWebView2InitializationCompleted += browser_CoreWebView2InitializationCompleted;
        wv.NavigationStarting += (x, e) => {
            CanRefresh = false;
            CanStop    = true;
            _recheckCommandStates();
        };
        wv.NavigationCompleted += (x, e) => {
            CanRefresh = true;
            CanStop    = false;
            _recheckCommandStates();
        };

        wv.VerticalAlignment   = VerticalAlignment.Stretch;
        wv.HorizontalAlignment = HorizontalAlignment.Stretch;
        wv.MinWidth            = 200;
        wv.MinHeight           = 200;

        return wv;
    }

    private void _recheckCommandStates() {
        NotifyPropertyChanged(nameof(CanGoBack));
        NotifyPropertyChanged(nameof(CanGoForward));
        NotifyPropertyChanged(nameof(CanStop));
        NotifyPropertyChanged(nameof(CanRefresh));
        NotifyPropertyChanged(nameof(CurrentAddress));
    }

    private void browser_CoreWebView2InitializationCompleted(object sender, EventArgs e) {
        // Runs once the core exists, because CoreWebView2.Settings is only available from then on.
        _browser.CoreWebView2.Settings.AreDevToolsEnabled = false;
    }
}
