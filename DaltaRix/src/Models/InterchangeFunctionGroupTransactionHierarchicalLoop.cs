/*
 * Forms the top level of a chain of nested loops. It holds one HL element, one Loop and at most
 * one child HierarchicalLoop, plus four attributes that identify the loop. Each deeper level is a
 * separate class with the same shape, so a change to one level's attributes or element types is
 * not shared with the others.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoop {
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHL hlField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopLoop loopField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoop hierarchicalLoopField;
    
    private string loopIdField;
    
    private string loopNameField;
    
    /// <summary>
    /// Written as an Id attribute. Because it is a byte, loop numbers above 255 cannot be stored.
    /// </summary>
    private byte idField;
    
    /// <summary>
    /// ParentId is a string here but a byte at deeper levels. An empty ParentId attribute therefore
    /// loads at this level, while the same empty value fails to parse at any deeper one.
    /// </summary>
    private string parentIdField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHL HL {
      get {
        return this.hlField;
      }
      set {
        this.hlField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopLoop Loop {
      get {
        return this.loopField;
      }
      set {
        this.loopField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoop HierarchicalLoop {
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
    public string ParentId {
      get {
        return this.parentIdField;
      }
      set {
        this.parentIdField = value;
      }
    }
  }
}
