using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page list model
/// </summary>
public record PageListModel : BasePagedListModel<PageModel>
{
}
