/*
 * Holds N301 and N302 as strings taken as given. Either one left null is omitted from the written
 * N3 element, so setting only N301 writes a single child.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN3 {
    
    private string n301Field;
    
    private string n302Field;
    
    public string N301 {
      get {
        return this.n301Field;
      }
      set {
        this.n301Field = value;
      }
    }
    
    public string N302 {
      get {
        return this.n302Field;
      }
      set {
        this.n302Field = value;
      }
    }
  }
}
