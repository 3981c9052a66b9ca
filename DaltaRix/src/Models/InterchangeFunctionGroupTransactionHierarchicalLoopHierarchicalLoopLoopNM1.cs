/*
 * Holds NM101 to NM109 for a second-level loop. Compared with the top level, NM104, NM105, NM107
 * and NM108 are strings and NM109 is an unsigned number. NM106 alone stays typed as object and
 * untyped.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopNM1 {
    
    private string nM101Field;
    
    /// <summary>
    /// NM102 takes a byte from 0 to 255.
    /// </summary>
    private byte nM102Field;
    
    private string nM103Field;
    
    private string nM104Field;
    
    private string nM105Field;
    
    private object nM106Field;
    
    private string nM107Field;
    
    private string nM108Field;
    
    /// <summary>
    /// NM109 is parsed as an unsigned 32-bit number, so text with letters, or a value over
    /// 4294967295, makes Deserialize throw. Leading zeros vanish: 0001234 loads as 1234 and is
    /// written back as 1234. When unset it is still written, as 0.
    /// </summary>
    private uint nM109Field;
    
    public string NM101 {
      get {
        return this.nM101Field;
      }
      set {
        this.nM101Field = value;
      }
    }
    
    public byte NM102 {
      get {
        return this.nM102Field;
      }
      set {
        this.nM102Field = value;
      }
    }
    
    public string NM103 {
      get {
        return this.nM103Field;
      }
      set {
        this.nM103Field = value;
      }
    }
    
    public string NM104 {
      get {
        return this.nM104Field;
      }
      set {
        this.nM104Field = value;
      }
    }
    
    public string NM105 {
      get {
        return this.nM105Field;
      }
      set {
        this.nM105Field = value;
      }
    }
    
    public object NM106 {
      get {
        return this.nM106Field;
      }
      set {
        this.nM106Field = value;
      }
    }
    
    public string NM107 {
      get {
        return this.nM107Field;
      }
      set {
        this.nM107Field = value;
      }
    }
    
    public string NM108 {
      get {
        return this.nM108Field;
      }
      set {
        this.nM108Field = value;
      }
    }
    
    public uint NM109 {
      get {
        return this.nM109Field;
      }
      set {
        this.nM109Field = value;
      }
    }
  }
}
