namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Represents plugin helpers
/// </summary>
public static class PluginHelpers
{
    /// <summary>
    /// Gets the current date and time as a part of a file name
    /// </summary>
    public static string GetDateNotation() => DateTime.Now.ToString("yyyyMMdd_HHmmss");
}
