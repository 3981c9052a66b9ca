/*
 * Holds BHT01 to BHT04, all numeric, so every one is written even when unset (as 0), and each must
 * parse within its type's range on reading. BHT05, the time, keeps its text, so HHMMSS loads too.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionBHT {
    
    private byte bHT01Field;
    
    private byte bHT02Field;
    
    /// <summary>
    /// BHT03 and BHT04 are unsigned 32-bit numbers, so leading zeros vanish on a round trip (000789
    /// loads as 789), and a decimal point or a letter makes the read fail.
    /// </summary>
    private uint bHT03Field;
    
    private uint bHT04Field;
    
    private string bHT05Field;
    
    public byte BHT01 {
      get {
        return this.bHT01Field;
      }
      set {
        this.bHT01Field = value;
      }
    }
    
    public byte BHT02 {
      get {
        return this.bHT02Field;
      }
      set {
        this.bHT02Field = value;
      }
    }
    
    public uint BHT03 {
      get {
        return this.bHT03Field;
      }
      set {
        this.bHT03Field = value;
      }
    }
    
    public uint BHT04 {
      get {
        return this.bHT04Field;
      }
      set {
        this.bHT04Field = value;
      }
    }
    
    public string BHT05 {
      get {
        return this.bHT05Field;
      }
      set {
        this.bHT05Field = value;
      }
    }
  }
}
