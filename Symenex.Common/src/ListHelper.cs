/*
 * Binary-searches the keys of a SortedList with the list's own comparer. It returns the key's
 * index when the key is found, and otherwise the bitwise complement of the index where the key
 * would be inserted, the same convention Array.BinarySearch uses.
 */
using System.Collections.Generic;

namespace Symenex.Common {

  public static class ListHelper {

    //-----------------------------------------------------------------------------------------------

    // See: https://msdn.microsoft.com/en-us/library/hh194961%28v=vs.110%29.aspx

    public static int IndexOrInsertionIndexOfKey<TKey, TValue>(this SortedList<TKey, TValue> sortedList, TKey keyValue) {
      // A null or empty list returns -1, which equals ~0 and so reads as "insert at index 0".
      var index = -1;
      if (sortedList != null) {
        var comparer = sortedList.Comparer ?? Comparer<TKey>.Default;
        var low = 0;
        var high = sortedList.Count - 1;
        while (low <= high) {
          // The midpoint is taken as low plus half the span, which stays within int range.
          // Example: for keys 10, 20, 30 and search key 25, pivot 1 moves low to 2, then pivot 2
          // moves high to 1, and the method returns ~2, which is -3.
          var pivot = low + ((high - low) >> 1);
          var cmp = comparer.Compare(keyValue, sortedList.Keys[pivot]);
          if (cmp == 0)
            return pivot;
          else if (cmp < 0) {
            high = pivot - 1;
            if (high < low)
              index = ~pivot;
          } else { // i.e. cmp > 0
            low = pivot + 1;
            if (low > high)
              index = ~low;
          }
        }
      }
      return index;
    }

    //-----------------------------------------------------------------------------------------------

  }

}
