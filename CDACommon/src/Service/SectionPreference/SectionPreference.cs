/*
 * One saved display choice for a document section: its ID, its place in the order and whether it
 * is shown.
 */
namespace CDACommon.Service.SectionPreference {
    public class SectionPreference {
        public string SectionID { get; set; }
        public int OrderIndex { get; set; }
        public bool IsVisible { get; set; }

        public SectionPreference(string sectionID, int orderIndex, bool isVisible) {
            SectionID = sectionID;
            OrderIndex = orderIndex;
            IsVisible = isVisible;
        }
    }
}
