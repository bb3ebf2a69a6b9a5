using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page product search model
/// </summary>
public record PageProductSearchModel : BaseSearchModel
{
    #region Properties

    public int PageId { get; set; }

    #endregion
}
