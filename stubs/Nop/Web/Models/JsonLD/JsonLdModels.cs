// Stand-in for nopCommerce 4.90 (served by no package registry): JSON-LD breadcrumb models.
using Newtonsoft.Json;
using Nop.Web.Framework.Models;

namespace Nop.Web.Models.JsonLD;

public record JsonLdBreadcrumbListModel : BaseNopModel
{
    [JsonProperty("@context", Order = 1)] public string Context => "https://schema.org";
    [JsonProperty("@type", Order = 2)] public string Type => "BreadcrumbList";
    [JsonProperty("itemListElement", Order = 3)] public IList<JsonLdBreadcrumbListItemModel> ItemListElement { get; set; } = new List<JsonLdBreadcrumbListItemModel>();
}

public record JsonLdBreadcrumbListItemModel : BaseNopModel
{
    [JsonProperty("@type", Order = 1)] public string Type => "ListItem";
    [JsonProperty("position", Order = 2)] public int Position { get; set; }
    [JsonProperty("item", Order = 3)] public JsonLdBreadcrumbItemModel Item { get; set; }
}

public record JsonLdBreadcrumbItemModel : BaseNopModel
{
    [JsonProperty("@id")] public string Id { get; set; }
    [JsonProperty("name")] public string Name { get; set; }
}
