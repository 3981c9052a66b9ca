/*
 * Reads the stored X12 270 (eligibility request) and returns its subscriber (2100C loop: name,
 * member id, address, birth date, gender) in the shape of SubscriberJSON.Rootobject, so the
 * differences stylesheet finds the requested values under the same element names as the returned
 * ones.
 */
namespace DaltaRix
{
    using System.Linq;
    using Newtonsoft.Json;
    using OopFactory.X12.Parsing;

    public static class X12_270_RequestJSON
    {
        public static SubscriberJSON.Rootobject Get_270_RequestJSON(string x12)
        {
            string xml = new X12Parser().ParseMultiple(x12).First().Serialize();
            Models.Interchange request = new XMLSerializer().Deserialize<Models.Interchange>(xml);
            var subscriber = request.FunctionGroup.Transaction.First().HierarchicalLoop.HierarchicalLoop.HierarchicalLoop.Loop;
            return JsonConvert.DeserializeObject<SubscriberJSON.Rootobject>(JsonConvert.SerializeObject(subscriber));
        }
    }
}
