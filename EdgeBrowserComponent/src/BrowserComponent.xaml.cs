/*
 * Exposes the browser settings as dependency properties on the user control and passes address and
 * engine changes to the view model held in its DataContext. The DataContextChanged handler caches
 * that view model so that Dispose and ReloadBrowserControl can reach it. The handler is attached
 * before InitializeComponent. Changing the engine switches the view model's engine and then sends
 * the current address to it again.
 */
using EdgeBrowserComponent.Engines;
using FENLEVEL.VC.Common.Service.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EdgeBrowserComponent
{
    /// <summary>
    /// Interaction logic for BrowserComponent.xaml
    /// </summary>
    public partial class BrowserComponent : UserControl, IDisposable
    {
        /// <summary>
        /// Defaults to about:blank; because callbacks do not run for defaults, this value is not
        /// sent to the view model until Address is set.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(nameof(Address), typeof(string), typeof(BrowserComponent), new PropertyMetadata("about:blank", _addressChanged));
        public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register(nameof(ButtonSize), typeof(double), typeof(BrowserComponent), new PropertyMetadata(Constants.DEFAULT_ICON_SIZE));
        /// <summary>
        /// The default of EdgeChromium matches the view model's initial engine, and the callback
        /// runs only when a different value is set.
        /// </summary>
        public static readonly DependencyProperty EngineProperty = DependencyProperty.Register(nameof(Engine), typeof(BrowserType), typeof(BrowserComponent), new PropertyMetadata(BrowserType.EdgeChromium, _engineChanged));
        /// <summary>
        /// HideButtonText, HideToolbar and ButtonSize have no callbacks; this class only stores
        /// them.
        /// </summary>
        public static readonly DependencyProperty HideButtonTextProperty = DependencyProperty.Register(nameof(HideButtonText), typeof(bool), typeof(BrowserComponent), new PropertyMetadata(true));
        public static readonly DependencyProperty HideToolbarProperty = DependencyProperty.Register(nameof(HideToolbar), typeof(bool), typeof(BrowserComponent), new PropertyMetadata(false));

        private BrowserComponentViewModel _vm;
        
        public BrowserComponent()
        {
            // Subscribed before InitializeComponent, so a DataContext assigned while it runs would
            // still be cached in _vm.
            DataContextChanged += _handleDataContextChanged;
            InitializeComponent();
        }
        
        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }
        
        public double ButtonSize
        {
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }
        
        public BrowserType Engine
        {
            get => (BrowserType)GetValue(EngineProperty);
            set => SetValue(EngineProperty, value);
        }
        
        public bool HideButtonText
        {
            get => (bool)GetValue(HideButtonTextProperty);
            set => SetValue(HideButtonTextProperty, value);
        }
        
        public bool HideToolbar
        {
            get => (bool)GetValue(HideToolbarProperty);
            set => SetValue(HideToolbarProperty, value);
        }
        
        public void Dispose()
        {
            // Null-conditional because no view model may be attached; clearing _vm afterwards
            // makes a repeated Dispose do nothing.
            _vm?.Dispose();
            _vm = null;
        }
        
        /// <summary>
        /// Reloads / recreates the WebView2 browser control.
        /// Needed when exiting design mode of a VueControl.
        /// </summary>
        public void ReloadBrowserControl() => _vm.ReloadEngine();

        private static void _addressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the view model from DataContext rather than from _vm, and navigates to the new
            // value converted to text; without a view model the change is dropped, and a null value
            // reaches NavigateTo as null, which ignores it.
            var vm = ((FrameworkElement)sender).DataContext as BrowserComponentViewModel;
            vm?.NavigateTo(e.NewValue?.ToString());
        }
        
        private static void _engineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (BrowserComponent)d;
            var vm = me.DataContext as BrowserComponentViewModel;
            
            // Without a view model there is nothing to switch, so the change is dropped and is not
            // replayed later.
            if (vm == null)
                return;
                
            string address = (string)me.GetValue(AddressProperty);
            // The address is read first, then the engine is switched, which rebuilds it when the
            // type differs, and then the same page is requested on the new engine.
            vm.Engine = (BrowserType)e.NewValue;
            
            // A blank or whitespace address is skipped; NavigateTo would ignore it anyway.
            if (!string.IsNullOrWhiteSpace(address))
                vm.NavigateTo(address);
        }

        private void _handleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not this view model type sets _vm to null, and Dispose
            // tolerates that.
            _vm = e.NewValue as BrowserComponentViewModel;
        }
    }
}
