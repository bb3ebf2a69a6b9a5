/*
 * Paged list of ChildGroupedPageModel rows; adds nothing to its base.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public record ChildGroupedPageListModel : BasePagedListModel<ChildGroupedPageModel>
{
}
