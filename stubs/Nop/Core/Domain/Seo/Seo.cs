// Stand-in for nopCommerce 4.90 (served by no package registry): URL records (slugs) and SEO settings.
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Seo;

public interface ISlugSupported
{
}

public class UrlRecord : BaseEntity
{
    public int EntityId { get; set; }
    public string EntityName { get; set; }
    public string Slug { get; set; }
    public bool IsActive { get; set; }
    public int LanguageId { get; set; }
}

public class SeoSettings : ISettings
{
    public bool MicrodataEnabled { get; set; } = true;
    public bool OpenGraphMetaTags { get; set; }
    public bool TwitterMetaTags { get; set; }
}
