using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a page search model
/// </summary>
public record PageSearchModel : BaseNopModel
{
    #region Ctor

    public PageSearchModel()
    {
        PagingFilteringContext = new PagePagingFilteringModel();
        Pages = new List<PageOverviewModel>();
        AvailablePageGroups = new List<SelectListItem>();
        Breadcrumb = new PageBreadCrumbModel();
    }

    #endregion

    #region Properties

    public string Warning { get; set; }
    
    /// <summary>
    /// Gets or sets value indicating whether there are no results
    /// </summary>
    public bool NoResults { get; set; }

    /// <summary>
    /// Gets or sets search term keyword
    /// </summary>
    [NopResourceDisplayName("MelveVo.CMSManager.Search.SearchTerm")]
    public string q { get; set; }

    [NopResourceDisplayName("MelveVo.CMSManager.Search.Group")]
    public int cid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to include subgroups
    /// </summary>
    /// <remarks>
    /// Do not rename this property, because it's used on the view side (for form field names)
    /// </remarks>
    [NopResourceDisplayName("MelveVo.CMSManager.Search.IncludeSubGroups")]
    public bool isc { get; set; }

    /// <summary>
    /// Gets or sets search in page body
    /// </summary>
    /// <remarks>
    /// Do not rename this property, because it's used on the view side (for form field names)
    /// </remarks>
    [NopResourceDisplayName("MelveVo.CMSManager.Search.SearchInBody")]
    public bool sid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether advanced search is used
    /// </summary>
    /// <remarks>
    /// Do not rename this property, because it's used on the view side (for form field names)
    /// </remarks>
    [NopResourceDisplayName("MelveVo.CMSManager.Search.AdvancedSearch")]
    public bool adv { get; set; }

    public IList<SelectListItem> AvailablePageGroups { get; set; }
    public PagePagingFilteringModel PagingFilteringContext { get; set; }
    public IList<PageOverviewModel> Pages { get; set; }
    public PageBreadCrumbModel Breadcrumb { get; set; }

    #endregion
}
