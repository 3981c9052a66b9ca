/*
 * Declares a change-notifying list item with DropHoveringAbove and BeingDragged flags.
 */
using System.ComponentModel;

namespace CDACommon.Views.Helpers {
    public interface IReorderableListItem : INotifyPropertyChanged {
        bool DropHoveringAbove { get; set; }
        bool BeingDragged { get; set; }
    }
}
