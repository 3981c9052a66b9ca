/*
 * Holds the state behind the browser toolbar and drives the active engine. It creates an engine
 * for the chosen BrowserType, sends navigation and toolbar commands to it, and relays the engine's
 * property changes so that bound controls refresh. NavigateTo normalizes the address, remembers it
 * in _website and sets the home address on first use. ReloadEngine replays _website, so swapping
 * engines keeps the page. When Edge cannot be created, a debug session offers to install the
 * runtime and a production session shows a one-time error.
 */
using EdgeBrowserComponent.Engines;
using EdgeBrowserComponent.Install;
using Microsoft.Win32;
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Service.Message;
using FENLEVEL.VC.Common.UI;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace EdgeBrowserComponent
{
    public class BrowserComponentViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Shortcut caching whether the MessageBox about Edge WebView2 runtime not found has been shown.
        /// This would be a static variable in VB.NET, so keep it here as the same would be achieved.
        /// </summary>
        private static bool _edgeNotFoundWarningShown;

        /// <summary>
        /// Replaced only through the ActiveEngine setter, which disposes the previous engine.
        /// </summary>
        private IBrowserEngine _activeEngine;
        private string _address;
        /// <summary>
        /// Filled once per instance from EngineDetection.GetAvailable, which lists every
        /// BrowserType value.
        /// </summary>
        private ObservableCollection<BrowserType> _availableEngines = EngineDetection.GetAvailable().AsObservable();
        /// <summary>
        /// Starts as EdgeChromium, so the constructor's ReloadEngine tries the Edge engine first.
        /// </summary>
        private BrowserType _engine = BrowserType.EdgeChromium;
        /// <summary>
        /// Null until the first NavigateTo assigns it that address, which then becomes the Home
        /// target.
        /// </summary>
        private string _homeAddress;
        /// <summary>
        /// The last normalized address passed to NavigateTo; ReloadEngine navigates to it again
        /// after creating a new engine.
        /// </summary>
        private string _website;

        /// <summary>
        /// Creates a new view model instance
        /// </summary>
        public BrowserComponentViewModel()
        {
            // Builds the engine at once, so a missing Edge runtime is handled as soon as the view
            // model is created.
            ReloadEngine();
        }

        /// <summary>
        /// The active Internet browser engine implementation
        /// </summary>
        public IBrowserEngine ActiveEngine
        {
            get => _activeEngine;
            set
            {
                // Returns early for the same instance, so it is neither disposed nor subscribed
                // twice.
                if (ReferenceEquals(_activeEngine, value))
                    return;

                // The previous engine is disposed before the new one takes its place, so an engine
                // that has been replaced must not be used again.
                _activeEngine?.Dispose();
                _activeEngine = value;
                // ReloadEngine always supplies a new engine or throws before this assignment, so
                // value is not null on that path.
                _activeEngine.PropertyChanged += _engine_PropertyChanged;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The current URL address in the address bar
        /// </summary>
        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// All engines detected available to be used
        /// </summary>
        public ObservableCollection<BrowserType> AvailableEngines
        {
            get => _availableEngines;
            set
            {
                _availableEngines = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whether the browser can navigate backwards one page.
        /// </summary>
        public bool CanGoBack => ActiveEngine?.CanGoBack ?? false;

        /// <summary>
        /// Gets whether the browser can navigate forwards one page.
        /// </summary>
        public bool CanGoForward => ActiveEngine?.CanGoForward ?? false;

        /// <summary>
        /// Gets whether the browser can refresh the current page
        /// </summary>
        public bool CanRefresh => ActiveEngine?.CanRefresh ?? false;

        /// <summary>
        /// Gets whether the browser can stop the current page loading or refreshing.
        /// </summary>
        public bool CanStop => ActiveEngine?.CanStop ?? false;

        /// <summary>
        /// The browser engine type to use
        /// </summary>
        public BrowserType Engine
        {
            get => _engine;
            set
            {
                // Equal values return early, so setting the current engine never rebuilds it.
                if (_engine == value)
                    return;

                _engine = value;
                NotifyPropertyChanged();
                // Notification comes first, so bindings see the new type even if engine creation
                // then fails and is handled inside ReloadEngine.
                ReloadEngine();
            }
        }

        /// <summary>
        /// Command to move back one browse step
        /// </summary>
        public ICommand GoBackCommand => GetCommand(nameof(GoBackCommand), () => ActiveEngine.GoBack(), () => CanGoBack, nameof(CanGoBack));
        
        /// <summary>
        /// Command to move forward one browse step
        /// </summary>
        public ICommand GoForwardCommand => GetCommand(nameof(GoForwardCommand), () => ActiveEngine.GoForward(), () => CanGoForward, nameof(CanGoForward));
        
        /// <summary>
        /// Command to go to the current address in the address bar
        /// </summary>
        public ICommand GoToAddressCommand => GetCommand(nameof(GoToAddressCommand), () => ActiveEngine.NavigateTo(_formatAddress(Address)), () => ActiveEngine != null && !string.IsNullOrWhiteSpace(Address), nameof(ActiveEngine), nameof(Address));

        /// <summary>
        /// Address to have the "Home" button navigate to
        /// </summary>
        public string HomeAddress
        {
            get => _homeAddress;
            set
            {
                _homeAddress = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Command to move to the "Home" address
        /// </summary>
        public ICommand HomeCommand => GetCommand(nameof(HomeCommand), () => ActiveEngine.NavigateTo(HomeAddress), () => !string.IsNullOrEmpty(HomeAddress), nameof(HomeAddress));

        /// <summary>
        /// Command to print the page
        /// </summary>
        public ICommand PrintCommand => GetCommand(nameof(PrintCommand), () => ActiveEngine.Print(), () => ActiveEngine != null, nameof(ActiveEngine));
        
        /// <summary>
        /// Command to refresh the page
        /// </summary>
        public ICommand RefreshCommand => GetCommand(nameof(RefreshCommand), () => ActiveEngine.Refresh(), () => CanRefresh, nameof(CanRefresh));
        
        /// <summary>
        /// Command to stop loading the current page
        /// </summary>
        public ICommand StopCommand => GetCommand(nameof(StopCommand), () => ActiveEngine.Stop(), () => CanStop, nameof(CanStop));
        
        /// <summary>
        /// Navigates the browser to the specified address
        /// </summary>
        /// <param name="address">The URL address to navigate to</param>
        public void NavigateTo(string address)
        {
            // Blank input is ignored, and neither _website nor HomeAddress changes.
            if (string.IsNullOrWhiteSpace(address))
                return;
                
            try
            {
                // With no engine it stores this address and tries to create one instead; ReloadEngine
                // then replays it through NavigateTo once an engine exists.
                if (ActiveEngine == null)
                {
                    _website = _formatAddress(address);
                    ReloadEngine();
                    return;
                }
                    
                address = _formatAddress(address);
                _website = address;

                // Only the first navigation sets the home address; later ones leave it unchanged
                // unless HomeAddress is reset to null.
                if (HomeAddress == null)
                    HomeAddress = _website;
                    
                ActiveEngine.NavigateTo(address);
            }
            catch (Exception e)
            {
                // Errors from formatting or navigating are shown to the user rather than thrown to
                // the caller or binding.
                MessageService.ErrorMessage($"Failed to navigate to web address '{address}'", e);
            }
        }
        
        /// <summary>
        /// Reloads the active browser engine for this instance
        /// </summary>
        public void ReloadEngine()
        {
            try
            {
                // Assigning through the property disposes the old engine and subscribes to the new
                // engine's change events.
                ActiveEngine = Engine switch
                {
                    BrowserType.InternetExplorer => new IExplore(),
                    BrowserType.EdgeChromium => new EdgeChromiumBrowser(),
                    _ => throw new NotImplementedException()
                };

                // Replays the last address so that a swapped or recreated engine opens the same
                // page; this passes through NavigateTo and its error handling.
                if (_website != null)
                    NavigateTo(_website);
            }
            catch (EdgeNotFoundException)
            {
                // Only EdgeNotFoundException is handled here; any other exception, including the
                // one for an unsupported type, reaches the caller.
                if (DebugUtil.IsDebugSession)
                    _handleDebugEdgeNotFound();
                else
                    _handleProductionEdgeNotFound();
            }
        }
        
        /// <summary>
        /// Re-raises property change events in the VM from the engine directly.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void _engine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The engine's address becomes the address bar text through the Address setter, not
            // NavigateTo, so following a link updates the bar without starting another navigation.
            if (e.PropertyName == nameof(IBrowserEngine.CurrentAddress))
            {
                Address = ActiveEngine.CurrentAddress;
            }
            else
            {
                // Only these four engine properties are relayed, under the view model's property
                // of the same name; any other change is dropped.
                string notification = e.PropertyName switch
                {
                    "CanGoBack"    => nameof(CanGoBack),
                    "CanGoForward" => nameof(CanGoForward),
                    "CanStop"      => nameof(CanStop),
                    "CanRefresh"   => nameof(CanRefresh),
                    _              => null
                };

                // Raising the view model's own property lets bindings to CanGoBack and the others
                // read the engine's new value.
                if (notification != null)
                    NotifyPropertyChanged(notification);
            }
        }
        
        /// <summary>
        /// Formats an address string based on whether or not it uses a protocol or UNC file system syntax.
        /// </summary>
        /// <param name="address">The input web address string</param>
        /// <returns>The formatted address</returns>
        private string _formatAddress(string address)
        {
            if (!address.StartsWith(@"\\") && !address.Contains(":"))
                address = $"http://{address}";

            return address;
        }
        
        /// <summary>
        /// Handles a debug session when the Edge WebView2 runtime is not installed.
        /// </summary>
        private void _handleDebugEdgeNotFound()
        {
            var answer = MessageService.Ask("Could not find the Edge WebView2 Runtime.\n\nInstallation will require Administrator privileges.\nWould you like to install it now?", QuestionType.YesNo, "Edge WebView2 Runtime Not Found", false);
            if (answer == InteractionResult.Yes)
            {
                // After installing, ReloadEngine tries Edge again; if it still throws
                // EdgeNotFoundException, this prompt appears again.
                WebView2RuntimeInstaller.Install();

                // Runtime should be there now, try without fallback
                ReloadEngine();
            }
            else
            {
                // Fall back to the Internet Explorer engine: the setter notifies and creates it.
                Engine = BrowserType.InternetExplorer;
            }
        }
        
        /// <summary>
        /// Handles a production session when the Edge WebView2 runtime is not installed.
        /// </summary>
        private void _handleProductionEdgeNotFound()
        {
            // The flag is static, so this error appears at most once per process across all
            // browser instances.
            if (_edgeNotFoundWarningShown)
                return;

            _edgeNotFoundWarningShown = true;
            MessageService.ErrorMessage("Unable to embed Edge browser\n\nThe Edge WebView2 Runtime is not installed.\nPlease contact your system administrator for assistance.", null, "Cannot Find WebView2 Runtime");
        }

        public void Dispose()
        {
            // Disposes the engine but leaves ActiveEngine assigned.
            ActiveEngine?.Dispose();
        }
    }
}
