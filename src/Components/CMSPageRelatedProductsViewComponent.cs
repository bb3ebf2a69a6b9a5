/*
 * Renders a storefront block of products related to a CMS page, or empty content when there is
 * nothing to show. InvokeAsync checks the page id and plugin settings, then fetches the page's
 * related products through the page processing service. It turns them into overview models with
 * prices and pictures and hands the list to a Default view whose path is resolved against the
 * theme. Settings are read on each call, except the debug flag, which is captured once in the
 * constructor.
 */
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Helpers;
using Nop.Services.Messages;
using Nop.Services.Seo;
using Nop.Web.Factories;
using Microsoft.AspNetCore.Mvc;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Web.Framework.Components;
using System.Collections.Generic;
using Nop.Web.Models.Catalog;
using System.Linq;

namespace MelveVo.Plugin.Misc.CMSManager.Components
{
    [ViewComponent(Name = "CMSPageRelatedProducts")]
    public class CMSPageRelatedProductsViewComponent : NopViewComponent
    {
        #region Fields

        private readonly IProductModelFactory _productModelFactory;
        private readonly IPageProcessingService _pageProcessingService;
        private readonly CMSManagerSettings _cmsManagerSettings;
        private readonly AllaVex _allaVex;
        private readonly bool _showDebugInfo;

        #endregion

        #region Ctor

        public CMSPageRelatedProductsViewComponent(
            IProductModelFactory productModelFactory,
            IPageProcessingService pageProcessingService,
            CMSManagerSettings cmsManagerSettings,
            AllaVex allaVex)
        {
            _productModelFactory = productModelFactory;
            _pageProcessingService = pageProcessingService;
            _cmsManagerSettings = cmsManagerSettings;
            // The debug flag is copied once at construction, so a settings change takes effect
            // only for component instances created after it.
            _showDebugInfo = _cmsManagerSettings.showDebugInfo;
            _allaVex = allaVex;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Writes through _allaVex only when the debug flag was on at construction time.
        /// </summary>
        private async Task Log(string message)
        {
            if (_showDebugInfo)
                await _allaVex.LogMessageAsync(message);
        }

        #endregion

        #region Methods

        public async Task<IViewComponentResult> InvokeAsync(int pageId)
        {
            // A page id of 0 yields empty content, so nothing is rendered and no lookup is made.
            if (pageId == 0)
                return Content("");

            if (!_cmsManagerSettings.Enabled)
                return Content("");

            // ProductDetailsPageSize only acts as an on/off switch here: zero or a negative value
            // hides the block, and its value does not limit how many products are shown.
            if (_cmsManagerSettings.ProductDetailsPageSize <= 0)
                return Content("");

            IList<Product> relatedProducts = await _pageProcessingService.GetRelatedProductsByPageIdAsync(pageId);

            // An empty result returns empty content rather than rendering the view with no items.
            if (!relatedProducts.Any())
                return Content("");

            // Price and picture models are prepared so the view can show both for each product.
            IEnumerable<ProductOverviewModel> productModels = await _productModelFactory.PrepareProductOverviewModelsAsync(
                products: relatedProducts,
                preparePriceModel: true,
                preparePictureModel: true);

            List<ProductOverviewModel> model = productModels.ToList();

            // The view is looked up under Components/CMSPageRelatedProductsViewComponent/Default
            // through the theme-aware helper.
            string viewPath = await ResolveViewPathHelper.GetThemesPathAsync($"Components/{nameof(CMSPageRelatedProductsViewComponent)}/Default");

            return View(viewPath, model);
        }

        #endregion
    }
}
