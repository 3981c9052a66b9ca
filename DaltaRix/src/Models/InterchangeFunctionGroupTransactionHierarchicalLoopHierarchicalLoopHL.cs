/*
 * Holds HL01 to HL04 for the second level, all as bytes from 0 to 255. Each is always written, and
 * an empty or non-numeric value makes Deserialize throw.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHL {
    
    private byte hL01Field;

    /// <summary>
    /// HL02 is a byte here, unlike the top level's object-typed HL02, so it holds a parsed number.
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
