/*
 * The GE trailer of a function group. Nothing reads its counts, so it holds no elements.
 */
using System.Xml.Serialization;

namespace DaltaRix.Models {
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class InterchangeFunctionGroupGE {
  }
}
