/*
 * Defines the object tree that XmlSerializer turns into a prescription-history request document,
 * plus a factory that returns the tree with every nested object already allocated.
 * Get_ONC_RxRequestMessage starts at Message and works down through Header and Body, so callers
 * can assign leaf values such as msg.Body.RxHistoryRequest.Patient.HumanPatient.Name.LastName
 * without null checks. Each nested class is a plain holder: a private field behind a get/set
 * property. Serialization attributes decide whether each value becomes a child element, an
 * attribute or element text. No state is shared between calls, so each returned graph is
 * independent and can be filled and serialized on its own.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DaltaRix
{
    #region Class/Object/Manipulation for building the prescription history request

    /// <summary>
    /// Serves only as an enclosing scope and holds no instance state. Its nested types are marked
    /// as anonymous XML types, so element names in the output come from property names, not from
    /// these long type names. Renaming a nested class leaves the XML unchanged, but renaming a
    /// property changes the element it produces.
    /// </summary>
    public class ONC_RxRequestClass
    {
        /// <summary>
        /// Allocates the whole tree top-down. Each parent must be assigned before its child,
        /// because every child assignment dereferences the parent property; moving a line above its
        /// parent throws NullReferenceException. Only reference-typed members are created.
        /// Value-typed members (uint, ushort, decimal, DateTime) keep their defaults and strings
        /// stay null. This shapes the XML: XmlSerializer skips a null object property but writes an
        /// allocated one as an element. Every structural element built here therefore appears in
        /// the output, as an empty element, even if the caller fills none of its leaves.
        /// </summary>
        public static ONC_RxRequestClass.Message Get_ONC_RxRequestMessage()
        {
            // A new Message already has noNamespaceSchemaLocation set by its field initializer.
            // Its numeric version attributes start at 0 and are written as 0 unless the caller
            // assigns them.
            ONC_RxRequestClass.Message msg = new ONC_RxRequestClass.Message();
            // MessageID and SentTime are value types on this header, so they need no allocation.
            // They remain 0 and DateTime.MinValue until assigned, and both are written either way.
            msg.Header = new ONC_RxRequestClass.MessageHeader();
            // An allocated To with null Qualifier and Value serializes as a bare To element,
            // because null strings produce neither an attribute nor text.
            msg.Header.To = new ONC_RxRequestClass.MessageHeaderTO();
            // From's Value is a uint, so even an untouched From is written with text 0 rather than
            // left empty.
            msg.Header.From = new ONC_RxRequestClass.MessageHeaderFrom();
            // Its SenderSoftwareProduct and SenderSoftwareVersionRelease are value types, so they
            // are written as 0 if the caller never sets them.
            msg.Header.SenderSoftware = new ONC_RxRequestClass.MessageHeaderSenderSoftware();
            msg.Body = new ONC_RxRequestClass.MessageBody();
            // Body has only this one child. Allocating it here guarantees the four request
            // sections below can be reached.
            msg.Body.RxHistoryRequest = new ONC_RxRequestClass.MessageBodyRxHistoryRequest();
            // The benefits section's own string fields (PayerName, CardholderID, GroupID and so
            // on) stay null and are omitted unless set. Only its two object children are created
            // here.
            msg.Body.RxHistoryRequest.BenefitsCoordination = new ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordination();
            msg.Body.RxHistoryRequest.BenefitsCoordination.PayerIdentification = new ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationPayerIdentification();
            msg.Body.RxHistoryRequest.BenefitsCoordination.CardHolderName = new ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationCardHolderName();
            // Patient details sit two levels down, under Patient and then HumanPatient. Both
            // wrappers must exist before any detail object can be attached.
            msg.Body.RxHistoryRequest.Patient = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatient();
            msg.Body.RxHistoryRequest.Patient.HumanPatient = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatient();
            msg.Body.RxHistoryRequest.Patient.HumanPatient.Identification = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientIdentification();
            msg.Body.RxHistoryRequest.Patient.HumanPatient.Name = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientName();
            // The DateOfBirth wrapper holds a DateTime that defaults to DateTime.MinValue. A
            // patient whose birth date is never assigned is sent with that minimum date, not with
            // the element missing.
            msg.Body.RxHistoryRequest.Patient.HumanPatient.DateOfBirth = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientDateOfBirth();
            msg.Body.RxHistoryRequest.Patient.HumanPatient.Address = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientAddress();
            // The telephone number needs the CommunicationNumbers wrapper and then the
            // PrimaryTelephone object, so both levels are created in that order.
            msg.Body.RxHistoryRequest.Patient.HumanPatient.CommunicationNumbers = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbers();
            msg.Body.RxHistoryRequest.Patient.HumanPatient.CommunicationNumbers.PrimaryTelephone = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbersPrimaryTelephone();
            // The prescriber branch mirrors the patient branch, with NonVeterinarian in the
            // HumanPatient position. Its detail types are distinct classes, so patient objects
            // cannot be reused here.
            msg.Body.RxHistoryRequest.Prescriber = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriber();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarian();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Identification = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianIdentification();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.PracticeLocation = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianPracticeLocation();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Name = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianName();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.Address = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianAddress();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.CommunicationNumbers = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbers();
            msg.Body.RxHistoryRequest.Prescriber.NonVeterinarian.CommunicationNumbers.PrimaryTelephone = new ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbersPrimaryTelephone();
            // Start and end are separate wrappers, each holding one Date. Nothing here or in those
            // classes checks that the start precedes the end, so the caller must supply them in
            // order.
            msg.Body.RxHistoryRequest.RequestedDates = new ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDates();
            msg.Body.RxHistoryRequest.RequestedDates.StartDate = new ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesStartDate();
            msg.Body.RxHistoryRequest.RequestedDates.EndDate = new ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesEndDate();

            // The graph shares no references with any other call. The caller may mutate it freely,
            // serialize it more than once, or replace subtrees. Setting any subtree to null drops
            // that element from the output.
            return msg;
        }

        #region Object declarations

        #region ONC_RxRequestClass
        /// <summary>
        /// The serialization root. An empty Namespace writes a Message element in no namespace, and
        /// IsNullable=false means a null root is not emitted as an xsi:nil element. Header and Body
        /// become child elements. The six version and domain properties, plus the schema-location
        /// field, become attributes on Message.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class Message {
            
            /// <summary>
            /// Header is written before Body. With no explicit Order on the properties,
            /// XmlSerializer follows declaration order, so reordering these properties reorders the
            /// XML elements.
            /// </summary>
            private ONC_RxRequestClass.MessageHeader headerField;
            
            private ONC_RxRequestClass.MessageBody bodyField;
            
            /// <summary>
            /// The version values are uint, so they cannot go negative. There is no ShouldSerialize
            /// method or Specified companion for them, so each is always written, including the
            /// default 0.
            /// </summary>
            private uint datatypesVersionField;
            
            private uint transportVersionField;
            
            /// <summary>
            /// Unlike the numeric attributes, a null TransactionDomain is omitted from the root
            /// element entirely rather than written empty.
            /// </summary>
            private string transactionDomainField;
            
            private uint transactionVersionField;
            
            private uint structuresVersionField;
            
            private uint eCLVersionField;
            
            /// <summary>
            /// Assigning null here removes the whole Header element from the output. The factory
            /// avoids this by allocating it up front.
            /// </summary>
            public ONC_RxRequestClass.MessageHeader Header {
                get {
                    return this.headerField;
                }
                set {
                    this.headerField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBody Body {
                get {
                    return this.bodyField;
                }
                set {
                    this.bodyField = value;
                }
            }
            
            /// <summary>
            /// Written as a DatatypesVersion attribute on the root element. If never set it appears
            /// with value 0.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public uint DatatypesVersion {
                get {
                    return this.datatypesVersionField;
                }
                set {
                    this.datatypesVersionField = value;
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public uint TransportVersion {
                get {
                    return this.transportVersionField;
                }
                set {
                    this.transportVersionField = value;
                }
            }
            
            /// <summary>
            /// Any string is accepted without validation. An empty string yields
            /// TransactionDomain="" on the root, while null yields no attribute at all.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string TransactionDomain {
                get {
                    return this.transactionDomainField;
                }
                set {
                    this.transactionDomainField = value;
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public uint TransactionVersion {
                get {
                    return this.transactionVersionField;
                }
                set {
                    this.transactionVersionField = value;
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public uint StructuresVersion {
                get {
                    return this.structuresVersionField;
                }
                set {
                    this.structuresVersionField = value;
                }
            }
            
            /// <summary>
            /// Serialized under the property name ECLVersion exactly as spelled, so its casing
            /// determines the attribute name.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public uint ECLVersion {
                get {
                    return this.eCLVersionField;
                }
                set {
                    this.eCLVersionField = value;
                }
            }
            
            /// <summary>
            /// This is a public field, not a property, and XmlSerializer still picks it up. The two
            /// literal pieces join at compile time into the attribute name
            /// noNamespaceSchemaLocation, placed in the XML Schema instance namespace. Every
            /// message therefore names transport.xsd as its schema unless the caller overwrites the
            /// field. Setting it to null removes the attribute.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.w3.org/2001/XMLSchema-instance", AttributeName="noNamespaceSchemaLocat"+
                "ion")]
            public string noNamespaceSchemaLocation = "transport.xsd";
        }

        /// <summary>
        /// Serializes as the Header element with children To, From, MessageID, SentTime and
        /// SenderSoftware, in declaration order.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageHeader {
            
            /// <summary>
            /// To and From use different classes because their text content differs in type: string
            /// for To, uint for From.
            /// </summary>
            private ONC_RxRequestClass.MessageHeaderTO toField;
            
            private ONC_RxRequestClass.MessageHeaderFrom fromField;
            
            /// <summary>
            /// Unsigned 32-bit, so any ID the caller assigns must lie between 0 and 4294967295. The
            /// default 0 is still written when nothing is assigned.
            /// </summary>
            private uint messageIDField;
            
            /// <summary>
            /// Written as an xs:dateTime including the time of day. The time-zone suffix follows
            /// the value's Kind: Utc gives a Z, Local gives an offset, Unspecified gives none.
            /// Choosing DateTime.Now or DateTime.UtcNow therefore changes the text sent.
            /// </summary>
            private System.DateTime sentTimeField;
            
            private ONC_RxRequestClass.MessageHeaderSenderSoftware senderSoftwareField;
            
            public ONC_RxRequestClass.MessageHeaderTO To {
                get {
                    return this.toField;
                }
                set {
                    this.toField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageHeaderFrom From {
                get {
                    return this.fromField;
                }
                set {
                    this.fromField = value;
                }
            }
            
            public uint MessageID {
                get {
                    return this.messageIDField;
                }
                set {
                    this.messageIDField = value;
                }
            }
            
            public System.DateTime SentTime {
                get {
                    return this.sentTimeField;
                }
                set {
                    this.sentTimeField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageHeaderSenderSoftware SenderSoftware {
                get {
                    return this.senderSoftwareField;
                }
                set {
                    this.senderSoftwareField = value;
                }
            }
        }

        /// <summary>
        /// Combines an attribute with text content. With Qualifier set to X and Value set to abc,
        /// it serializes as a To element with attribute Qualifier="X" and inner text abc.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageHeaderTO {
            
            private string qualifierField;
            
            private string valueField;
            
            /// <summary>
            /// Becomes an attribute of To, not a child element. A null Qualifier leaves the
            /// attribute out.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string Qualifier {
                get {
                    return this.qualifierField;
                }
                set {
                    this.qualifierField = value;
                }
            }
            
            /// <summary>
            /// XmlText makes this value the element's inner text. A class with an XmlText member
            /// cannot also hold child elements, so To can only ever carry the qualifier and this
            /// text.
            /// </summary>
            [System.Xml.Serialization.XmlTextAttribute()]
            public string Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
        }

        /// <summary>
        /// Same shape as To, but Value is a uint, so the inner text is always a non-negative number
        /// and is never omitted. A non-numeric sender identifier cannot be stored here. Reading XML
        /// whose From text is not numeric fails during deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageHeaderFrom {
            
            private string qualifierField;
            
            private uint valueField;
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string Qualifier {
                get {
                    return this.qualifierField;
                }
                set {
                    this.qualifierField = value;
                }
            }
            
            /// <summary>
            /// An unassigned Value is written as text 0, unlike the string Value on To, which is
            /// simply omitted when null.
            /// </summary>
            [System.Xml.Serialization.XmlTextAttribute()]
            public uint Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
        }

        /// <summary>
        /// Three plain child elements in declaration order. SenderSoftwareDeveloper is free text,
        /// and the product number is limited to the ushort range of 0 to 65535.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageHeaderSenderSoftware {
            
            private string senderSoftwareDeveloperField;
            
            private ushort senderSoftwareProductField;
            
            /// <summary>
            /// The decimal is written with invariant formatting that keeps its scale: 1.50m is
            /// written as 1.50, not 1.5, and a dot is used regardless of the machine's culture.
            /// </summary>
            private decimal senderSoftwareVersionReleaseField;
            
            public string SenderSoftwareDeveloper {
                get {
                    return this.senderSoftwareDeveloperField;
                }
                set {
                    this.senderSoftwareDeveloperField = value;
                }
            }
            
            public ushort SenderSoftwareProduct {
                get {
                    return this.senderSoftwareProductField;
                }
                set {
                    this.senderSoftwareProductField = value;
                }
            }
            
            public decimal SenderSoftwareVersionRelease {
                get {
                    return this.senderSoftwareVersionReleaseField;
                }
                set {
                    this.senderSoftwareVersionReleaseField = value;
                }
            }
        }

        /// <summary>
        /// Single-child wrapper. If RxHistoryRequest is null, an empty Body element is written.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBody {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequest rxHistoryRequestField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequest RxHistoryRequest {
                get {
                    return this.rxHistoryRequestField;
                }
                set {
                    this.rxHistoryRequestField = value;
                }
            }
        }

        /// <summary>
        /// Holds the four request sections, written as BenefitsCoordination, Patient, Prescriber,
        /// RequestedDates. That order comes from declaration order here, so keep the properties in
        /// this sequence.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequest {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordination benefitsCoordinationField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatient patientField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriber prescriberField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDates requestedDatesField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordination BenefitsCoordination {
                get {
                    return this.benefitsCoordinationField;
                }
                set {
                    this.benefitsCoordinationField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatient Patient {
                get {
                    return this.patientField;
                }
                set {
                    this.patientField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriber Prescriber {
                get {
                    return this.prescriberField;
                }
                set {
                    this.prescriberField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDates RequestedDates {
                get {
                    return this.requestedDatesField;
                }
                set {
                    this.requestedDatesField = value;
                }
            }
        }

        /// <summary>
        /// Mixes nested objects and strings, written as PayerIdentification, PayerName,
        /// CardholderID, CardHolderName, GroupID, PayerResponsibilityCode, Consent. None of the
        /// strings are checked for length or format, and each null one is simply left out.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestBenefitsCoordination {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationPayerIdentification payerIdentificationField;
            
            private string payerNameField;
            
            private string cardholderIDField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationCardHolderName cardHolderNameField;
            
            private string groupIDField;
            
            private string payerResponsibilityCodeField;
            
            private string consentField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationPayerIdentification PayerIdentification {
                get {
                    return this.payerIdentificationField;
                }
                set {
                    this.payerIdentificationField = value;
                }
            }
            
            public string PayerName {
                get {
                    return this.payerNameField;
                }
                set {
                    this.payerNameField = value;
                }
            }
            
            /// <summary>
            /// CardholderID has a lower-case h while CardHolderName has an upper-case H. Element
            /// names come from property names and XML is case-sensitive, so each spelling must be
            /// kept exactly as written.
            /// </summary>
            public string CardholderID {
                get {
                    return this.cardholderIDField;
                }
                set {
                    this.cardholderIDField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestBenefitsCoordinationCardHolderName CardHolderName {
                get {
                    return this.cardHolderNameField;
                }
                set {
                    this.cardHolderNameField = value;
                }
            }
            
            public string GroupID {
                get {
                    return this.groupIDField;
                }
                set {
                    this.groupIDField = value;
                }
            }
            
            /// <summary>
            /// A free-text string with no set of allowed values enforced here. Whatever code the
            /// caller assigns is written unchanged.
            /// </summary>
            public string PayerResponsibilityCode {
                get {
                    return this.payerResponsibilityCodeField;
                }
                set {
                    this.payerResponsibilityCodeField = value;
                }
            }
            
            /// <summary>
            /// A string rather than a bool, so the caller's exact text is passed through. A null
            /// value drops the Consent element instead of writing a false value.
            /// </summary>
            public string Consent {
                get {
                    return this.consentField;
                }
                set {
                    this.consentField = value;
                }
            }
        }

        /// <summary>
        /// Its only member, IINNumber, is a string. Leading zeros and any punctuation are
        /// preserved, which a numeric type would lose.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestBenefitsCoordinationPayerIdentification {
            
            private string iINNumberField;
            
            public string IINNumber {
                get {
                    return this.iINNumberField;
                }
                set {
                    this.iINNumberField = value;
                }
            }
        }

        /// <summary>
        /// Shaped like the patient and prescriber name classes but a separate type. Instances
        /// cannot be shared between them, so copying a name means copying LastName and FirstName
        /// one by one.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestBenefitsCoordinationCardHolderName {
            
            private string lastNameField;
            
            private string firstNameField;
            
            /// <summary>
            /// LastName is declared before FirstName, so the surname element is written first.
            /// </summary>
            public string LastName {
                get {
                    return this.lastNameField;
                }
                set {
                    this.lastNameField = value;
                }
            }
            
            public string FirstName {
                get {
                    return this.firstNameField;
                }
                set {
                    this.firstNameField = value;
                }
            }
        }

        /// <summary>
        /// Adds a HumanPatient level between Patient and the person's details, giving a Patient,
        /// HumanPatient, detail nesting in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatient {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatient humanPatientField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatient HumanPatient {
                get {
                    return this.humanPatientField;
                }
                set {
                    this.humanPatientField = value;
                }
            }
        }

        /// <summary>
        /// Child order is Identification, Name, Gender, DateOfBirth, Address, CommunicationNumbers.
        /// Gender is a plain string placed between Name and DateOfBirth, so inserting a new
        /// property elsewhere shifts where its element lands.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatient {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientIdentification identificationField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientName nameField;
            
            private string genderField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientDateOfBirth dateOfBirthField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientAddress addressField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbers communicationNumbersField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientIdentification Identification {
                get {
                    return this.identificationField;
                }
                set {
                    this.identificationField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientName Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }
            
            /// <summary>
            /// Free text with no enumeration or check on the value. A null Gender leaves the
            /// element out while the surrounding elements are still written.
            /// </summary>
            public string Gender {
                get {
                    return this.genderField;
                }
                set {
                    this.genderField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientDateOfBirth DateOfBirth {
                get {
                    return this.dateOfBirthField;
                }
                set {
                    this.dateOfBirthField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientAddress Address {
                get {
                    return this.addressField;
                }
                set {
                    this.addressField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbers CommunicationNumbers {
                get {
                    return this.communicationNumbersField;
                }
                set {
                    this.communicationNumbersField = value;
                }
            }
        }

        /// <summary>
        /// Carries only PatientAccountNumber. It is a string, so account numbers with leading zeros
        /// or letters are kept as typed.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientIdentification {
            
            private string patientAccountNumberField;
            
            public string PatientAccountNumber {
                get {
                    return this.patientAccountNumberField;
                }
                set {
                    this.patientAccountNumberField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientName {
            
            private string lastNameField;
            
            private string firstNameField;
            
            public string LastName {
                get {
                    return this.lastNameField;
                }
                set {
                    this.lastNameField = value;
                }
            }
            
            public string FirstName {
                get {
                    return this.firstNameField;
                }
                set {
                    this.firstNameField = value;
                }
            }
        }

        /// <summary>
        /// DataType="date" makes the serializer write only the calendar date in yyyy-MM-dd form and
        /// drop any time of day. A value carrying 3:45 PM produces the same text as midnight of
        /// that day. Left unset, the DateTime.MinValue default is still written, not omitted.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientDateOfBirth {
            
            private System.DateTime dateField;
            
            [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
            public System.DateTime Date {
                get {
                    return this.dateField;
                }
                set {
                    this.dateField = value;
                }
            }
        }

        /// <summary>
        /// A single AddressLine1 plus city, state/province, postal code and country code, written
        /// in that order. All are strings, so postal codes keep leading zeros, and any part left
        /// null is omitted on its own.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientAddress {
            
            private string addressLine1Field;
            
            private string cityField;
            
            private string stateProvinceField;
            
            private string postalCodeField;
            
            private string countryCodeField;
            
            public string AddressLine1 {
                get {
                    return this.addressLine1Field;
                }
                set {
                    this.addressLine1Field = value;
                }
            }
            
            public string City {
                get {
                    return this.cityField;
                }
                set {
                    this.cityField = value;
                }
            }
            
            public string StateProvince {
                get {
                    return this.stateProvinceField;
                }
                set {
                    this.stateProvinceField = value;
                }
            }
            
            public string PostalCode {
                get {
                    return this.postalCodeField;
                }
                set {
                    this.postalCodeField = value;
                }
            }
            
            public string CountryCode {
                get {
                    return this.countryCodeField;
                }
                set {
                    this.countryCodeField = value;
                }
            }
        }

        /// <summary>
        /// Wrapper whose only child is PrimaryTelephone. A null PrimaryTelephone yields an empty
        /// CommunicationNumbers element.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbers {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbersPrimaryTelephone primaryTelephoneField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbersPrimaryTelephone PrimaryTelephone {
                get {
                    return this.primaryTelephoneField;
                }
                set {
                    this.primaryTelephoneField = value;
                }
            }
        }

        /// <summary>
        /// Number is a string, so separators, spaces or extensions entered by the caller are
        /// written exactly as given.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPatientHumanPatientCommunicationNumbersPrimaryTelephone {
            
            private string numberField;
            
            public string Number {
                get {
                    return this.numberField;
                }
                set {
                    this.numberField = value;
                }
            }
        }

        /// <summary>
        /// Adds a NonVeterinarian level between Prescriber and the prescriber's details, parallel
        /// to HumanPatient under Patient.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriber {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarian nonVeterinarianField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarian NonVeterinarian {
                get {
                    return this.nonVeterinarianField;
                }
                set {
                    this.nonVeterinarianField = value;
                }
            }
        }

        /// <summary>
        /// Child order is Identification, PracticeLocation, Name, Address, CommunicationNumbers.
        /// This differs from the patient side, where Name directly follows Identification, so the
        /// two branches cannot be treated as mirror images when editing.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarian {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianIdentification identificationField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianPracticeLocation practiceLocationField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianName nameField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianAddress addressField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbers communicationNumbersField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianIdentification Identification {
                get {
                    return this.identificationField;
                }
                set {
                    this.identificationField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianPracticeLocation PracticeLocation {
                get {
                    return this.practiceLocationField;
                }
                set {
                    this.practiceLocationField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianName Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianAddress Address {
                get {
                    return this.addressField;
                }
                set {
                    this.addressField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbers CommunicationNumbers {
                get {
                    return this.communicationNumbersField;
                }
                set {
                    this.communicationNumbersField = value;
                }
            }
        }

        /// <summary>
        /// DEANumber comes before NPI in the output. Both are strings, so either can be left null
        /// and is then omitted while the other is still written.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianIdentification {
            
            private string dEANumberField;
            
            private string nPIField;
            
            /// <summary>
            /// The element name is DEANumber, spelled as the property, with these exact capitals.
            /// </summary>
            public string DEANumber {
                get {
                    return this.dEANumberField;
                }
                set {
                    this.dEANumberField = value;
                }
            }
            
            public string NPI {
                get {
                    return this.nPIField;
                }
                set {
                    this.nPIField = value;
                }
            }
        }

        /// <summary>
        /// Holds only BusinessName. Left null, it produces an empty PracticeLocation element,
        /// because the factory always allocates the wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianPracticeLocation {
            
            private string businessNameField;
            
            public string BusinessName {
                get {
                    return this.businessNameField;
                }
                set {
                    this.businessNameField = value;
                }
            }
        }

        /// <summary>
        /// Same LastName-then-FirstName order as the other name classes, but a distinct type, so it
        /// accepts no patient or card-holder name object.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianName {
            
            private string lastNameField;
            
            private string firstNameField;
            
            public string LastName {
                get {
                    return this.lastNameField;
                }
                set {
                    this.lastNameField = value;
                }
            }
            
            public string FirstName {
                get {
                    return this.firstNameField;
                }
                set {
                    this.firstNameField = value;
                }
            }
        }

        /// <summary>
        /// Identical shape and order to the patient address, yet a separate type. A change to one
        /// address layout must be repeated on the other by hand.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianAddress {
            
            private string addressLine1Field;
            
            private string cityField;
            
            private string stateProvinceField;
            
            private string postalCodeField;
            
            private string countryCodeField;
            
            public string AddressLine1 {
                get {
                    return this.addressLine1Field;
                }
                set {
                    this.addressLine1Field = value;
                }
            }
            
            public string City {
                get {
                    return this.cityField;
                }
                set {
                    this.cityField = value;
                }
            }
            
            public string StateProvince {
                get {
                    return this.stateProvinceField;
                }
                set {
                    this.stateProvinceField = value;
                }
            }
            
            public string PostalCode {
                get {
                    return this.postalCodeField;
                }
                set {
                    this.postalCodeField = value;
                }
            }
            
            public string CountryCode {
                get {
                    return this.countryCodeField;
                }
                set {
                    this.countryCodeField = value;
                }
            }
        }

        /// <summary>
        /// Wrapper around the prescriber's PrimaryTelephone, parallel to the patient's
        /// CommunicationNumbers but not interchangeable with it.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbers {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbersPrimaryTelephone primaryTelephoneField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbersPrimaryTelephone PrimaryTelephone {
                get {
                    return this.primaryTelephoneField;
                }
                set {
                    this.primaryTelephoneField = value;
                }
            }
        }

        /// <summary>
        /// The prescriber's Number is a string passed through unchanged, like the patient's.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestPrescriberNonVeterinarianCommunicationNumbersPrimaryTelephone {
            
            private string numberField;
            
            public string Number {
                get {
                    return this.numberField;
                }
                set {
                    this.numberField = value;
                }
            }
        }

        /// <summary>
        /// Holds StartDate then EndDate, each an object wrapping a Date element rather than a bare
        /// date. The XML therefore nests StartDate, then Date, then the value.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestRequestedDates {
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesStartDate startDateField;
            
            private ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesEndDate endDateField;
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesStartDate StartDate {
                get {
                    return this.startDateField;
                }
                set {
                    this.startDateField = value;
                }
            }
            
            public ONC_RxRequestClass.MessageBodyRxHistoryRequestRequestedDatesEndDate EndDate {
                get {
                    return this.endDateField;
                }
                set {
                    this.endDateField = value;
                }
            }
        }

        /// <summary>
        /// With DataType="date", only yyyy-MM-dd is written and the time of day is discarded. An
        /// unset start is still written as DateTime.MinValue.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestRequestedDatesStartDate {
            
            private System.DateTime dateField;
            
            [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
            public System.DateTime Date {
                get {
                    return this.dateField;
                }
                set {
                    this.dateField = value;
                }
            }
        }

        /// <summary>
        /// Same date-only rule as StartDate. The shown code keeps no link between the two, so an
        /// end earlier than the start is serialized as given.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.SerializableAttribute()]
        public class MessageBodyRxHistoryRequestRequestedDatesEndDate {
            
            private System.DateTime dateField;
            
            [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
            public System.DateTime Date {
                get {
                    return this.dateField;
                }
                set {
                    this.dateField = value;
                }
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
