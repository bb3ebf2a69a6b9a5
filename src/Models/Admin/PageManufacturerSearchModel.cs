using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page manufacturer search model
/// </summary>
public record PageManufacturerSearchModel : BaseSearchModel
{
    #region Properties

    public int PageId { get; set; }

    #endregion
}
