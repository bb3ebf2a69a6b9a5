using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page template list model
/// </summary>
public record PageTemplateListModel : BasePagedListModel<PageTemplateModel>
{
}
