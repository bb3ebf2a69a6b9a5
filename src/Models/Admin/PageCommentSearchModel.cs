using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page comment search model
/// </summary>
public record PageCommentSearchModel : BaseSearchModel
{
    #region Properties

    public int CustomerId { get; set; }

    public int PageId { get; set; }

    #endregion
}
