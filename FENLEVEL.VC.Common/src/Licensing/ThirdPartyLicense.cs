/*
 * Declares, on an assembly, one third-party product it bundles and that product's licence text,
 * for the licence list: [assembly: ThirdPartyLicense("Product", "Licence text")].
 */
using System;

namespace FENLEVEL.VC.Common.Licensing
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ThirdPartyLicense : Attribute
    {
        public ThirdPartyLicense(string productName, string licenseText)
        {
            ProductName = productName;
            LicenseText = licenseText;
        }

        public string ProductName { get; }

        public string LicenseText { get; }
    }
}
