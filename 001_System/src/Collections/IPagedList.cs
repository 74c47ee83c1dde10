/*
 * Paging metadata for a list: current page index, page size and total item count.
 */
namespace System.Collections
{
    public interface IPagedList
    {
        int CurrentPageIndex { get; set; }

        int PageSize { get; set; }

        int TotalItemCount { get; set; }
    }
}
