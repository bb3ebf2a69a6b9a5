namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents the cached pages of the home page widget
/// </summary>
public class HomePagePagesCacheModel
{
    public List<PageOverviewModel> Pages { get; set; } = new();

    public int TotalCount { get; set; }
}
