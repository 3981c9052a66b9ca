/*
 * Carries one transaction as its ST header, BHT element, a single top-level HierarchicalLoop and
 * SE trailer. ControlNumber is stored as an attribute rather than an element. Deeper levels hang
 * off HierarchicalLoop as a chain, and each level holds at most one child.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransaction {
    
    private InterchangeFunctionGroupTransactionST stField;
    
    private InterchangeFunctionGroupTransactionBHT bHTField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoop hierarchicalLoopField;
    
    private InterchangeFunctionGroupTransactionSE seField;
    
    private string controlNumberField;
    
    public InterchangeFunctionGroupTransactionST ST {
      get {
        return this.stField;
      }
      set {
        this.stField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionBHT BHT {
      get {
        return this.bHTField;
      }
      set {
        this.bHTField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoop HierarchicalLoop {
      get {
        return this.hierarchicalLoopField;
      }
      set {
        this.hierarchicalLoopField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionSE SE {
      get {
        return this.seField;
      }
      set {
        this.seField = value;
      }
    }
    
    /// <summary>
    /// Written as a ControlNumber attribute on the Transaction element. It keeps the text as given,
    /// leading zeros included, and an unset one is left out.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ControlNumber {
      get {
        return this.controlNumberField;
      }
      set {
        this.controlNumberField = value;
      }
    }
  }
}
