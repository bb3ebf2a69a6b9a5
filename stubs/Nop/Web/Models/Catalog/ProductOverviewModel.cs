// Stand-in for nopCommerce 4.90 (served by no package registry): product overview model.
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;

namespace Nop.Web.Models.Catalog;

/// <summary>
/// Holds few of the real ProductOverviewModel's many properties.
/// </summary>
public record ProductOverviewModel : BaseNopEntityModel
{
    public string Name { get; set; }
    public string ShortDescription { get; set; }
    public string SeName { get; set; }
    public ProductPriceModel ProductPrice { get; set; } = new();
    public IList<PictureModel> PictureModels { get; set; } = new List<PictureModel>();

    public record ProductPriceModel : BaseNopModel
    {
        public string Price { get; set; }
        public decimal? PriceValue { get; set; }
    }
}

public record ProductDetailsModel : BaseNopEntityModel
{
    public string Name { get; set; }
}
