/*
 * Shows a list of strings in a two-column Windows Forms list, with a caption, a heading label and
 * column headers chosen by the caller. The constructor checks its arguments, stores them in
 * read-only fields and then fills the list through InitForm. A failure in either step is reported
 * through Utility.HandleError, and the form closes as soon as it is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace FENLEVEL.VC.Common
{

	/// <summary>
	/// Generic form that displays informational text in a two-column list.
	/// Each entry is split at the first "~" into the two columns.
	/// </summary>
	public class frmDisplayTextData : Form
	{
		private ListView lvDisplay; 
		private Button btnClose;
		private Label lblTitle;
        
		/// <summary>
		/// Used as the form's name and as the module name in every error report.
		/// </summary>
		private const string MODULE_NAME = "frmDisplayTextData";
		private readonly string LabelText;
		private readonly string FormCaption;
		private readonly string Column1Header;
		private readonly string Column2Header;

		/// <summary>
		/// Starts as an empty collection and is replaced by the caller's collection in the
		/// constructor.
		/// </summary>
		private readonly StringCollection TextToDisplay = new StringCollection();

		public frmDisplayTextData(StringCollection collTextToDisplay, string strFormCaption, string strLabelText, 
                                  string strColumn1Header, string strColumn2Header)
		{
			// Controls are created first because InitForm writes into them.
			InitializeComponent();

			try
			{
				// Each text argument must contain something other than whitespace. The thrown
				// exception is caught below, so the caller sees no exception, only the error
				// report and a form that closes when shown.
				if (string.IsNullOrEmpty(strFormCaption) || (string.IsNullOrEmpty(strFormCaption.Trim())))
				{
					throw (new Exception("Form Caption cannot be null or blank"));
				}
            
				if (string.IsNullOrEmpty(strLabelText) || (string.IsNullOrEmpty(strLabelText.Trim())))
				{
					throw (new Exception("Label Text cannot be null or blank"));
				}

				if (string.IsNullOrEmpty(strColumn1Header) || (string.IsNullOrEmpty(strColumn1Header.Trim())))
				{
					throw (new Exception("Column 1 Header cannot be null or blank"));
				}

				if (string.IsNullOrEmpty(strColumn2Header) || (string.IsNullOrEmpty(strColumn2Header.Trim())))
				{
					throw (new Exception("Column 2 Header cannot be null or blank"));
				}

				// A null collection is rejected here.
				if ((collTextToDisplay == null) || (collTextToDisplay.Count < 0))
				{
					throw (new Exception("Input string array cannot be null or empty"));
				}

				TextToDisplay = collTextToDisplay;
				FormCaption = strFormCaption;
				LabelText = strLabelText;
				TextToDisplay = collTextToDisplay;
				Column1Header = strColumn1Header;
				Column2Header = strColumn2Header;

				InitForm();
			}
			catch (Exception exc)
			{
				Utility.HandleError(MODULE_NAME,"frmDisplayTextData (Constructor)",exc);
				// Closing before the handle exists would dispose the form the caller is given.
				Load += (s, e) => Close();
			}
		}

		/// <summary>
		/// Clear removes the old columns as well as the items, so both columns are added fresh, 200
		/// and 3000 pixels wide.
		/// </summary>
		private void InitForm()
		{
			try
			{
				Text = FormCaption;
				lblTitle.Text = LabelText;

				lvDisplay.Clear();
				lvDisplay.Columns.Add(Column1Header, 200, HorizontalAlignment.Left); //adjust last parameter to vary width
				lvDisplay.Columns.Add(Column2Header, 3000, HorizontalAlignment.Left); //adjust last parameter to vary width

				foreach (string s in TextToDisplay)
				{
					// Splits each entry at the first "~". "Name~Value" gives "Name" and "Value",
					// "~note" gives a blank first cell, "a~b~c" keeps "b~c" in the second column,
					// and an entry with no "~" becomes a row of two blank cells. Empty cells get
					// one space, so every row has text in both cells.
					int idxOfDelimiter = (s.IndexOf("~", 0, StringComparison.Ordinal));
					string strItem1, strItem2;

					switch (idxOfDelimiter)
					{
						case -1:
							strItem1 = " ";
							strItem2 = " ";
							break;
						case 0:
							strItem1 = " ";
							strItem2 = s.Length > 1 ? s.Substring(1) : " ";
							break;
						default:
							strItem1 = s.Substring(0, idxOfDelimiter);
							strItem2 = s.Substring(idxOfDelimiter + 1);
							break;
					}

					if (string.IsNullOrEmpty(strItem1))
					{
						strItem1 = " ";
					}
                    
					if (string.IsNullOrEmpty(strItem2))
					{
						strItem2 = " ";
					}

					ListViewItem lvItem = lvDisplay.Items.Add(strItem1);
					lvItem.SubItems.Add(strItem2);
				}
			}

			catch (Exception exc)
			{
				Utility.HandleError(MODULE_NAME,"InitForm",exc);
				Close();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container, then the form itself, and then forces a
			// full garbage collection each time the form is disposed.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);

			GC.Collect();

		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		private IContainer components = null;
		/// <summary>
		/// The list is anchored on all four sides and grows with the form, the label stretches
		/// across the top and the Close button stays at the bottom right. ControlBox is false, so
		/// the title bar has no buttons and Close is the way to dismiss the form.
		/// </summary>
		private void InitializeComponent()
		{
            this.lvDisplay = new System.Windows.Forms.ListView();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lvDisplay
            // 
            this.lvDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.lvDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvDisplay.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lvDisplay.FullRowSelect = true;
            this.lvDisplay.Location = new System.Drawing.Point(8, 32);
            this.lvDisplay.MultiSelect = false;
            this.lvDisplay.Name = "lvDisplay";
            this.lvDisplay.Size = new System.Drawing.Size(872, 552);
            this.lvDisplay.TabIndex = 1;
            this.lvDisplay.UseCompatibleStateImageBehavior = false;
            this.lvDisplay.View = System.Windows.Forms.View.Details;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(803, 590);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(77, 32);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.Firebrick;
            this.lblTitle.Location = new System.Drawing.Point(8, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(872, 23);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "Title";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmDisplayTextData
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(888, 630);
            this.ControlBox = false;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvDisplay);
            this.Name = MODULE_NAME;
            this.Text = MODULE_NAME;
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// A failure while closing is reported through Utility.HandleError instead of reaching the
		/// caller.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			try
			{
				Close();
			}

			catch (Exception exc)
			{
				Utility.HandleError(MODULE_NAME,"btnClose_Click",exc);
			}
		}
	}
}
