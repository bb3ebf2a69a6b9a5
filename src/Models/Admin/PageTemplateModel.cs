/*
 * Describes one page template: the page type it belongs to, its name, its view path and its place
 * in the display order.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page template model
/// </summary>
public record PageTemplateModel : BaseNopEntityModel
{
    #region Properties

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.PageTemplates.PageType")]
    public int PageTypeId { get; set; }

    /// <summary>
    /// Shares its label key with PageTypeId, so both show the same caption. This one holds the
    /// type's name as text, while PageTypeId holds the numeric value.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.PageTemplates.PageType")]
    public string PageTypeName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.PageTemplates.Name")]
    public string Name { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.PageTemplates.ViewPath")]
    public string ViewPath { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.PageTemplates.DisplayOrder")]
    public int DisplayOrder { get; set; }

    #endregion
}
