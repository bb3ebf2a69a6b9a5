using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a parent grouped page search model
/// </summary>
public record ParentGroupedPageSearchModel : BaseSearchModel
{
    #region Ctor

    public ParentGroupedPageSearchModel()
    {
    }

    #endregion

    #region Properties

    public int PageId { get; set; }

    #endregion
}
