/*
 * Hosts a WPF screen inside a COM-visible Windows Form. On Load it builds a fill-docked
 * ElementHost, passes it to a bootstrapper, runs the bootstrapper, adds the host to the form and
 * calls Setup last. On disposal it disposes components, stops the bootstrapper and releases shared
 * resources.
 */
namespace BEHPatientGoals
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Windows.Forms.Integration;

	using FENLEVEL.VC.ActiveForms;
	using FENLEVEL.VC.Common;
	using FENLEVEL.VC.Common.Service.Logging;

	using PG;

	using Microsoft.Practices.Composite.UnityExtensions;

	/// <summary>
	/// Class to open Patient Goals desktop application
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("98506B29-FF3F-4E4A-8BE2-2AE5588586BB")]
	public class PatientGoals : TvcBaseForm
	{
		/// <summary>
		/// Stays null until Load runs, and Dispose sets it back to null.
		/// </summary>
		private PGUserControlBootstrapper _bootstrapper;
		private IContainer components;

		public PatientGoals()
		{
			this.InitializeComponent();

			this.HelpFile = "BEHPatientGoals.chm";
		}

		private void PGUserControl_Load(object sender, EventArgs e)
		{
			// This needs to be set so the Anchor property works
			// If it is set in the designer it will break porporties on the user control in Com Plus
			// Also, Load no longer fires in the designer and crashes it if it did.
			var host = new ElementHost()
			{
				Dock = DockStyle.Fill
			};
			_bootstrapper = new PGUserControlBootstrapper(host);
			// Run is called before the host joins Controls, while Setup waits until afterwards.
			_bootstrapper.Run();
			this.Controls.Add(host);

			// This must come last so that all form elements  are rendered
			_bootstrapper.Setup();
		}

		private void PatientGoals_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			Help.ShowHelp(this, "BEHPatientGoals.chm");
		}

		protected override void Dispose(bool disposing)
		{
			// Each teardown step has its own try, so an error in the base dispose still lets the
			// bootstrapper stop.
			try
			{
				if (disposing && components != null) 
				{ 
					components.Dispose(); 
				}
				base.Dispose(disposing);
			}
			catch (Exception ex)
			{
				LogService.Error(ex, "Error disposing components and base of PatientGoals");
			}

			try
			{
				// The null check covers disposal before Load has created a bootstrapper.
				_bootstrapper?.Stop();
			}
			catch (Exception ex)
			{
				LogService.Error(ex, "Error stopping PatientGoals bootstrapper");
			}
			_bootstrapper = null;

			// Runs on every Dispose call, whatever the value of disposing.
			VCInit.ReleaseAll();
		}

		#region designer code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PGUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "PGUserControl";
			this.Load += new System.EventHandler(this.PGUserControl_Load);
			this.ResumeLayout(false);
			this.HelpRequested += new HelpEventHandler(this.PatientGoals_HelpRequested);
		}
		#endregion	
	}
}//namespace
