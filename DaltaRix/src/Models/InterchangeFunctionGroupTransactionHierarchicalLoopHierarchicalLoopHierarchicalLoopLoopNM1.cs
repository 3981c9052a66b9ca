/*
 * Holds NM101 to NM109 for a third-level loop. Here NM104 is a string and NM105 to NM107 are typed
 * as object. NM109 is a string again, so unlike the second level it keeps leading zeros and any
 * characters.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopNM1 {
    
    private string nM101Field;
    
    /// <summary>
    /// NM102 must parse as a byte from 0 to 255. It is always written, as 0 when unset, even if
    /// every other property is null.
    /// </summary>
    private byte nM102Field;
    
    private string nM103Field;
    
    private string nM104Field;
    
    /// <summary>
    /// NM105, NM106 and NM107 are typed as object, so content read without a type attribute comes
    /// back as an XmlNode array, and a direct cast to string fails.
    /// </summary>
    private object nM105Field;
    
    private object nM106Field;
    
    private object nM107Field;
    
    private string nM108Field;
    
    private string nM109Field;
    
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
    
    public object NM105 {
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
    
    public object NM107 {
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
    
    public string NM109 {
      get {
        return this.nM109Field;
      }
      set {
        this.nM109Field = value;
      }
    }
  }
}
