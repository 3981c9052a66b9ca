/*
 * Holds GS01 to GS08 as plain properties mapped to child elements with the same names. The string
 * properties take the text as given, while GS04 is parsed as an unsigned number.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupGS {
    
    private string gS01Field;
    
    private string gS02Field;
    
    private string gS03Field;
    
    /// <summary>
    /// An unsigned 32-bit number loses leading zeros on a round trip: text 0012345 loads as 12345
    /// and is written back that way.
    /// </summary>
    private uint gS04Field;
    
    private string gS05Field;
    
    /// <summary>
    /// Kept as text, so a control number such as 256 or 000256 loads and is written back as given.
    /// </summary>
    private string gS06Field;
    
    private string gS07Field;
    
    private string gS08Field;
    
    public string GS01 {
      get {
        return this.gS01Field;
      }
      set {
        this.gS01Field = value;
      }
    }
    
    public string GS02 {
      get {
        return this.gS02Field;
      }
      set {
        this.gS02Field = value;
      }
    }
    
    public string GS03 {
      get {
        return this.gS03Field;
      }
      set {
        this.gS03Field = value;
      }
    }
    
    public uint GS04 {
      get {
        return this.gS04Field;
      }
      set {
        this.gS04Field = value;
      }
    }
    
    public string GS05 {
      get {
        return this.gS05Field;
      }
      set {
        this.gS05Field = value;
      }
    }
    
    public string GS06 {
      get {
        return this.gS06Field;
      }
      set {
        this.gS06Field = value;
      }
    }
    
    public string GS07 {
      get {
        return this.gS07Field;
      }
      set {
        this.gS07Field = value;
      }
    }
    
    public string GS08 {
      get {
        return this.gS08Field;
      }
      set {
        this.gS08Field = value;
      }
    }
  }
}
