namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents an grouped page types
/// </summary>
public enum GroupedPageType
{
    /// <summary>
    /// Root page
    /// </summary>
    RootPage = 0,

    /// <summary>
    /// Grouped page
    /// </summary>
    GroupedPage = 5,

    /// <summary>
    /// Tag page
    /// </summary>
    TagPage = 10
}
