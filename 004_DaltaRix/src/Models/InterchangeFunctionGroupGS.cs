/*
 * Holds GS01 to GS08 as plain properties mapped to child elements with the same names. The string
 * properties take the text as given, while GS04, GS05 and GS06 are parsed as unsigned numbers.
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
    
    private ushort gS05Field;
    
    /// <summary>
    /// Only 0 to 255 fit in a byte, so text such as 256, or an empty element, makes Deserialize
    /// throw. When unset it is still written, as 0.
    /// </summary>
    private byte gS06Field;
    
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
    
    public ushort GS05 {
      get {
        return this.gS05Field;
      }
      set {
        this.gS05Field = value;
      }
    }
    
    public byte GS06 {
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
