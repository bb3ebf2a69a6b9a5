using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a manufacturer list model to manage by the page
/// </summary>
public record PageManufacturerListModel : BasePagedListModel<PageManufacturerModel>
{
    #region Ctor

    public PageManufacturerListModel()
    {
    }

    #endregion
}
