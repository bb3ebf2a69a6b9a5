using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a menu item of the list view if page groups
/// </summary>
public record PageMenuItemModel : BaseNopEntityModel
{
    #region Properties

    public string Name { get; set; }

    public string SeName { get; set; }

    #endregion
}
