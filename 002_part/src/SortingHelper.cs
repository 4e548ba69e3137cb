using System;
using System.Collections.Generic;

/// <summary>
/// Orders sortable items by weight, display name or unique id. The sort is a stable insertion
/// sort, so items that compare equal keep their order.
/// </summary>
public static class SortingHelper
{
    public static void sort<T>(IList<T> list, SortType sort_type, bool isAscending = true) where T : ISortable
    {
        if (list == null || sort_type == SortType.None)
        {
            return;
        }

        int direction = isAscending ? 1 : -1;

        for (int i = 1; i < list.Count; ++i)
        {
            T item = list[i];
            int j = i - 1;

            while (j >= 0 && direction * compare(list[j], item, sort_type) > 0)
            {
                list[j + 1] = list[j];
                --j;
            }

            list[j + 1] = item;
        }
    }

    private static int compare(ISortable a, ISortable b, SortType sort_type)
    {
        switch (sort_type)
        {
            case SortType.DisplayName:
                return string.Compare(a.DisplayName, b.DisplayName, StringComparison.CurrentCulture);
            case SortType.UniqueID:
                return string.Compare(a.UniqueID, b.UniqueID, StringComparison.Ordinal);
            default:
                return a.SortWeight.CompareTo(b.SortWeight);
        }
    }
}
