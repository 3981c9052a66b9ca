/*
 * Holds HL01 to HL04 for the top loop. HL02 is typed as object and stays untyped, while HL01, HL03
 * and HL04 must parse as bytes from 0 to 255.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHL {
    
    private byte hL01Field;
    
    /// <summary>
    /// Unlike the deeper levels, where HL02 is a byte, an empty HL02 loads here without error.
    /// </summary>
    private object hL02Field;
    
    private byte hL03Field;
    
    private byte hL04Field;
    
    public byte HL01 {
      get {
        return this.hL01Field;
      }
      set {
        this.hL01Field = value;
      }
    }
    
    public object HL02 {
      get {
        return this.hL02Field;
      }
      set {
        this.hL02Field = value;
      }
    }
    
    public byte HL03 {
      get {
        return this.hL03Field;
      }
      set {
        this.hL03Field = value;
      }
    }
    
    public byte HL04 {
      get {
        return this.hL04Field;
      }
      set {
        this.hL04Field = value;
      }
    }
  }
}
