/*
 * One page of a query as a list, with the paging numbers of IPagedList.
 */
using System.Collections;
using System.Collections.Generic;

namespace System.Linq
{
    public class PagedList<T> : List<T>, IPagedList
    {
        public PagedList(IEnumerable<T> pageOfItems, int pageIndex, int pageSize, int totalItemCount)
            : base(pageOfItems)
        {
            CurrentPageIndex = pageIndex;
            PageSize = pageSize;
            TotalItemCount = totalItemCount;
        }

        public int CurrentPageIndex { get; set; }

        public int PageSize { get; set; }

        public int TotalItemCount { get; set; }
    }
}
