using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a parent grouped page list model
/// </summary>
public record ParentGroupedPageListModel : BasePagedListModel<ParentGroupedPageModel>
{
    #region Ctor

    public ParentGroupedPageListModel()
    {
    }

    #endregion
}
