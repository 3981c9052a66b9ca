/*
 * Holds HL01 to HL04 for the third level as bytes, like the second level. Each takes 0 to 255, is
 * always written (as 0 when unset), and rejects empty or non-numeric text on reading.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopHL {
    
    private byte hL01Field;
    
    /// <summary>
    /// HL02 is parsed as a number, so an empty HL02 element that the top level accepts fails here.
    /// </summary>
    private byte hL02Field;
    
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
    
    public byte HL02 {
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
