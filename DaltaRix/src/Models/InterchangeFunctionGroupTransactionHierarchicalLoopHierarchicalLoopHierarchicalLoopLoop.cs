/*
 * Holds the contents of a third-level loop: one NM1, any number of REF elements, one each of N3,
 * N4, DMG and INS, and any number of nested Loop elements. LoopId and Name are written as
 * attributes. XmlSerializer writes the children in declared order, so all REF elements come before
 * N3 and the nested Loop elements come last. Single children left null are omitted from the
 * written XML.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoop {
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopNM1 nM1Field;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopREF[] rEFField;
    
    /// <summary>
    /// N3, N4, DMG and INS are single objects, so each loop holds at most one of each.
    /// </summary>
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN3 n3Field;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN4 n4Field;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopDMG dMGField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopINS iNSField;
    
    private InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopLoop[] loopField;
    
    private string loopIdField;
    
    private string nameField;
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopNM1 NM1 {
      get {
        return this.nM1Field;
      }
      set {
        this.nM1Field = value;
      }
    }
    
    /// <summary>
    /// XmlElement("REF") makes each array item a REF element directly under the Loop, with no
    /// wrapper, so three references become three sibling REF elements. The array is null until
    /// assigned, so callers need a null check before looping over it.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("REF")]
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopREF[] REF {
      get {
        return this.rEFField;
      }
      set {
        this.rEFField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN3 N3 {
      get {
        return this.n3Field;
      }
      set {
        this.n3Field = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN4 N4 {
      get {
        return this.n4Field;
      }
      set {
        this.n4Field = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopDMG DMG {
      get {
        return this.dMGField;
      }
      set {
        this.dMGField = value;
      }
    }
    
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopINS INS {
      get {
        return this.iNSField;
      }
      set {
        this.iNSField = value;
      }
    }
    
    /// <summary>
    /// Nested Loop elements are written the same way, as repeated Loop siblings after INS. This
    /// array is also null until assigned.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Loop")]
    public InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopLoop[] Loop {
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
