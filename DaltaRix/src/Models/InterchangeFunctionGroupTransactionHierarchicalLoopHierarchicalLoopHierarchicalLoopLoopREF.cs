/*
 * Holds REF01 and REF02 as strings for one item of a third-level REF array. A Loop can hold
 * several of these, and each is written as its own REF element.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopREF {
    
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
