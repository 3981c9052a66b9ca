/*
 * A message window built by ShowModelessDialog: each call makes a new form, sizes a close-button
 * allowance, sets the message text and places the form. The first form is centred, and later forms
 * step down and right from the last saved position, wrapping to the top-left corner when they
 * would leave the working area. The calling instance keeps that position and a cascade offset in
 * SaveState between calls. It also counts the Load and FormClosed events of the forms it makes,
 * and centres the next form when none of them is open.
 */
namespace FENLEVEL.VC.Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Provides a hybrid approach between a Simple Message Box and a Modal dialog.
    /// This dialog will appear similar to the standard message dialog with the Title
    /// appearing at the top of the Title bar.  Except for caption buttons most of the 
    /// standard modal Form properties are not used.  This dialog will remain open
    /// until a tool service closes it for you.  Being modeless this dialog can remain
    /// open while the tool continues to process its own flow.
    /// </summary>
    public class frmModelessDialog : Form
    {
        /// <summary>
        /// Background color
        /// </summary>
        private readonly Color DefaultColor = System.Drawing.Color.FromArgb(128, 255, 255);

        /// <summary>
        /// Message string
        /// </summary>
        private readonly StringBuilder DlgMsg = new StringBuilder(string.Empty, 400);
        /// <summary>
        /// Cascade state kept on the instance that calls ShowModelessDialog, not on the forms it
        /// creates.
        /// </summary>
        private struct TSaveState
        {
            /// <summary>
            /// Holds the last location the form opened
            /// </summary>
            public Point LastPos;

            /// <summary>
            /// Holds the current offset when the form is cascading
            /// </summary>
            public int Offset;
        }

        #region Fields
        private TSaveState SaveState;
        #endregion

        /// <summary>
        /// The form leave margins around the message only so the width of the button
        /// needs to be accounted for when determining the width of the form.
        /// </summary>
        private readonly int ButtonWidth;

        /// <summary>
        /// Height of the caption bar.
        /// </summary>
        private readonly int CaptionHeight;

        /// <summary>
        /// counter for open form
        /// </summary>
        private int FormCount;
        #region Components

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Label displaying the message
        /// </summary>
        private System.Windows.Forms.Label _lblMsg;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="frmModelessDialog"/> class.
        /// </summary>
        public frmModelessDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // CaptionHeight is the form font's height in pixels. It sets both the cascade step and
            // the offset used after wrapping.
            CaptionHeight = this.Font.Height;
            this.ButtonWidth = 21;
        }
        #endregion

        #region MemberFunctions

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here. The label is owned by Controls and goes
            // with the base form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._lblMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _lblMsg
            // 
            this._lblMsg.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this._lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMsg.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this._lblMsg.Location = new System.Drawing.Point(0, 0);
            this._lblMsg.Name = "_lblMsg";
            this._lblMsg.Size = new System.Drawing.Size(304, 24);
            this._lblMsg.TabIndex = 0;
            this._lblMsg.Text = "Message Text";
            this._lblMsg.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // frmModelessDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
			this.ClientSize = new System.Drawing.Size(302, 98);
            this.Controls.Add(this._lblMsg);
            this.Name = "frmModelessDialog";
            this.Text = "Message";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmModelessDialog_FormClosed);
            this.SizeChanged += new System.EventHandler(this.frmModelessDialog_SizeChanged);
            this.Load += new System.EventHandler(this.frmModelessDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Call this method to display the form.  This form MUST be called as a 
        /// subroutine or a function that ~IS NOT~ called by hitting a button from 
        /// the VueCentric(COTS) system.  
        /// </summary>
        /// <param name="title">Title for caption of Form</param>
        /// <param name="msg">Message to be displayed in the body the the form</param>
        /// <param name="aOwner">Owning object</param>
        /// <returns>The displayed form, or null if title or message is missing</returns>
        /// <param name="noClose">No Close button</param>
        public frmModelessDialog ShowModelessDialog(string title,
                                          string msg,
                                          Component aOwner,
                                          bool noClose)
        {
        
            // return if either title or message is not set, this is a change in the message behaviour
            // that will flag when a Title or Message length of 0 is passed to the box
            if ((String.IsNullOrEmpty(title) || String.IsNullOrEmpty(msg)))
            {
                // An empty title or message ends the call before any form is made, so callers must
                // check for null.
                return null;
            }
            int closeAllowance;
            int junk;
            frmModelessDialog fm = new frmModelessDialog();
            fm.Text = title;
            // Manual, so the position worked out below is the one the form opens at.
            fm.StartPosition = FormStartPosition.Manual;
            fm.Load += this.frmModelessDialog_Load;
            fm.FormClosed += this.frmModelessDialog_FormClosed;
            
            // msg is known to be non-empty here, so the message is always what is appended. DlgMsg
            // is shared by all calls on this instance and is cleared again after the text is
            // copied to the label.
            DlgMsg.Append(string.IsNullOrEmpty(msg) ? title : msg);

            // DefaultColor replaces the back colour set in InitializeComponent.
            fm.BackColor = DefaultColor;
            // With a close button the allowance is four button widths (84 px); without one it is a
            // single width (21 px).
            if (!noClose)
            {
                closeAllowance = ButtonWidth * 4;
            }
            else
            {
                closeAllowance = ButtonWidth;
            }

            int MsgWidth = (int)fm.CreateGraphics().MeasureString(fm.Text, fm.Font).Width + closeAllowance;
			int MsgHeight = fm.CaptionHeight;

			foreach (string line in DlgMsg.ToString().Split('\n'))
			{
				SizeF size = fm.CreateGraphics().MeasureString(line, fm._lblMsg.Font);
				MsgWidth = Math.Max(MsgWidth, (int)size.Width);
				MsgHeight += (int)size.Height;
			}
			fm._lblMsg.Text = DlgMsg.ToString();
			DlgMsg.Remove(0, DlgMsg.Length);
			// The form fits the title and each line of the message, and the label fills it.
			fm.ClientSize = new Size(MsgWidth, MsgHeight);
			fm._lblMsg.Size = fm.ClientSize;

            // Re-centring happens only while none of the forms this instance made is open: their
            // Load and FormClosed events keep this instance's counter.
            if (this.FormCount == 0)
            {
                // DivRem does integer halving: a 1920-wide working area and a 320-wide form give X
                // = 800.
                this.SaveState.LastPos.X = Math.DivRem(Screen.PrimaryScreen.WorkingArea.Width - fm.Width, 2, out junk);
                this.SaveState.LastPos.Y = Math.DivRem(Screen.PrimaryScreen.WorkingArea.Height - fm.Height, 2, out junk);
                this.SaveState.Offset = 0;
            }
            
            //  This block of code makes the form cascade allowing multiple forms to be opened at one time.
            fm.Left = (this.SaveState.LastPos.X + CaptionHeight) % Screen.PrimaryScreen.WorkingArea.Width;
            fm.Top = (this.SaveState.LastPos.Y + CaptionHeight) % Screen.PrimaryScreen.WorkingArea.Height;
            // Both bounds are always tested, because the non-short-circuit | is used.
            if (fm.Left + fm.Width > Screen.PrimaryScreen.WorkingArea.Width | fm.Top + fm.Height > Screen.PrimaryScreen.WorkingArea.Height)
            {
                // Each overflow adds half a caption height to the offset: with CaptionHeight 13,
                // the offset grows by 6, then 12.
                this.SaveState.Offset += Math.DivRem(this.CaptionHeight, 2, out junk);
                fm.Left = this.CaptionHeight + this.SaveState.Offset;
                fm.Top = this.CaptionHeight;
                if (fm.Left + fm.Width > Screen.PrimaryScreen.WorkingArea.Width)
                {
                    //  keeps from stepping off the left edge of the monitor
                    fm.Left = this.CaptionHeight;
                    // Resetting the offset means the next overflow starts the small step pattern
                    // again from the left.
                    this.SaveState.Offset = 0;
                }
            }
            // The saved position is the base for the next call's cascade.
            this.SaveState.LastPos = fm.Bounds.Location;
            fm.Show();
            //  DoEvents ensures that the new window gets focus without pushing itself
            //  onto the stack and disappears behind the other windows
            Application.DoEvents();
            return fm;
        }

        /// <summary>
        /// counter for number of forms opened
        /// </summary>
        /// <param name="sender">object handle</param>
        /// <param name="e">event parameter</param>
        private void frmModelessDialog_Load(object sender, EventArgs e)
        {
            //  The window movement counter
            FormCount++;
        }

        /// <summary>
        /// counter for number of forms opened
        /// </summary>
        /// <param name="sender">object handle</param>
        /// <param name="e">event parameter</param>
        private void frmModelessDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            //  The window movement counter
            FormCount--;
        }
        
        /// <summary>
        /// Handles size changes of the form
        /// </summary>
        /// <param name="sender">object handle</param>
        /// <param name="e">event parameter</param>
        private void frmModelessDialog_SizeChanged(object sender, EventArgs e)
        {
        }

        #endregion
        #endregion
    }
}
