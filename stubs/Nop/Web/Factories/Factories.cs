// Stand-in for nopCommerce 4.90 (served by no package registry): public model factories the plugin calls.
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Web.Framework.Themes;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Common;
using Nop.Web.Models.Media;

namespace Nop.Web.Factories;

public interface IProductModelFactory
{
    Task<IEnumerable<ProductOverviewModel>> PrepareProductOverviewModelsAsync(IEnumerable<Product> products,
        bool preparePriceModel = true, bool preparePictureModel = true, int? productThumbPictureSize = null);
}

public interface ICommonModelFactory
{
    Task<LogoModel> PrepareLogoModelAsync();
}

public class ProductModelFactory : IProductModelFactory
{
    private readonly ILocalizationService _localizationService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IPictureService _pictureService;
    private readonly IRepository<ProductPicture> _productPictureRepository;

    public ProductModelFactory(ILocalizationService localizationService, IUrlRecordService urlRecordService,
        IPictureService pictureService, IRepository<ProductPicture> productPictureRepository)
    {
        _localizationService = localizationService;
        _urlRecordService = urlRecordService;
        _pictureService = pictureService;
        _productPictureRepository = productPictureRepository;
    }

    public async Task<IEnumerable<ProductOverviewModel>> PrepareProductOverviewModelsAsync(IEnumerable<Product> products,
        bool preparePriceModel = true, bool preparePictureModel = true, int? productThumbPictureSize = null)
    {
        ArgumentNullException.ThrowIfNull(products);
        var models = new List<ProductOverviewModel>();
        foreach (var product in products)
        {
            var name = await _localizationService.GetLocalizedAsync(product, p => p.Name);
            var model = new ProductOverviewModel
            {
                Id = product.Id,
                Name = name,
                ShortDescription = await _localizationService.GetLocalizedAsync(product, p => p.ShortDescription),
                SeName = await _urlRecordService.GetSeNameAsync(product)
            };
            // The price is the product's raw Price formatted with N2 in the current culture, with
            // no currency, tax, discount or price formatter applied as nopCommerce's factory does.
            if (preparePriceModel)
            {
                model.ProductPrice.PriceValue = product.Price;
                model.ProductPrice.Price = product.Price.ToString("N2");
            }
            if (preparePictureModel)
            {
                var pictureId = _productPictureRepository.Table.Where(pp => pp.ProductId == product.Id)
                    .OrderBy(pp => pp.DisplayOrder).Select(pp => pp.PictureId).FirstOrDefault();
                var picture = await _pictureService.GetPictureByIdAsync(pictureId);
                model.PictureModels.Add(new PictureModel
                {
                    ImageUrl = (await _pictureService.GetPictureUrlAsync(picture, productThumbPictureSize ?? 415)).Url,
                    FullSizeImageUrl = (await _pictureService.GetPictureUrlAsync(picture)).Url,
                    Title = name,
                    AlternateText = name
                });
            }
            models.Add(model);
        }
        return models;
    }
}

public class CommonModelFactory : ICommonModelFactory
{
    private readonly IStoreContext _storeContext;
    private readonly IWebHelper _webHelper;
    private readonly IThemeContext _themeContext;
    private readonly ILocalizationService _localizationService;

    public CommonModelFactory(IStoreContext storeContext, IWebHelper webHelper, IThemeContext themeContext, ILocalizationService localizationService)
    {
        _storeContext = storeContext;
        _webHelper = webHelper;
        _themeContext = themeContext;
        _localizationService = localizationService;
    }

    public async Task<LogoModel> PrepareLogoModelAsync()
    {
        var store = await _storeContext.GetCurrentStoreAsync();
        // The logo is always the theme's logo.png path here; nopCommerce first uses the logo
        // picture set in store information settings and falls back to this path only when none is
        // set.
        return new LogoModel
        {
            StoreName = await _localizationService.GetLocalizedAsync(store, s => s.Name),
            LogoPath = $"{_webHelper.GetStoreLocation()}Themes/{await _themeContext.GetWorkingThemeNameAsync()}/Content/images/logo.png"
        };
    }
}
