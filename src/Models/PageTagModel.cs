using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a page tag model
/// </summary>
public record PageTagModel : BaseNopModel
{
    /// <summary>
    /// Gets or sets tag name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets page count
    /// </summary>
    public int PageCount { get; set; }
}
