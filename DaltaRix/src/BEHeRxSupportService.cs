/*
 * Exposes medication-history and eligibility functions to COM clients by calling VistA RPCs
 * through RpcClient and VCInit and showing results in DetailHTML windows. The eligibility path is
 * HasEligPatientDifferences, then DisplayEligPatientDifferences, which uses
 * CreatePatDemoDifferencesXML to merge the stored X12 270 request and 271 response into one XML
 * document for the subscriber stylesheet. COM callers should dispose the object so VCInit
 * resources are released.
 */
namespace DaltaRix
{
    using DaltaRix.Models;
    using DaltaRix.Views;
    using FENLEVEL.VC.Common;
    using FENLEVEL.VC.Common.VueCentric;
    using Newtonsoft.Json;
    using OopFactory.X12.Parsing;
    using OopFactory.X12.Parsing.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Xsl;

    /// <summary>
    /// Signature: Not in System, Class
    /// 
    /// Handles COM activity
    /// 
    /// Routines:
    /// ---------
    /// public bool DisplayMedHistory(int ReqIEN, string xmlData, Constants.ReportType type)
    /// public bool RequestMedHistory(string patient, string provider)
    /// public bool IsConsentAvailable(string DFN)
    /// public bool HasEligPatientDifferences(int ReqIEN)
    /// public void DisplayEligPatientDifferences(int ReqIEN)
    /// internal string CreatePatDemoDifferencesXML(int ReqIEN)
    /// public bool HasMedHistoryAccess()
    /// internal void SSMedHistoryCompleteDisplay(string xmlData)
    /// public void Dispose()
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FA31F7E2-276E-44E9-A4B7-7F309913466D")]
    [ProgId("BEHeRxSupportService.eRxSupport")]
    public class BEHeRxSupportService : IDisposable
    {
        /// <summary>
        /// Complete sends the XML through SSMedHistoryCompleteDisplay, and any other ReportType
        /// builds an SSMedHistoryDisplay instead; true is returned either way.
        /// </summary>
        public bool DisplayMedHistory(int ReqIEN, string xmlData, Constants.ReportType type = Constants.ReportType.Complete)
        {
            if (type == Constants.ReportType.Complete)
            {
                SSMedHistoryCompleteDisplay(xmlData);
            }
            else
            {
                new Views.SSMedHistoryDisplay(ReqIEN, xmlData);
            }

            return true;
        }

        public bool RequestMedHistory(string patient,string provider)
        {
            // Execute shows the date range dialog modally, so this returns only after the user
            // closes it, and it returns true whether or not a request was sent.
            RequestDateRange.Execute(patient, provider);
            return true;
        }

        public bool IsConsentAvailable(string DFN)
        {
            return RpcClient.CallBool("APSPESMH HASCNSNT", DFN);
        }

        public bool HasEligPatientDifferences(int ReqIEN)
        {
            return RpcClient.CallBool("APSPESMH HASCHFLG", ReqIEN);
            //Detect whether Subscriber/Dependent field results are different from patient demographics modules
        }

        public void DisplayEligPatientDifferences(int ReqIEN)
        {
            // This call sits outside the try, so an RPC, parse or deserialize exception here
            // reaches the COM caller.
            string xmlData = CreatePatDemoDifferencesXML(ReqIEN);

            try
            {
                DetailHTML.Execute("Differences", xmlData, Constants.Files.XSLSUBSCRIBER, Constants.GenerateHTMLType.String);
            }
            catch (Exception)
            {
                // Any failure in the transform or display, such as an empty or malformed XML
                // string, ends up as this generic message and is not rethrown.
                Utility.ShowError("There is insufficient data to create report.\r\n\r\nPlease contact your support team.", "Demographic Differences");
            }
          
        }

        /// <summary>
        /// Builds a &lt;Subscribers&gt; root that holds one &lt;ReqInfo&gt; element and one
        /// &lt;Subscriber&gt; element per matching 271 subscriber. It returns an empty string when
        /// either stored X12 text is blank.
        /// </summary>
        internal string CreatePatDemoDifferencesXML(int ReqIEN)
        {
            List<SubscriberJSON.Rootobject> subscribers = new List<SubscriberJSON.Rootobject>();
   
            XmlDocument xmlDoc = new XmlDocument();
            XmlDocument jsonDoc = new XmlDocument();
                
                xmlDoc.LoadXml("<Subscribers/>");

                // Retrieve Request Info
                string x12 = RpcClient.CallString("APSPESMH G270SCBR", ReqIEN);

                if (string.IsNullOrWhiteSpace(x12))
                {
                    return string.Empty;
                }

                // The request model goes to JSON and back into XML under a ReqInfo root, so JSON
                // {"A":"1"} becomes <ReqInfo><A>1</A></ReqInfo>. ImportNode is then needed because
                // nodes from another XmlDocument cannot be appended directly.
                jsonDoc = JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(X12_270_RequestJSON.Get_270_RequestJSON(x12), Newtonsoft.Json.Formatting.Indented), "ReqInfo");


                // Append Request info to output
                xmlDoc.DocumentElement.AppendChild(
                    xmlDoc.ImportNode(jsonDoc.DocumentElement, true));


                 // Retrieve Response Info
                 string x12Resp = RpcClient.CallString("APSPESMH G271RSP", ReqIEN);
            
                if (string.IsNullOrWhiteSpace(x12Resp))
                {
                    return string.Empty;
                }

                OopFactory.X12.Parsing.Model.Interchange x12Interchange = new OopFactory.X12.Parsing.X12Parser().ParseMultiple(x12Resp).First();

                string tempXmlData = x12Interchange.Serialize();

                jsonDoc = new XmlDocument();
                jsonDoc.LoadXml(tempXmlData);

                // Three character references in the serialized interchange are rewritten as plain
                // text before XmlSerializer reads it into Models.Interchange.
                tempXmlData = tempXmlData.Replace("&#x1E;", "||");
                tempXmlData = tempXmlData.Replace("&#x1D;", "&lt;");
                tempXmlData = tempXmlData.Replace("&#x1F;", "data");

                XMLSerializer serializer = new XMLSerializer();

                var deserialized = serializer.Deserialize<Models.Interchange>(tempXmlData);
                foreach (var interchangeFunctionGroupTransaction in deserialized.FunctionGroup.Transaction)
                {
                    // A transaction that lacks any of the three nested HierarchicalLoop levels, or
                    // their Loop or INS, throws a NullReferenceException that ends the whole
                    // method.
                    InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoop subscriber =
                        interchangeFunctionGroupTransaction.HierarchicalLoop.HierarchicalLoop.HierarchicalLoop.Loop;

                    // Only entries with INS01 "Y" and INS04 25 are kept. Each is copied by a JSON
                    // round-trip, so only properties whose names match in both models carry over.
                    if (subscriber.INS.INS01 == "Y" && subscriber.INS.INS04 == 25)
                    {
                        //This is the entry for a Subscriber
                        SubscriberJSON.Rootobject subscriberRoot =
                            JsonConvert.DeserializeObject<SubscriberJSON.Rootobject>(
                            JsonConvert.SerializeObject(subscriber, Newtonsoft.Json.Formatting.Indented));

                        // Each subscriber gets the payer named in its own transaction's outer
                        // Loop.
                        subscriberRoot.PayerName = interchangeFunctionGroupTransaction.HierarchicalLoop.Loop.NM1.NM103;
                        subscribers.Add(subscriberRoot);
                    }
                }

                //Metatype - Subscriber
                foreach (SubscriberJSON.Rootobject subscriberRoot in subscribers)
                {
                    jsonDoc = JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(subscriberRoot, Newtonsoft.Json.Formatting.Indented), "Subscriber");
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(jsonDoc.DocumentElement, true));

                }

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Check User Service level for MedHistory in VistA (No Prompt)
        /// </summary>
        /// <returns></returns>
        public bool HasMedHistoryAccess()
        {
            bool ok = false;
            // The parameter entity is "USR.`" plus a handle, so user handle 42 gives "USR.`42".
            string entity = "USR.`" + VCInit.VCUser().Handle.ToString();

            //First - Check if user has Medhistory Access
            ok = VCInit.CallRPCBool("CIAVMRPC GETPAR", "APSP NCPDP USER SERVICE LEVEL", entity, "MedHistory");

            //Second - Check if provider has Medhistory Access
            if (!ok)
            {
                // The encounter provider is checked only when the current user lacks the
                // MedHistory level.
                entity = "USR.`" + VCInit.VCEncounter().Provider.ToString();
                ok = VCInit.CallRPCBool("CIAVMRPC GETPAR", "APSP NCPDP USER SERVICE LEVEL", entity, "MedHistory");
                
            }

            return ok;
        }

        internal void SSMedHistoryCompleteDisplay(string xmlData)
        {
            XMLSerializer serializer = new XMLSerializer();

            Message message = serializer.Deserialize<Message>(xmlData);

            // A missing element on the DateOfBirth path or a FormatAge failure is swallowed, and
            // Age is left as deserialized so the report still shows.
            try
            {
                message.Body.RxHistoryResponse.Patient.HumanPatient.Age = Helpers.FormatAge(message.Body.RxHistoryResponse.Patient.HumanPatient.DateOfBirth.Date);
            }
            catch (Exception)
            {  
            }

            string reportXml = serializer.Serialize<Message>(message);
            
            // File mode writes the HTML to a temporary file, which DetailHTML deletes after its
            // modal window closes.
            DetailHTML.Execute("Full Content", reportXml, Constants.Files.XSLFULLHISTORY, Constants.GenerateHTMLType.File);

        }

        public void Dispose()
        {
            VCInit.ReleaseAll();
        }

    }
}
