// Stand-in for nopCommerce 4.90 (served by no package registry): plugins and their descriptors (plugin.json).
using Newtonsoft.Json;

namespace Nop.Services.Plugins;

/// <summary>
/// Reads only these plugin.json keys; nopCommerce's descriptor also has DependsOn, LimitedToStores
/// and LimitedToCustomerRoles, which are dropped here.
/// </summary>
public class PluginDescriptor
{
    [JsonProperty(nameof(Group))] public string Group { get; set; }
    [JsonProperty(nameof(FriendlyName))] public string FriendlyName { get; set; }
    [JsonProperty(nameof(SystemName))] public string SystemName { get; set; }
    [JsonProperty(nameof(Version))] public string Version { get; set; }
    [JsonProperty(nameof(SupportedVersions))] public IList<string> SupportedVersions { get; set; } = new List<string>();
    [JsonProperty(nameof(Author))] public string Author { get; set; }
    [JsonProperty(nameof(DisplayOrder))] public int DisplayOrder { get; set; }
    [JsonProperty(nameof(FileName))] public string FileName { get; set; }
    [JsonProperty(nameof(Description))] public string Description { get; set; }
    [JsonIgnore] public Type PluginType { get; set; }
    [JsonIgnore] public bool Installed { get; set; }
}

public interface IPlugin
{
    PluginDescriptor PluginDescriptor { get; set; }
    string GetConfigurationPageUrl();
    Task InstallAsync();
    Task UninstallAsync();
    Task UpdateAsync(string currentVersion, string targetVersion);
}

/// <summary>Base plugin: the host runs the migrations; these hooks do the plugin's own part.</summary>
public abstract class BasePlugin : IPlugin
{
    public virtual PluginDescriptor PluginDescriptor { get; set; }

    public virtual string GetConfigurationPageUrl() => null;

    public virtual Task InstallAsync() => Task.CompletedTask;

    public virtual Task UninstallAsync() => Task.CompletedTask;

    public virtual Task UpdateAsync(string currentVersion, string targetVersion) => Task.CompletedTask;
}
