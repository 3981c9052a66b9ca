namespace DaltaRix
{
    using FENLEVEL.VC.Common;
    using FENLEVEL.VC.Common.VueCentric;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Signature: Not in System, Class
    /// 
    /// Handles date range functions
    /// 
    /// Routines:
    /// 
    /// public static void Execute(string patient, string provider)
    /// GenerateRequestXML(DateTime start, DateTime end)
    /// PopulateRxRequestClass(ONC_RxRequestClass.Message obj)
    /// FetchFieldValue(string FNum, string Fld, string IEN, string FMT = "I")
    /// </summary>
    public class RequestDateRange : Form
    {
        string patientHandle, providerHandle;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.DateTimePicker dtpStart;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker dtpEnd;
        private System.Windows.Forms.ToolTip toolTip1;

        public RequestDateRange(string patient,string provider)
        {
            InitializeComponent();
            var now = DateFunctions.FMDateToDate(Context.FMToday);
            this.dtpStart.Value = now.AddDays(-180);
            this.dtpStart.MinDate = now.AddDays(-365);
            this.dtpStart.MaxDate = now;
            this.dtpEnd.Value = now;
            this.dtpEnd.MinDate = now.AddDays(-365);
            this.dtpEnd.MaxDate = now;

            patientHandle = patient;
            providerHandle = provider;

            this.ShowDialog();
        }

        /// <summary>
        /// To execute the form and method in java script
        /// </summary>
        /// <param name="patient">Patient handle</param>
        /// <param name="provider">Provider handle</param>
        public static void Execute(string patient, string provider)
        {
            new RequestDateRange(patient, provider).Dispose();
        }

        private void pnlButtons_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, pnlButtons.ClientRectangle, SystemColors.Control, 1, ButtonBorderStyle.None, Color.Black,
                1, ButtonBorderStyle.Solid, SystemColors.Control, 1, ButtonBorderStyle.None, SystemColors.Control, 1, ButtonBorderStyle.None);
        }


        private void btnOk_Click(object sender, EventArgs e)
        {


            DateTime start, end;
            string requestXml = "";

            if (dtpStart.Value > dtpEnd.Value)
            {
               end = dtpStart.Value;
               start = dtpEnd.Value; 
            }
            else
            {
                start = dtpStart.Value;
                end = dtpEnd.Value;
            }

            //Build XML Request Message and then send to VistA
            requestXml=GenerateRequestXML(start, end);

            if (!String.IsNullOrEmpty(requestXml))
            {

                string outText = Helpers.FormatXml(requestXml);
                string[] requestLines = Helpers.SplitStringToArray(outText);

                string output =
                    RpcClient.CallString("APSPESMH REQMH",patientHandle, providerHandle,
                        DateFunctions.DateToFMDateStr(start),
                        DateFunctions.DateToFMDateStr(end),
                        requestLines);

                if(output.Piece("^",1)=="-1")
                {
                    Utility.ShowWarning("The following error occurred during the request:\r\n\r\n" + output.Piece("^", 2));
                }
                else
                {
                    Utility.ShowInfo("A request for Medication History has been sent.");
                } 
               
            }
        }

        private string GenerateRequestXML(DateTime start, DateTime end)
        {
            string temp = "";
            XMLSerializer serializer = new XMLSerializer();

            try
            {
               ONC_RxRequestClass.Message request =
                    ONC_RxRequestClass.Get_ONC_RxRequestMessage();

                request.Body.RxHistoryRequest.RequestedDates.StartDate.Date = start;
                request.Body.RxHistoryRequest.RequestedDates.EndDate.Date = end;

                PopulateRxRequestClass(request);

                temp = serializer.Serialize<ONC_RxRequestClass.Message>(request);
            }
            catch (Exception err)
            {
                Utility.ShowError("The following error has occurred: \r\n\r\n" + err + "\r\n\r\nUnable to send request.");
                temp = "";
            }

            return temp;
        }

        private void PopulateRxRequestClass(ONC_RxRequestClass.Message obj)
        {
            try
            {
               // Header
                obj.DatatypesVersion = 20170701;
                obj.TransportVersion = 20170701;
                obj.TransactionDomain = "SCRIPT";
                obj.TransactionVersion = 20170715;
                obj.StructuresVersion = 20170715;
                obj.ECLVersion = 20170715; //Use latest
                obj.Header.To.Value = "PAYER123";
                obj.Header.To.Qualifier = "PY";
                obj.Header.From.Value = 1457623993;
                obj.Header.From.Qualifier = "D";
                obj.Header.MessageID = 50000000;
                obj.Header.SentTime = DateFunctions.FMDateToDate(Context.FMNow);
                obj.Header.SenderSoftware.SenderSoftwareDeveloper = "NCPDP Conformance Tool";
                obj.Header.SenderSoftware.SenderSoftwareProduct = 443;
                obj.Header.SenderSoftware.SenderSoftwareVersionRelease = 12.1m;

                //BenefitsCoordination
                obj.Body.RxHistoryRequest.BenefitsCoordination.PayerIdentification.IINNumber = "PBM123";
                obj.Body.RxHistoryRequest.BenefitsCoordination.PayerName = "PBM Company";
                obj.Body.RxHistoryRequest.BenefitsCoordination.CardholderID = FetchFieldValue("2", ".091", Context.Patient.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.BenefitsCoordination.CardHolderName.LastName = Context.Patient.Name.Piece(",", 1);
                obj.Body.RxHistoryRequest.BenefitsCoordination.CardHolderName.FirstName = Context.Patient.Name.Piece(",", 2).Piece(" ", 1);
                obj.Body.RxHistoryRequest.BenefitsCoordination.GroupID = "GROUPNUMBER";
                obj.Body.RxHistoryRequest.BenefitsCoordination.PayerResponsibilityCode = "P";
                obj.Body.RxHistoryRequest.BenefitsCoordination.Consent = "Y";

                //Patient
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Identification.PatientAccountNumber =
                    FetchFieldValue("2", ".091", Context.Patient.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Name.LastName = Context.Patient.Name.Piece(",", 1);
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Name.FirstName = Context.Patient.Name.Piece(",", 2).Piece(" ", 1);
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Gender = Context.Patient.Sex;// Electronic Code Lists 1
                obj.Body.RxHistoryRequest.Patient.HumanPatient.DateOfBirth.Date = Context.Patient.DOB;
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Address.AddressLine1 = FetchFieldValue("2", ".111", Context.Patient.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Address.City = FetchFieldValue("2", ".114", Context.Patient.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Address.StateProvince = FetchFieldValue("5", "1", FetchFieldValue("2", ".115", Context.Patient.Handle.ToString(), "I"), "I");  // Table 5 Value
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Address.PostalCode = FetchFieldValue("2", ".116", Context.Patient.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Patient.HumanPatient.Address.CountryCode = "US";
                obj.Body.RxHistoryRequest.Patient.HumanPatient.CommunicationNumbers.PrimaryTelephone.Number=
                   MFunctions.Xlate( FetchFieldValue("2", ".131", Context.Patient.Handle.ToString(), "I"),"-","");

                //Prescriber
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Identification.DEANumber = FetchFieldValue("200", "53.2", Context.Encounter.Provider.ToString(), "I");
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Identification.NPI = FetchFieldValue("200", "41.99",Context.Encounter.Provider.ToString(), "I");
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.PracticeLocation.BusinessName = Context.Site.LongName;
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Name.LastName = Context.Encounter.ProviderName.Piece(",", 1);
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Name.FirstName = Context.Encounter.ProviderName.Piece(",", 2).Piece(" ", 1);
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address.AddressLine1 = FetchFieldValue("4", "1.01", Context.Site.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address.City = FetchFieldValue("4", "1.03", Context.Site.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address.StateProvince = FetchFieldValue("5", "1", FetchFieldValue("4", ".02", Context.Site.Handle.ToString(), "I"), "I");  // Table 5 Value
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address.PostalCode = FetchFieldValue("4", "1.04", Context.Site.Handle.ToString(), "I");
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address.CountryCode = "US";
                obj.Body.RxHistoryRequest.Prescriber.NonVeterinarian.CommunicationNumbers.PrimaryTelephone.Number =
                    MFunctions.Xlate(FetchFieldValue("9999999.06", ".13", Context.Site.Handle.ToString(), "I"),"-","");

            }
            catch (Exception)
            {
                // GenerateRequestXML shows the error and sends nothing.
                throw;
            }
        }

        /// <summary>
        /// Fetches a Vista File field value
        /// </summary>
        /// <param name="FNum">File Number</param>
        /// <param name="Fld">File Field reference</param>
        /// <param name="IEN">File IEN</param>
        /// <param name="FMT">Id or Ext values from VistA Client</param>
        /// <returns></returns>
        private string FetchFieldValue(string FNum, string Fld, string IEN, string FMT = "I" )
        {
            return RpcClient.CallString("APSPESG GETVAL", FNum, IEN, Fld, FMT);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlButtons.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOk);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 105);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(295, 34);
            this.pnlButtons.TabIndex = 0;
            this.pnlButtons.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlButtons_Paint);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel Request Dialog";
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(215, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel/Exit";
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // btnOk
            // 
            this.btnOk.AccessibleDescription = "Make Request";
            this.btnOk.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(4, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(199, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "REQUEST New Med History";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.label2);
            this.pnlControls.Controls.Add(this.label1);
            this.pnlControls.Controls.Add(this.dtpEnd);
            this.pnlControls.Controls.Add(this.dtpStart);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(295, 105);
            this.pnlControls.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(59, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "End Date:";
            this.toolTip1.SetToolTip(this.label2, "Fill Date to end search");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(59, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Begin Date:";
            this.toolTip1.SetToolTip(this.label1, "Fill Date to begin search");
            // 
            // dtpEnd
            // 
            this.dtpEnd.CustomFormat = "MM/dd/yyyy";
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpEnd.Location = new System.Drawing.Point(128, 63);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new System.Drawing.Size(98, 20);
            this.dtpEnd.TabIndex = 1;
            this.toolTip1.SetToolTip(this.dtpEnd, "Fill Date to end search");
            // 
            // dtpStart
            // 
            this.dtpStart.CustomFormat = "MM/dd/yyyy";
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStart.Location = new System.Drawing.Point(128, 28);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new System.Drawing.Size(98, 20);
            this.dtpStart.TabIndex = 0;
            this.toolTip1.SetToolTip(this.dtpStart, "Fill Date to begin search");
            // 
            // RequestDateRange
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(295, 139);
            this.ControlBox = false;
            this.Controls.Add(this.pnlControls);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestDateRange";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "*** Request New Medication History ***";
            this.pnlButtons.ResumeLayout(false);
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
