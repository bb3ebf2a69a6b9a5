/*
 * Pairs a page id with a manufacturer id and carries the manufacturer's name, display order and
 * published flag for listing.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a manufacturer model to manage by the page
/// </summary>
public record PageManufacturerModel : BaseNopEntityModel
{
    #region Properties

    public int PageId { get; set; }

    public int ManufacturerId { get; set; }

    /// <summary>
    /// These labels reuse nopCommerce's own catalog manufacturer resource names, which the plugin's
    /// resource table does not install.
    /// </summary>
    [NopResourceDisplayName("Admin.Catalog.Manufacturers.Fields.Name")]
    public string Manufacturer { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Manufacturers.Fields.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Manufacturers.Fields.Published")]
    public bool Published { get; set; }

    #endregion
}
