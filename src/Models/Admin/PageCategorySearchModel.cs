using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page category search model
/// </summary>
public record PageCategorySearchModel : BaseSearchModel
{
    #region Properties

    public int PageId { get; set; }

    #endregion
}
