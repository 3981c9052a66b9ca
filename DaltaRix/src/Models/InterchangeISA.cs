/*
 * Holds the ISA01 to ISA15 elements as plain properties over private fields. XmlSerializer reads
 * and writes them as child elements with the same names, in declared order. No property checks its
 * value. A numeric property fails to load when its text is not a number in range, a string
 * property keeps the text as given, and an object property stays untyped.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {

  /// <summary>
  /// Serializable allows runtime serialization, and DesignerCategory("code") makes Visual Studio
  /// open the class as code. AnonymousType marks it as an element type that has no name of its own
  /// in a schema.
  /// </summary>
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeISA {
    
    /// <summary>
    /// Because a byte is a value type, this element is always written, as 0 when never set, and an
    /// empty element makes Deserialize throw.
    /// </summary>
    private byte iSA01Field;
    
    /// <summary>
    /// Typed as object, so XmlSerializer does no parsing here. Content read without a type
    /// attribute comes back as an XmlNode array, not a string.
    /// </summary>
    private object iSA02Field;
    
    private byte iSA03Field;
    
    /// <summary>
    /// A null string is left out of the written XML, while an empty string is written as an empty
    /// element.
    /// </summary>
    private string iSA04Field;
    
    private string iSA05Field;
    
    private string iSA06Field;
    
    private string iSA07Field;
    
    private uint iSA08Field;
    
    private ushort iSA09Field;
    
    private string iSA10Field;
    
    private ushort iSA11Field;
    
    private uint iSA12Field;
    
    /// <summary>
    /// A byte holds 0 to 255 and drops leading zeros: text 000000001 loads as 1 and is written back
    /// as 1, while 000000300 makes the whole read fail.
    /// </summary>
    private byte iSA13Field;
    
    private string iSA14Field;
    
    private InterchangeISAISA15 iSA15Field;
    
    public byte ISA01 {
      get {
        return this.iSA01Field;
      }
      set {
        this.iSA01Field = value;
      }
    }
    
    public object ISA02 {
      get {
        return this.iSA02Field;
      }
      set {
        this.iSA02Field = value;
      }
    }
    
    public byte ISA03 {
      get {
        return this.iSA03Field;
      }
      set {
        this.iSA03Field = value;
      }
    }
    
    public string ISA04 {
      get {
        return this.iSA04Field;
      }
      set {
        this.iSA04Field = value;
      }
    }
    
    public string ISA05 {
      get {
        return this.iSA05Field;
      }
      set {
        this.iSA05Field = value;
      }
    }
    
    public string ISA06 {
      get {
        return this.iSA06Field;
      }
      set {
        this.iSA06Field = value;
      }
    }
    
    public string ISA07 {
      get {
        return this.iSA07Field;
      }
      set {
        this.iSA07Field = value;
      }
    }
    
    public uint ISA08 {
      get {
        return this.iSA08Field;
      }
      set {
        this.iSA08Field = value;
      }
    }
    
    public ushort ISA09 {
      get {
        return this.iSA09Field;
      }
      set {
        this.iSA09Field = value;
      }
    }
    
    public string ISA10 {
      get {
        return this.iSA10Field;
      }
      set {
        this.iSA10Field = value;
      }
    }
    
    public ushort ISA11 {
      get {
        return this.iSA11Field;
      }
      set {
        this.iSA11Field = value;
      }
    }
    
    public uint ISA12 {
      get {
        return this.iSA12Field;
      }
      set {
        this.iSA12Field = value;
      }
    }
    
    public byte ISA13 {
      get {
        return this.iSA13Field;
      }
      set {
        this.iSA13Field = value;
      }
    }
    
    public string ISA14 {
      get {
        return this.iSA14Field;
      }
      set {
        this.iSA14Field = value;
      }
    }
    
    public InterchangeISAISA15 ISA15 {
      get {
        return this.iSA15Field;
      }
      set {
        this.iSA15Field = value;
      }
    }
  }
}
