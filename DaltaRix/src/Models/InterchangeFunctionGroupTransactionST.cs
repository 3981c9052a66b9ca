/*
 * Holds ST01, ST02 and ST03. ST01 parses as 0 to 65535, so text outside that range, or text that
 * is not numeric, makes Deserialize throw. ST02 and ST03 keep their text as given.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupTransactionST {
    
    private ushort sT01Field;
    
    private string sT02Field;
    
    private string sT03Field;
    
    public ushort ST01 {
      get {
        return this.sT01Field;
      }
      set {
        this.sT01Field = value;
      }
    }
    
    public string ST02 {
      get {
        return this.sT02Field;
      }
      set {
        this.sT02Field = value;
      }
    }
    
    public string ST03 {
      get {
        return this.sT03Field;
      }
      set {
        this.sT03Field = value;
      }
    }
  }
}
