/*
 * Pairs a GS header and a GE trailer around an array of transactions. They are written in that
 * order because XmlSerializer follows the declared property order.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroup {
    
    private InterchangeFunctionGroupGS gsField;
    
    private InterchangeFunctionGroupTransaction[] transactionField;
    
    private InterchangeFunctionGroupGE geField;
    
    public InterchangeFunctionGroupGS GS {
      get {
        return this.gsField;
      }
      set {
        this.gsField = value;
      }
    }
    
    /// <summary>
    /// Each array item becomes a Transaction element directly under the group, with no wrapper
    /// element. The field is null until assigned.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Transaction")]
    public InterchangeFunctionGroupTransaction[] Transaction {
      get {
        return this.transactionField;
      }
      set {
        this.transactionField = value;
      }
    }
    
    public InterchangeFunctionGroupGE GE {
      get {
        return this.geField;
      }
      set {
        this.geField = value;
      }
    }
  }
}
