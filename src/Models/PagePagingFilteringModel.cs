/*
 * Adds sorting and tag filtering to the paging state inherited from BasePageableModel: the
 * selectable sort options, the chosen OrderBy value and a Tag filter.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.UI.Paging;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represent a page paging filtering model
/// </summary>
public record PagePagingFilteringModel : BasePageableModel
{
    #region Ctor

    /// <summary>
    /// Starts the sort options empty, so callers can add entries without a null check.
    /// </summary>
    public PagePagingFilteringModel()
    {
        AvailableSortOptions = [];
    }

    #endregion

    #region Properties

    public IList<SelectListItem> AvailableSortOptions { get; set; }

    [NopResourceDisplayName("MelveVo.CMSManager.PageDetails.OrderBy")]
    public int OrderBy { get; set; }

    public string Tag { get; set; }

    #endregion
}
