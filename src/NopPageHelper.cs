namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Represents page helpers
/// </summary>
public static class NopPageHelper
{
    /// <summary>
    /// Default meta text of the sample pages
    /// </summary>
    public const string DEFAULT_TEXT = "CMS Manager sample page";
}
