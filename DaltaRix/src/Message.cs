/*
 * The medication-history response (RxHistoryResponse) as XmlSerializer reads it: root Message in no
 * namespace, the patient (name, gender, birth date and the Age text the COM class fills in) and
 * each dispensed medication. Only what the full-history stylesheet and the list window show is
 * kept; serializing it again writes just these parts. It sits in namespace DaltaRix itself because
 * System.Windows.Forms.Message would clash in the window files.
 */
namespace DaltaRix
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Message
    {
        public MessageBody Body { get; set; }
    }

    public class MessageBody
    {
        public RxHistoryResponse RxHistoryResponse { get; set; }
    }

    public class RxHistoryResponse
    {
        public RxPatient Patient { get; set; }

        [XmlElement("MedicationDispensed")]
        public MedicationDispensed[] MedicationDispensed { get; set; }
    }

    public class RxPatient
    {
        public HumanPatient HumanPatient { get; set; }
    }

    public class HumanPatient
    {
        public PersonName Name { get; set; }

        public string Gender { get; set; }

        public DateElement DateOfBirth { get; set; }

        public string Age { get; set; }
    }

    public class PersonName
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }
    }

    public class DateElement
    {
        [XmlElement(DataType = "date")]
        public DateTime Date { get; set; }
    }

    public class MedicationDispensed
    {
        public string DrugDescription { get; set; }

        public MedicationQuantity Quantity { get; set; }

        public string DaysSupply { get; set; }

        public DateElement LastFillDate { get; set; }

        public MedicationPharmacy Pharmacy { get; set; }
    }

    public class MedicationQuantity
    {
        public string Value { get; set; }
    }

    public class MedicationPharmacy
    {
        public string BusinessName { get; set; }
    }
}
