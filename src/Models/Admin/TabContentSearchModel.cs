/*
 * Search filter for tab content that narrows results by entity group, entity identifier and form
 * identifier alongside the inherited paging fields.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a tab content search model
/// </summary>
public record TabContentSearchModel : BaseSearchModel
{
    #region Ctor

    public TabContentSearchModel()
    {
    }

    #endregion

    #region Properties

    public string EntityGroup { get; set; }

    public int EntityId { get; set; }

    public string FormId { get; set; }

    #endregion
}
