/*
 * The root of a serialized X12 interchange. Only its function group is read; the ISA and IEA
 * elements around it are skipped by XmlSerializer.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  public class Interchange {
    
    private InterchangeFunctionGroup functionGroupField;
    
    public InterchangeFunctionGroup FunctionGroup {
      get {
        return this.functionGroupField;
      }
      set {
        this.functionGroupField = value;
      }
    }
  }
}
