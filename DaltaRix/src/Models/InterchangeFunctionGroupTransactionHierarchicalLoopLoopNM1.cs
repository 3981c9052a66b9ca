/*
 * Holds NM101 to NM109 of the top loop's NM1 element. The string properties keep their text, and
 * NM102 must parse as a byte. NM104 to NM107 are typed as object, so they carry no parsed value,
 * and reading them as strings needs a check of what the serializer stored. Null string or object
 * properties are left out of the written XML, while NM102 is always written.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopLoopNM1 {
    
    private string nM101Field;
    
    /// <summary>
    /// As a byte, NM102 takes 0 to 255. A letter here makes Deserialize throw, and when unset it is
    /// written as 0.
    /// </summary>
    private byte nM102Field;
    
    private string nM103Field;
    
    private object nM104Field;
    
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
    
    public object NM104 {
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
