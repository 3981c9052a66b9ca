/*
 * Forms the third and last level of the loop chain. It has one HL, one Loop and the four
 * identifying attributes, but no child HierarchicalLoop, so XmlSerializer skips anything nested
 * below this level in the XML.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoop {
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopHL hlField;
    
    /// <summary>
    /// The Loop type at this level is the only one that carries arrays of REF and of nested Loop
    /// elements.
    /// </summary>
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoop loopField;
    
    private string loopIdField;
    
    private string loopNameField;
    
    private byte idField;
    
    /// <summary>
    /// A byte, as at the second level, so a ParentId attribute must be a number from 0 to 255; a
    /// value of 256 makes Deserialize throw.
    /// </summary>
    private byte parentIdField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopHL HL {
      get {
        return this.hlField;
      }
      set {
        this.hlField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoop Loop {
      get {
        return this.loopField;
      }
      set {
        this.loopField = value;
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
