/*
 * Admin view model for editing a CMS page. It holds the page's own editable fields (names,
 * descriptions, SEO metadata, publishing flags, templates and tags) next to SelectListItem lists
 * that give the options for its pickers. It implements the nop localization, ACL and store-mapping
 * model interfaces, so per-language values go in Locales and role and store limits go in the
 * selected-id lists. The constructor fills every collection and nested model up front.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a Page model
/// </summary>
public record PageModel : BaseNopEntityModel, ILocalizedModel<PageLocalizedModel>, IAclSupportedModel, IStoreMappingSupportedModel
{
    #region Ctor

    /// <summary>
    /// Each list starts empty and each nested model starts as a new instance, so code that reads or
    /// binds into them meets an empty value, never null, until something fills them.
    /// </summary>
    public PageModel()
    {
        Locales = [];
        AvailableSimplePageTemplates = [];
        AvailableGroupedPageTemplates = [];
        AvailableParentPages = [];
        AvailableGroups = [];
        SelectedCustomerRoleIds = [];
        AvailableCustomerRoles = [];
        SelectedStoreIds = [];
        AvailableStores = [];
        PageSearchModel = new PageSearchModel();
        AddPageCategory = new PageCategoryModel();
        AddPageManufacturer = new PageManufacturerModel();
        AvailableCategories = [];
        AvailableManufacturers = [];
    }

    #endregion

    #region Properties

    public string? Description { get; set; }

    /// <summary>
    /// PageTypeId and PageTypeName use the same display resource key, so both show the same label.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.PageType")]
    public int PageTypeId
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.PageType")]
    public string? PageTypeName
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Name")]
    public string? Name
    {
        get; set;
    }

    public string? PageName
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Author")]
    public string? Author
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.ShortDescription")]
    public string? ShortDescription
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.FullDescription")]
    public string? FullDescription
    {
        get; set;
    }

    public IList<SelectListItem> AvailableGroups
    {
        get; set;
    }

    /// <summary>
    /// The chosen value is an id picked from the options in AvailableParentPages.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Parent")]
    public int ParentPageId
    {
        get; set;
    }

    public IList<SelectListItem> AvailableParentPages
    {
        get; set;
    }

    /// <summary>
    /// The Picture UI hint makes the editor render this id with the Picture editor template, not as
    /// a plain number box.
    /// </summary>
    [UIHint("Picture")]
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Picture")]
    public int PictureId
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaKeywords")]
    public string? MetaKeywords
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaDescription")]
    public string? MetaDescription
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaTitle")]
    public string? MetaTitle
    {
        get; set;
    }

    /// <summary>
    /// Holds the search-engine-friendly name that goes with the MetaKeywords, MetaDescription and
    /// MetaTitle fields above.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.SeName")]
    public string? SeName
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Published")]
    public bool Published
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.AddToTopMenu")]
    public bool AddToTopMenu
    {
        get; set;
    }

    public int TopMenuItemId
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.IncludeInSitemap")]
    public bool IncludeInSitemap
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.HasPersonalTree")]
    public bool HasPersonalTree
    {
        get; set;
    }

    /// <summary>
    /// SimplePageTemplateId and GroupedPageTemplateId share one display label. Each takes its value
    /// from its own options list: AvailableSimplePageTemplates or AvailableGroupedPageTemplates.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.PageTemplate")]
    public int SimplePageTemplateId
    {
        get; set;
    }

    public IList<SelectListItem> AvailableSimplePageTemplates
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.PageTemplate")]
    public int GroupedPageTemplateId
    {
        get; set;
    }

    public IList<SelectListItem> AvailableGroupedPageTemplates
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.AdminComment")]
    public string? AdminComment
    {
        get; set;
    }

    /// <summary>
    /// The MultiSelect hint renders a multi-choice picker. The posted ids bind into this list and
    /// come from the options in AvailableCustomerRoles. This list is part of the IAclSupportedModel
    /// contract.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.AclCustomerRoles")]
    [UIHint("MultiSelect")]
    public IList<int> SelectedCustomerRoleIds
    {
        get; set;
    }

    public IList<SelectListItem> AvailableCustomerRoles
    {
        get; set;
    }

    /// <summary>
    /// Works like SelectedCustomerRoleIds: a MultiSelect of ids taken from AvailableStores, which
    /// is part of the IStoreMappingSupportedModel contract.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.LimitedToStores")]
    [UIHint("MultiSelect")]
    public IList<int> SelectedStoreIds
    {
        get; set;
    }

    public IList<SelectListItem> AvailableStores
    {
        get; set;
    }

    public bool HideStoresList
    {
        get; set;
    }

    /// <summary>
    /// One entry per language, each a PageLocalizedModel, as ILocalizedModel requires.
    /// </summary>
    public IList<PageLocalizedModel> Locales
    {
        get; set;
    }

    /// <summary>
    /// NumberOfAvailableCategories and the two counts after it are plain integers, set apart from
    /// the option lists they describe.
    /// </summary>
    public int NumberOfAvailableCategories
    {
        get; set;
    }

    public int NumberOfAvailableManufacturers
    {
        get; set;
    }

    public int NumberOfAvailableGroups
    {
        get; set;
    }

    /// <summary>
    /// The DateTime hint picks the date-time editor template. As the name says, the value is meant
    /// to be held in UTC.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.DateUtc")]
    [UIHint("DateTime")]
    public DateTime DateUtc
    {
        get; set;
    }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.AllowComments")]
    public bool AllowComments
    {
        get; set;
    }

    public int NumberOfComments
    {
        get; set;
    }

    /// <summary>
    /// Tags is a single string, not a list, so any splitting into separate tags happens outside
    /// this model.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Tags")]
    public string? Tags { get; set; }

    public string? InitialPageTags { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.ShowOnHomePage")]
    public bool ShowOnHomePage { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Published")]
    public int DisplayOrder { get; set; }

    /// <summary>
    /// PageSearchModel, AddPageCategory and AddPageManufacturer are created in the constructor and
    /// hold the state of the nested search and add-mapping forms.
    /// </summary>
    public PageSearchModel PageSearchModel { get; set; }

    public PageCategoryModel AddPageCategory { get; set; }

    public PageManufacturerModel AddPageManufacturer { get; set; }

    /// <summary>
    /// Gets or sets list of available categories
    /// </summary>
    public IList<SelectListItem> AvailableCategories { get; set; }

    /// <summary>
    /// Gets or sets list of available manufacturers
    /// </summary>
    public IList<SelectListItem> AvailableManufacturers { get; set; }

    #endregion
}
