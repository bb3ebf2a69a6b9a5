using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a category model to manage by the page
/// </summary>
public record PageCategoryModel : BaseNopEntityModel
{
    #region Properties

    public int PageId { get; set; }

    public int CategoryId { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Categories.Fields.Name")]
    public string Category { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Categories.Fields.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Categories.Fields.Published")]
    public bool Published { get; set; }

    #endregion
}

/// <summary>
/// Represents a category list model to manage by the page
/// </summary>
public record PageCategoryListModel : BasePagedListModel<PageCategoryModel>
{
    #region Ctor

    public PageCategoryListModel()
    {
    }

    #endregion
}
