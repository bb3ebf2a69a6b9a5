/*
 * Carries what a grouped page view needs: its texts and meta tags, a breadcrumb, paging and
 * filtering state, and two overview lists, one for pages and one for grouped pages.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a grouped page details model (also the root and the tag page)
/// </summary>
public record GroupedPageDetailsModel : BaseNopEntityModel
{
    #region Ctor

    /// <summary>
    /// The constructor gives each list and nested model an empty object, so code reading a fresh
    /// model finds empty collections instead of null; the string properties stay null.
    /// </summary>
    public GroupedPageDetailsModel()
    {
        PagingFilteringContext = new PagePagingFilteringModel();
        Pages = new List<PageOverviewModel>();
        GroupedPages = new List<PageOverviewModel>();
        Breadcrumb = new PageBreadCrumbModel();
    }

    #endregion

    #region Properties

    public GroupedPageType GroupedPageType { get; set; }

    public string Name { get; set; }

    public string ShortDescription { get; set; }

    public string FullDescription { get; set; }

    public string RootPageDescription { get; set; }

    public string MetaKeywords { get; set; }

    public string MetaDescription { get; set; }

    public string MetaTitle { get; set; }

    public string SeName { get; set; }

    public string CurrentStoreName { get; set; }

    public PageBreadCrumbModel Breadcrumb { get; set; }

    public PagePagingFilteringModel PagingFilteringContext { get; set; }

    public IList<PageOverviewModel> GroupedPages { get; set; }

    public IList<PageOverviewModel> Pages { get; set; }

    #endregion
}
