/*
 * Flat data holder for one referral row: visit details, vendor, status, references and contact
 * details. Setting Email or FaxNumber recomputes the matching Has flag. No property raises change
 * notifications.
 */
namespace CDACommon.ViewModel
{
    public class ReferralTabViewModel
    {
        public int DocumentId { get; set; }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                // Null or empty text gives false. A whitespace-only address still counts as
                // present.
                HasEmail = !string.IsNullOrEmpty(_email);
            }
        }

        private string _faxNumber;
        public string FaxNumber
        {
            get { return _faxNumber; }
            set
            {
                _faxNumber = value;
                // Reads the property rather than the field, which returns the value just stored.
                HasFaxNumber = !string.IsNullOrEmpty(FaxNumber);
            }
        }

        /// <summary>
        /// Publicly settable. A direct set stays in effect only until Email is next assigned.
        /// </summary>
        public bool HasEmail { get; set; }

        public bool HasFaxNumber { get; set; }

        public string ReferenceDetail { get; set; }

        public string ReferenceNumber { get; set; }

        public string ReferralIen { get; set; }

        public bool Select { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

        public string Vendor { get; set; }

        public string VisitDate { get; set; }

        public string VisitDescriptor { get; set; }

        public int VisitId { get; set; }

        public string VisitLocation { get; set; }

        public string VisitStatus { get; set; }

        public string VisitString { get; set; }

        public string VisitTime { get; set; }
    }
}
