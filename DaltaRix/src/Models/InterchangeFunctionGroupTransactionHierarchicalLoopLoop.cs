/*
 * Wraps the single NM1 element of the top loop together with LoopId and Name. XmlAttribute writes
 * those two as attributes of the Loop element rather than as child elements.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopLoop {
    
    /// <summary>
    /// Only one NM1 is kept. This level has no REF or other child properties, so XmlSerializer
    /// skips any such elements in the XML.
    /// </summary>
    private InterchangeFunctionGroupTransactionHierarchicalLoopLoopNM1 nM1Field;
    
    private string loopIdField;
    
    private string nameField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopLoopNM1 NM1 {
      get {
        return this.nM1Field;
      }
      set {
        this.nM1Field = value;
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
