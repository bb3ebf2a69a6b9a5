/*
 * Carries the filters of the page list search (store, page name and page type) together with the
 * option lists that fill the form's dropdowns.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a Page search model
/// </summary>
public record PageSearchModel : BaseSearchModel
{
    #region Ctor

    /// <summary>
    /// Starts both option lists empty rather than null, so a view can enumerate them before any
    /// options are added.
    /// </summary>
    public PageSearchModel()
    {
        AvailableStores = new List<SelectListItem>();
        AvailablePageTypes = new List<SelectListItem>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Reuses the order list's store label key instead of a key of its own.
    /// </summary>
    [NopResourceDisplayName("Admin.Orders.List.Store")]
    public int SearchStoreId { get; set; }

    public IList<SelectListItem> AvailableStores { get; set; }

    /// <summary>
    /// A view can use this flag to leave out the store filter.
    /// </summary>
    public bool HideStoresList { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.List.SearchPageName")]
    public string SearchPageName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.List.SearchPageType")]
    public int SearchPageTypeId { get; set; }

    public IList<SelectListItem> AvailablePageTypes { get; set; }

    public int PageId { get; set; }

    #endregion
}
