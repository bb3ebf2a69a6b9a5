/*
 * Row model for one child page in a grouped page's grid, with display labels for name, admin
 * comment, display order and published state; its Id comes from BaseNopEntityModel.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public record ChildGroupedPageModel : BaseNopEntityModel
{
    #region Properties

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Name")]
    public string Name { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.AdminComment")]
    public string AdminComment { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Published")]
    public bool Published { get; set; }

    #endregion
}
