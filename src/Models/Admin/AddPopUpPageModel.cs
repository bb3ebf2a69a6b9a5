/*
 * Carries the filter values and dropdown options for a page-selection popup search, plus the
 * target entity reference (EntityGroup, EntityId) and the page ids picked in it (SelectedPageIds).
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public record AddPopUpPageModel : BaseSearchModel
{
    /// <summary>
    /// Both option lists start empty so code filling or rendering them needs no null check.
    /// </summary>
    public AddPopUpPageModel()
    {
        AvailableStores = [];
        AvailablePageTypes = [];
    }

    /// <summary>
    /// The label reuses the order list's store resource key.
    /// </summary>
    [NopResourceDisplayName("Admin.Orders.List.Store")]
    public int SearchStoreId { get; set; }

    public IList<SelectListItem> AvailableStores { get; set; }

    public bool HideStoresList { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.List.SearchPageName")]
    public string SearchPageName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.List.SearchPageType")]
    public int SearchPageTypeId { get; set; }

    public IList<SelectListItem> AvailablePageTypes { get; set; }

    public bool HidePageTypesList { get; set; }

    public string EntityGroup { get; set; }

    public int EntityId { get; set; }

    public int[] SelectedPageIds { get; set; }
}
