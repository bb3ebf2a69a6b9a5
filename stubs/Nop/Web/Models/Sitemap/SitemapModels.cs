// Stand-in for nopCommerce 4.90 (served by no package registry): sitemap models and the sitemap.xml event.
namespace Nop.Web.Models.Sitemap;

public enum UpdateFrequency
{
    Always,
    Hourly,
    Daily,
    Weekly,
    Monthly,
    Yearly,
    Never
}

public class SitemapUrlModel
{
    public SitemapUrlModel(string location, IList<string> alternateLocations, UpdateFrequency frequency, DateTime updatedOn)
    {
        Location = location;
        AlternateLocations = alternateLocations ?? new List<string>();
        UpdateFrequency = frequency;
        UpdatedOn = updatedOn;
    }

    public string Location { get; set; }
    public IList<string> AlternateLocations { get; set; }
    public UpdateFrequency UpdateFrequency { get; set; }
    public DateTime UpdatedOn { get; set; }
}

public class SitemapCreatedEvent
{
    public SitemapCreatedEvent(IList<SitemapUrlModel> sitemapUrls) => SitemapUrls = sitemapUrls;

    public IList<SitemapUrlModel> SitemapUrls { get; }
}

public record SitemapModel : Nop.Web.Framework.Models.BaseNopModel
{
    public SitemapPageModel PageModel { get; set; } = new();
}

public record SitemapPageModel : Nop.Web.Framework.UI.Paging.BasePageableModel;
