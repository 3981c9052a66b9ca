/*
 * Holds N401 and N402 as strings and N403 as an unsigned 32-bit number.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionHierarchicalLoopHierarchicalLoopHierarchicalLoopLoopN4 {
    
    private string n401Field;
    
    private string n402Field;
    
    /// <summary>
    /// As a number, N403 loses leading zeros (text 01234 loads as 1234), rejects a hyphen or
    /// letters, and is written as 0 when unset.
    /// </summary>
    private uint n403Field;
    
    public string N401 {
      get {
        return this.n401Field;
      }
      set {
        this.n401Field = value;
      }
    }
    
    public string N402 {
      get {
        return this.n402Field;
      }
      set {
        this.n402Field = value;
      }
    }
    
    public uint N403 {
      get {
        return this.n403Field;
      }
      set {
        this.n403Field = value;
      }
    }
  }
}
