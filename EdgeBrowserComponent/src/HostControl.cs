/*
 * Wraps the WPF BrowserComponent in a COM-visible Windows Forms control, so a host can set the
 * address, engine mode, button size and toolbar flags as plain properties. Each setter logs the
 * value, keeps a local copy for the getter and passes it to the hosted component's dependency
 * properties. The window procedure disposes the component on WM_DESTROY. If the control loaded
 * while design mode was active, it recreates the browser on the next WM_CHILDACTIVATE.
 */
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Service.Message;
using FENLEVEL.VC.Common.UI;
using FENLEVEL.VC.Common.Util;
using FENLEVEL.VC.Common.VueCentric;
using FENLEVEL.VC.Common;
using FENLEVEL.VC.ActiveForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace EdgeBrowserComponent
{
    /// <summary>
    /// AutoDual exposes the class's public members directly through its COM class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("61765F89-3110-4E66-9EC5-9583FA7D4EB6")]
    [ComVisible(true)]
    [ProgId("BEHEHR.EdgeBrowser")]
    public class HostControl : TvcBaseForm, IDisposable
    {
        private const int WM_DESTROY = 0x0002;
        private const int WM_CHILDACTIVATE = 0x0022;

        /// <summary>
        /// Assigned once in the constructor; stays null if creating the component threw.
        /// </summary>
        private readonly BrowserComponent _hosted;
        private bool _ieMode;
        /// <summary>
        /// Set by the Load handler and cleared on the first WM_CHILDACTIVATE, so the reload runs at
        /// most once.
        /// </summary>
        private bool _reloadOnActivation;
        private string _website;

        private ElementHost elementHost;
        /// <summary>
        /// These defaults of 30, true and false match the hosted component's defaults, so the
        /// getters agree with it before any setter runs.
        /// </summary>
        private double _buttonSize = Constants.DEFAULT_ICON_SIZE;
        private bool _hideButtonText = true;
        private bool _hideToolbar = false;
        private System.ComponentModel.IContainer components = null;

        public HostControl()
        {
            WpfLoadHelper.ClearFpError();
            InitializeComponent();

            Load += _hostControl_Load;

            HelpFile = "EdgeBrowserComponent.chm";
            // A failure to build or attach the WPF content is shown to the user and construction
            // still finishes, leaving _hosted null.
            try
            {
                WpfLoadHelper.ClearFpError();
                _hosted = new BrowserComponent();

                WpfLoadHelper.ClearFpError();
                // Making the component the ElementHost child is what places the WPF tree inside
                // this form.
                elementHost.Child = _hosted;

                WpfLoadHelper.ClearFpError();
                elementHost.Dock = DockStyle.Fill;
            }
            catch (Exception e)
            {
                MessageService.ErrorMessage("Failed to initialize Edge Browser", e);
            }
        }
        
        public double ButtonSize
        {
            [Description("The size of the browser buttons on the toolbar.\nDefault: 30")]
            get => _buttonSize;
            set
            {
                _logValue(value);
                // Rejects NaN and values outside 1 to 100; for example 0 or 250 become 30, while
                // 12.5 is kept.
                if (double.IsNaN(value) || value < 1 || value > 100)
                {
                    LogService.Info($"ButtonSize - Value being set is not a valid number. Setting default size of {Constants.DEFAULT_ICON_SIZE} instead.");
                    _buttonSize = Constants.DEFAULT_ICON_SIZE;
                }
                else
                    _buttonSize = value;

                // Passes the checked value, not the raw input, to the component.
                _hosted?.ButtonSize = _buttonSize;
            }
        }
        
        public bool HideButtonText
        {
            [Description("If True, browser button text is hidden.\nDefault: True")]
            get => _hideButtonText;
            set
            {
                _logValue(value);
                _hideButtonText = value;
                _hosted?.HideButtonText = value;
            }
        }

        public bool HideToolbar
        {
            [Description("If True, the browser toolbar is not shown.\nDefault: False")]
            get => _hideToolbar;
            set
            {
                _logValue(value);
                _hideToolbar = value;
                _hosted?.HideToolbar = value;
            }
        }
        
        public bool IeMode
        {
            get => _ieMode;
            set
            {
                _logValue(value);
                _ieMode = value;
                // True selects Internet Explorer and false selects Edge; the component's engine
                // callback then switches the view model and navigates again.
                _hosted?.Engine = _ieMode ? BrowserType.InternetExplorer : BrowserType.EdgeChromium;
            }
        }

        public string Website
        {
            [Description("The address of the website")]
            get => _website;
            set
            {
                _logValue(value);
                _website = value;
                // Setting the component's Address makes its view model navigate; setting the same
                // value again does not, because the dependency property calls back only on change.
                _hosted?.Address = value;
            }
        }
        
        public void Dispose()
        {
            _hosted?.Dispose();
            VCInit.ReleaseAll();
            // This reaches the Dispose(bool) override, which disposes _hosted again;
            // BrowserComponent clears its view model on the first call, so the second call does
            // nothing.
            base.Dispose(true);
        }

        protected override void WndProc(ref Message m)
        {
            // The base class handles the message first, and the extra work below runs afterwards.
            base.WndProc(ref m);
            
            switch (m.Msg)
            {
                case WM_DESTROY:
                    // Disposing when the window is destroyed releases the engine even if the host
                    // never calls Dispose.
                    _hosted?.Dispose();
                    break;
                    
                case WM_CHILDACTIVATE:
                    // Reloads only when the Load handler saw design mode active; otherwise
                    // activation is ignored.
                    if (!_reloadOnActivation)
                        break;
                        
                    // Cleared before reloading, so only the first activation after design mode
                    // recreates the engine.
                    _reloadOnActivation = false;
                    LogService.Debug("Reloading browser in response to WM_CHILDACTIVATE message following design mode exit.");
                    _hosted?.ReloadBrowserControl();
                    break;
            }
        }
        
        private void _hostControl_Load(object sender, EventArgs e)
        {
            // When exiting design mode the browser control needs to be recreated or it will stop working
            // We can listen for the WM_CHILDACTIVATE message to tell us when our child control is active again
            // We have to use a global static class based marker that is shared among any scenario of this being hosted.
            // It is the only way to detect from a host child form that can't check a static prop of its own parent.
            if (DesignModeTracker.DesignModeActive)
                _reloadOnActivation = true;
        }

        private void _logValue(object value, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, so setting Website to null
            // logs Website with [NULL].
            LogService.Info($"Edge Browser Component host control {propertyName} property being set to value '{value ?? "[NULL]"}'");
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            
            // Exceptions from disposing the component or the base class are logged, not rethrown,
            // so teardown does not fail.
            try
            {
                _hosted?.Dispose();
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                LogService.DebugError("Exception disposing Edge Browser host control.", e);
            }
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(150, 150);
            this.elementHost.TabIndex = 0;
            this.elementHost.Text = "elementHost1";
            this.elementHost.Child = null;
            // 
            // HostControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost);
            this.Name = "HostControl";
            this.ResumeLayout(false);
        }
        #endregion

    }
}
