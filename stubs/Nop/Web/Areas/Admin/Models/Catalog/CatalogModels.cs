// Stand-in for nopCommerce 4.90 (served by no package registry): admin catalog models the plugin receives.
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog;

public record ProductModel : BaseNopEntityModel
{
    public string Name { get; set; }
}

public record CategoryModel : BaseNopEntityModel
{
    public string Name { get; set; }
}

public record ManufacturerModel : BaseNopEntityModel
{
    public string Name { get; set; }
}

public record AddProductToCategorySearchModel : BaseSearchModel
{
    public string SearchProductName { get; set; }
}

public record AddProductToCategoryModel : BaseNopModel
{
    public int CategoryId { get; set; }
    public IList<int> SelectedProductIds { get; set; } = new List<int>();
}
