/*
 * Holds the REF01 and REF02 strings of one second-level REF element. Both keep their text as
 * given, and a null one is left out of the written XML.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopREF {
    
    private string rEF01Field;
    
    private string rEF02Field;
    
    public string REF01 {
      get {
        return this.rEF01Field;
      }
      set {
        this.rEF01Field = value;
      }
    }
    
    public string REF02 {
      get {
        return this.rEF02Field;
      }
      set {
        this.rEF02Field = value;
      }
    }
  }
}
