/*
 * A 2110C loop (eligibility or benefit information) nested in the subscriber's loop. Only its
 * LoopId and Name attributes are kept; nothing reads its segments.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopLoop {
    
    private string loopIdField;
    
    private string nameField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string LoopId {
      get {
        return this.loopIdField;
      }
      set {
        this.loopIdField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
      get {
        return this.nameField;
      }
      set {
        this.nameField = value;
      }
    }
  }
}
