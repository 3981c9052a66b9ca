/*
 * Sends a document to the public online reference checker (or to the server named by the
 * appSettings key ReferenceValidatorAPI) and turns its JSON reply into a
 * ValidationReport. Each call builds a new client, blocks until the reply arrives, and throws if
 * the request fails.
 */
using CDACommon.Document;
using RestSharp;
using System.Configuration;
using System.Text;

namespace CDACommon.Validation.Validators
{
    public class ReferenceValidatorAPI
    {
        private const string API_SERVER = @"https://ttpds.sitenv.org:8443";
        private const string API_ENDPOINT = @"referenceccdaservice/";

        public ValidationReport GetSITEValidationReport(ICdaDocument doc)
        {
            string json = ApiValidate(doc);
            return ValidationReport.FromMdhtJson(doc, json);
        }

        private string ApiValidate(ICdaDocument doc)
        {
            byte[] data = Encoding.UTF8.GetBytes(doc.SourceXml);
            var client = new RestClient(ConfigurationManager.AppSettings["ReferenceValidatorAPI"] ?? API_SERVER);
            var request = new RestRequest(API_ENDPOINT, Method.POST);

            // The query parameters pick the check objective. The document's UTF-8 bytes are
            // uploaded as the multipart part "ccdaFile", with a file name built from doc.Source.
            request.AddParameter("validationObjective", "C-CDA_IG_Plus_Vocab", ParameterType.QueryString);
            request.AddParameter("referenceFileName", "Readme.txt", ParameterType.QueryString);
            request.AddFileBytes("ccdaFile", data, "CCDA_GARRALIN_" + doc.Source + ".xml", "text/xml");

            var response = client.Execute(request);

            // Only a successful reply is passed on, and its body goes unparsed to FromMdhtJson.
            if (!response.IsSuccessful)
            {
                throw new System.Exception(response.ErrorMessage);
            }

            return response.Content;
        }
    }
}
