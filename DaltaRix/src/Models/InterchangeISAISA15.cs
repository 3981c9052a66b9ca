/*
 * Holds the two children of ISA15, both typed as object, so their content stays untyped and
 * turning it into a string or number is left to the caller.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeISAISA15 {
    
    private object iSA1501Field;
    
    private object iSA1502Field;
    
    public object ISA1501 {
      get {
        return this.iSA1501Field;
      }
      set {
        this.iSA1501Field = value;
      }
    }
    
    public object ISA1502 {
      get {
        return this.iSA1502Field;
      }
      set {
        this.iSA1502Field = value;
      }
    }
  }
}
