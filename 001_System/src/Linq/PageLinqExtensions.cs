/*
 * Takes one page out of a query and returns it in a PagedList together with the query's total
 * count.
 */
using System.Linq;

namespace System.Linq
{
    public static class PageLinqExtensions
    {
        public static PagedList<T> ToPagedList<T>(this IQueryable<T> allItems, int pageIndex, int pageSize)
        {
            if (pageIndex < 1) pageIndex = 1;
            // Pages start at 1, and lower values are clamped to 1; page 3 with size 10 skips 20
            // items.
            int itemIndex = (pageIndex - 1) * pageSize;
            var pageOfItems = allItems.Skip(itemIndex).Take(pageSize);
            var totalItemCount = allItems.Count();
            return new PagedList<T>(pageOfItems, pageIndex, pageSize, totalItemCount);
        }
    }
}
