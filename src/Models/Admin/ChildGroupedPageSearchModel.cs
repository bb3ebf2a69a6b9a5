/*
 * Paging search model narrowed to a single page id.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public record ChildGroupedPageSearchModel : BaseSearchModel
{
    #region Properties

    public int PageId { get; set; }

    #endregion
}
