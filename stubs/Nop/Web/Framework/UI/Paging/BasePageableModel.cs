// Stand-in for nopCommerce 4.90 (served by no package registry): pageable public model.
using Nop.Core;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.UI.Paging;

public abstract record BasePageableModel : BaseNopModel
{
    public int PageIndex { get; set; }
    public int PageNumber { get => PageIndex + 1; set => PageIndex = value - 1; }
    public int PageSize { get; set; }
    public int TotalItems { get; set; }
    public int TotalPages { get; set; }
    public int FirstItem => PageIndex * PageSize + 1;
    public int LastItem => Math.Min(TotalItems, PageIndex * PageSize + PageSize);
    public bool HasPreviousPage => PageIndex > 0;
    public bool HasNextPage => PageIndex < TotalPages - 1;

    public virtual void LoadPagedList<T>(IPagedList<T> pagedList)
    {
        PageIndex = pagedList.PageIndex;
        PageSize = pagedList.PageSize;
        TotalItems = pagedList.TotalCount;
        TotalPages = pagedList.TotalPages;
    }
}
