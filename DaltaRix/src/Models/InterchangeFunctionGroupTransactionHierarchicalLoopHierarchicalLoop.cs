/*
 * Forms the second level of the loop chain, with the same shape as the top level: one HL, one
 * Loop, at most one child HierarchicalLoop and four attributes. Its ParentId is a byte, so the
 * attribute must hold a number from 0 to 255, and it is always written, as 0 when unset.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoop {
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHL hlField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoop loopField;
    
    /// <summary>
    /// Only one child loop fits here, so each level has at most one descendant and the structure is
    /// a chain, not a tree.
    /// </summary>
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoop hierarchicalLoopField;
    
    private string loopIdField;
    
    private string loopNameField;
    
    private byte idField;
    
    /// <summary>
    /// Nothing here compares ParentId with the enclosing level's Id. A loop with Id 2 nested under
    /// one with Id 1 keeps whatever ParentId it was given.
    /// </summary>
    private byte parentIdField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHL HL {
      get {
        return this.hlField;
      }
      set {
        this.hlField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoop Loop {
      get {
        return this.loopField;
      }
      set {
        this.loopField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoop HierarchicalLoop {
      get {
        return this.hierarchicalLoopField;
      }
      set {
        this.hierarchicalLoopField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string LoopId {
      get {
        return this.loopIdField;
      }
      set {
        this.loopIdField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string LoopName {
      get {
        return this.loopNameField;
      }
      set {
        this.loopNameField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte Id {
      get {
        return this.idField;
      }
      set {
        this.idField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte ParentId {
      get {
        return this.parentIdField;
      }
      set {
        this.parentIdField = value;
      }
    }
  }
}
