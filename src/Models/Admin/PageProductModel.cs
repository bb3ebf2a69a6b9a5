/*
 * Holds one row of a page's product list, linking a page and a product by id, with the product's
 * name and published flag for display and a display order for sorting.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page product model
/// </summary>
public record PageProductModel : BaseNopEntityModel
{
    #region Properties

    public int PageId { get; set; }

    public int ProductId { get; set; }

    /// <summary>
    /// Reuses the catalog's product resource keys, so these labels match the product screens.
    /// </summary>
    [NopResourceDisplayName("Admin.Catalog.Products.Fields.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Products.Fields.Name")]
    public string ProductName { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Products.Fields.Published")]
    public bool Published { get; set; }

    #endregion
}
