/*
 * Holds one NM1 and one REF element for a second-level loop, with LoopId and Name written as
 * attributes of the Loop element. Either child element is left out of the written XML when it is
 * null.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoop {
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopNM1 nM1Field;
    
    /// <summary>
    /// A single REF object, unlike the third level where REF is an array, so this level holds only
    /// one REF.
    /// </summary>
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopREF rEFField;
    
    private string loopIdField;
    
    private string nameField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopNM1 NM1 {
      get {
        return this.nM1Field;
      }
      set {
        this.nM1Field = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopLoopREF REF {
      get {
        return this.rEFField;
      }
      set {
        this.rEFField = value;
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
    public string Name {
      get {
        return this.nameField;
      }
      set {
        this.nameField = value;
      }
    }
  }
}
