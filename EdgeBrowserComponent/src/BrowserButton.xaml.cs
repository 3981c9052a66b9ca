/*
 * Renders a toolbar button whose image and caption are driven by dependency properties. Changes to
 * the image, the disabled image or the enabled state all go to one method that picks the image the
 * presenter shows. Changes to the text or the hidden flag go to another method that sets the
 * caption's text and visibility. The constructor runs both once so the defaults take effect before
 * any property is set, then hooks IsEnabledChanged so that disabling the button swaps the image.
 */
using System.Windows;
using System.Windows.Controls;

namespace EdgeBrowserComponent
{
    /// <summary>
    /// Interaction logic for BrowserButton.xaml
    /// </summary>
    public partial class BrowserButton : Button
    {
        public static readonly DependencyProperty ButtonDisabledImageProperty = DependencyProperty.Register(nameof(ButtonDisabledImage), typeof(Viewbox), typeof(BrowserButton), new PropertyMetadata(null, _handleButtonDisabledImageChange));
        public static readonly DependencyProperty ButtonImageProperty = DependencyProperty.Register(nameof(ButtonImage), typeof(Viewbox), typeof(BrowserButton), new PropertyMetadata(null, _handleButtonImageChange));
        /// <summary>
        /// Defaults to true, so the caption stays hidden unless a consumer turns it off; changing
        /// it reruns the same handler as a text change.
        /// </summary>
        public static readonly DependencyProperty ButtonTextHiddenProperty = DependencyProperty.Register(nameof(ButtonTextHidden), typeof(bool), typeof(BrowserButton), new PropertyMetadata(true, _handleButtonTextChange));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(BrowserButton), new PropertyMetadata(string.Empty, _handleButtonTextChange));
        /// <summary>
        /// Has no change callback, so this class itself does nothing when the height changes.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(BrowserButton), new PropertyMetadata(Constants.DEFAULT_ICON_SIZE));
        
        public BrowserButton()
        {
            InitializeComponent();
            // WPF does not invoke change callbacks for default values, so the initial image and
            // caption state must be applied here by hand.
            _handleButtonStateChange();
            // The handler never reads its event args, so default is enough; it takes the current
            // values straight from the control.
            _handleButtonTextChange(this, default);
            IsEnabledChanged += _handleButtonEnableStateChange;
        }
        
        public Viewbox ButtonDisabledImage
        {
            get => (Viewbox)GetValue(ButtonDisabledImageProperty);
            set => SetValue(ButtonDisabledImageProperty, value);
        }
        
        public Viewbox ButtonImage
        {
            get => (Viewbox)GetValue(ButtonImageProperty);
            set => SetValue(ButtonImageProperty, value);
        }
        
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }
        
        public bool ButtonTextHidden
        {
            get => (bool)GetValue(ButtonTextHiddenProperty);
            set => SetValue(ButtonTextHiddenProperty, value);
        }
        
        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }
        
        private static void _handleButtonDisabledImageChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var me = (BrowserButton)o;
            me._handleButtonStateChange();
        }
        
        private static void _handleButtonImageChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var me = (BrowserButton)o;
            me._handleButtonStateChange();
        }
        
        private static void _handleButtonTextChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var me = (BrowserButton)o;
            // The hidden flag wins over the text: with the default of true the caption is hidden
            // even when ButtonText is set, and the block's Text is left unchanged.
            if ((bool)me.GetValue(ButtonTextHiddenProperty))
            {
                // Hidden rather than Collapsed, so the text block keeps its layout space and the
                // button does not resize when the caption toggles.
                me.ButtonTextBlock.Visibility = Visibility.Hidden;
                return;
            }
            
            string newText = o.GetValue(ButtonTextProperty) as string;
            // A null or empty caption also hides the block; for example ButtonText "" with
            // ButtonTextHidden false leaves nothing visible.
            if (string.IsNullOrEmpty(newText))
            {
                me.ButtonTextBlock.Visibility = Visibility.Hidden;
                return;
            }
                
            me.ButtonTextBlock.Text = newText;
            me.ButtonTextBlock.Visibility = Visibility.Visible;
        }
        
        private void _handleButtonEnableStateChange(object sender, DependencyPropertyChangedEventArgs e) => _handleButtonStateChange();
        
        private void _handleButtonStateChange()
        {
            object disabledImage = GetValue(ButtonDisabledImageProperty);
            // Falls back to the normal image when no disabled image is set; for example IsEnabled
            // false with ButtonDisabledImage null still shows ButtonImage.
            if (IsEnabled || disabledImage == null)
                ButtonImagePresenter.Content = GetValue(ButtonImageProperty);
            else
                ButtonImagePresenter.Content = disabledImage;
        }
    }
}
