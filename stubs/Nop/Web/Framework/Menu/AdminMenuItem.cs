// Stand-in for nopCommerce 4.90 (served by no package registry): admin menu item.
namespace Nop.Web.Framework.Menu;

public class AdminMenuItem
{
    public string SystemName { get; set; }
    public string Title { get; set; }
    public string Url { get; set; }
    public string IconClass { get; set; }
    public bool Visible { get; set; }
    public IList<AdminMenuItem> ChildNodes { get; set; } = new List<AdminMenuItem>();
}

public static class StandardMenuSystemNames
{
    public const string Plugins = "Plugins";
}
