/*
 * Holds INS01 (Y for the subscriber) as a string and INS04 (the maintenance reason code; 25 marks
 * changed subscriber data) as a byte from 0 to 255.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopINS {
    
    private string iNS01Field;
    
    private byte iNS04Field;
    
    public string INS01 {
      get {
        return this.iNS01Field;
      }
      set {
        this.iNS01Field = value;
      }
    }
    
    public byte INS04 {
      get {
        return this.iNS04Field;
      }
      set {
        this.iNS04Field = value;
      }
    }
  }
}
