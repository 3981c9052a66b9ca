/*
 * Holds DMG01 and DMG03 as strings and DMG02 as an unsigned 32-bit number.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopDMG {
    
    private string dMG01Field;
    
    /// <summary>
    /// DMG02 must be all digits, up to 4294967295. Text such as 00123 loads as 123 and is written
    /// back without the zeros, and an unset value is written as 0.
    /// </summary>
    private uint dMG02Field;
    
    private string dMG03Field;
    
    public string DMG01 {
      get {
        return this.dMG01Field;
      }
      set {
        this.dMG01Field = value;
      }
    }
    
    public uint DMG02 {
      get {
        return this.dMG02Field;
      }
      set {
        this.dMG02Field = value;
      }
    }
    
    public string DMG03 {
      get {
        return this.dMG03Field;
      }
      set {
        this.dMG03Field = value;
      }
    }
  }
}
