using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page product list model
/// </summary>
public record PageProductListModel : BasePagedListModel<PageProductModel>
{
}
