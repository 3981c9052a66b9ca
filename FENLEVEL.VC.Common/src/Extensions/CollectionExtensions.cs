/*
 * Extension methods on sequences and lists: AsObservable copies a sequence into a new
 * ObservableCollection, AddOnce adds an item only when the list does not hold it yet.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENLEVEL.VC.Common.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> AsObservable<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static void AddOnce<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
                list.Add(item);
        }
    }
}
