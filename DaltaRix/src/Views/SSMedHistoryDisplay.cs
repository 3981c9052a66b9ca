/*
 * The window DisplayMedHistory opens for a report type other than Complete: the dispensed
 * medications of the med-history response, one line each (drug, quantity, days supply, last fill
 * date, pharmacy). Like DetailHTML, its constructor shows it modally.
 */
namespace DaltaRix.Views
{
    using System;
    using System.Windows.Forms;

    public class SSMedHistoryDisplay : Form
    {
        private ListBox lstMedications;

        public SSMedHistoryDisplay(int reqIen, string xmlData)
        {
            this.InitializeComponent();
            this.Text = "Medication History (request " + reqIen + ")";

            DaltaRix.Message message = new XMLSerializer().Deserialize<DaltaRix.Message>(xmlData);
            foreach (MedicationDispensed med in message.Body.RxHistoryResponse.MedicationDispensed ?? new MedicationDispensed[0])
            {
                this.lstMedications.Items.Add(string.Format("{0} - Qty {1}, {2} days, last filled {3:MM/dd/yyyy}{4}",
                    med.DrugDescription, med.Quantity?.Value, med.DaysSupply, med.LastFillDate?.Date, med.Pharmacy == null ? "" : ", " + med.Pharmacy.BusinessName));
            }

            ShowDialog();
        }

        private void InitializeComponent()
        {
            this.lstMedications = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lstMedications
            // 
            this.lstMedications.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMedications.Name = "lstMedications";
            // 
            // SSMedHistoryDisplay
            // 
            this.ClientSize = new System.Drawing.Size(615, 300);
            this.Controls.Add(this.lstMedications);
            this.Name = "SSMedHistoryDisplay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
