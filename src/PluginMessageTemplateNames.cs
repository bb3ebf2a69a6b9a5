namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Represents the names of the message templates of the plugin
/// </summary>
public static class PluginMessageTemplateNames
{
    public const string ContentNotFound = "CMSManager.ContentNotFound";
}
