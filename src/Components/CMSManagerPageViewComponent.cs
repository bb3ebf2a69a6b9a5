/*
 * Renders plugin-managed CMS pages into storefront widget zones, choosing one of three outputs by
 * zone name: a paged list on the home page, a full list in the HTML sitemap, or pages related to
 * the product being viewed. Each path first checks its plugin setting, then resolves the current
 * customer, store, customer roles and working language. These values form the cache key and the
 * query filter. Models are built through the page factory only on a cache miss, and an empty
 * result renders nothing instead of a view.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Factories;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Framework.Components;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace  MelveVo.Plugin.Misc.CMSManager.Components
{
    /// <summary>
    /// The name given here is the one storefront code uses to invoke this component for a widget
    /// zone.
    /// </summary>
    [ViewComponent(Name = "CMSManagerPage")]
    public class CMSManagerPageViewComponent : NopViewComponent
    {
        private readonly IPageDetailsModelFactory _pageDetailsModelFactory;
        private readonly ICustomerService _customerService;
        private readonly IPageService _pageService;
        private readonly IPageProcessingService _pageProcessingService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ILocalizationService _localizationService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly CMSManagerSettings _cmsManagerSettings;
        /// <summary>
        /// Used only through LogDebug, which forwards debug messages to its LogMessageAsync.
        /// </summary>
        private readonly AllaVex _AllaVex;
        /// <summary>
        /// Copied from settings once in the constructor, so the debug flag holds for the lifetime
        /// of this component instance.
        /// </summary>
        private bool showDebug;
        #region ctor

        public CMSManagerPageViewComponent(
            IPageDetailsModelFactory pageDetailsModelFactory,
            ICustomerService customerService,
            IPageService pageService,
            IPageProcessingService pageProcessingService,
            IWorkContext workContext,
            IStoreContext storeContext,
            ILocalizationService localizationService,
            IUrlRecordService urlRecordService,
            IStaticCacheManager staticCacheManager,
            CMSManagerSettings cmsManagerSettings,
            AllaVex allaVex)
        {
            _pageDetailsModelFactory = pageDetailsModelFactory;
            _customerService = customerService;
            _pageService = pageService;
            _pageProcessingService = pageProcessingService;
            _workContext = workContext;
            _storeContext = storeContext;
            _localizationService = localizationService;
            _urlRecordService = urlRecordService;
            _staticCacheManager = staticCacheManager;
            _cmsManagerSettings = cmsManagerSettings;
            showDebug = _cmsManagerSettings.showDebugInfo;
            _AllaVex = allaVex;
        }

        /// <summary>
        /// Does nothing when debug is off, so callers may call it unconditionally.
        /// </summary>
        private async Task LogDebug(string message) { if (showDebug) await _AllaVex.LogMessageAsync(message); }

        #endregion
        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <param name="widgetZone">Widget zone</param>
        /// <param name="additionalData">Additional data</param>
        /// <returns>View component result</returns>
        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
        {
            // An empty Content result renders nothing, so a disabled plugin leaves every zone
            // blank.
            if (!_cmsManagerSettings.Enabled)
                return Content("");

            if (string.IsNullOrWhiteSpace(widgetZone))
                return Content("");

            if (showDebug)
                await LogDebug("Zona wywolania:" + widgetZone);

            // Any zone other than the two named ones goes to the related-pages path, which renders
            // only when the data is a product details model.
            switch (widgetZone)
            {
                case "home_page_bottom":
                    return await GetHomePageModelAsync();

                case "content_after":
                    return await GetSitemapPagesModelAsync(additionalData);

                default:
                    return await GetRelatedPagesModelAsync(additionalData);
            }
        }
        private async Task<IViewComponentResult> GetHomePageModelAsync()
        {

            // Home-page output has its own switch, separate from the global Enabled flag.
            if (!_cmsManagerSettings.EnablePagesOnHomePage)
                return Content("");

            //prepare filter
            var customer = await _workContext.GetCurrentCustomerAsync();
            var store = await _storeContext.GetCurrentStoreAsync();
            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            var pageNumber = 1;
            // A non-positive setting falls back to 4, so a value of 0 gives 4 items and a value of
            // 6 gives 6.
            var pageSize = _cmsManagerSettings.HomePageCMSPagesPerPage > 0 ? _cmsManagerSettings.HomePageCMSPagesPerPage : 4;

            //try to get from cached items
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.HomePageModelKey,
                store.Id, customerRoleIds, (await _workContext.GetWorkingLanguageAsync()).Id, pageSize, pageNumber);

            // The factory runs only on a cache miss. The key covers store, roles, language, size
            // and page number, so customers with different roles or languages do not share a
            // cached list.
            var cacheModel = await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                async Task<HomePagePagesCacheModel> getFromSourceAsync()
                {
                    // The service takes a zero-based index, so page number 1 becomes index 0.
                    // Results come newest-published first.
                    var pages = await _pageProcessingService.GetPagesDisplayedOnHomePageAsync(
                        storeId: store.Id,
                        customer: customer,
                        pageIndex: pageNumber - 1,
                        pageSize: pageSize,
                        PageSortingEnum.PublishedDesc);

                    if (!pages.Any())
                        return new();

                    var cacheModel = new HomePagePagesCacheModel();

                    //prepare models
                    cacheModel.Pages = (await _pageDetailsModelFactory.PreparePageOverviewModelsAsync(pages)).ToList();
                    // The total across all pages is kept alongside the current slice, so the pager
                    // can be rebuilt from the cache without a new query.
                    cacheModel.TotalCount = pages.TotalCount;
                    return cacheModel;
                }

                return await getFromSourceAsync();
            });

            if (!cacheModel.Pages.Any())
                return Content("");

            // A fresh filtering model is created. The two checks below fill in size and page only
            // when its defaults are not positive.
            var model = new PagePagingFilteringModel();

            if (model.PageSize <= 0)
                model.PageSize = pageSize;
            if (model.PageNumber <= 0)
                model.PageNumber = 1;

            // Wraps the cached slice with the stored total. For example, a total of 10 with size 4
            // lets the pager compute 3 pages.
            model.LoadPagedList(
                new PagedList<PageOverviewModel>(cacheModel.Pages, pageNumber - 1, pageSize, cacheModel.TotalCount));

            ViewBag.PagingFilteringContext = model;
            // The view path is resolved through the theme helper, so a theme can supply its own
            // template.
            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Views/CMSManager/Public/Components/Pages/Default.cshtml");

            return View<List<PageOverviewModel>>(viewPath, cacheModel.Pages);
        }
        private async Task<IViewComponentResult> GetRelatedPagesModelAsync(object additionalData)
        {
            // A widget zone can pass any object, and only product details carry the product id
            // this path needs.
            if (additionalData is not Nop.Web.Models.Catalog.ProductDetailsModel model)
            {
                return Content("");
            }

            var productId = model.Id;

            // DEBUG LOG //
            if (showDebug)
                await LogDebug($"productId:{productId}");

            if (productId == 0)
                return Content("");

            // Only the sign of this setting is checked here. The related list is not cut to that
            // size in this method.
            if (_cmsManagerSettings.ProductPagePagesPerPage <= 0)
                return Content("");


            //prepare filter
            var customer = await _workContext.GetCurrentCustomerAsync();
            var store = await _storeContext.GetCurrentStoreAsync();
            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            //try to get from cached items
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ProductPageModelKey,
                productId, store.Id, customerRoleIds, (await _workContext.GetWorkingLanguageAsync()).Id);

            var models = await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                async Task<List<PageOverviewModel>> getFromSourceAsync()
                {
                    var pages = await _pageProcessingService
                        .GetRelatedPagesByProductIdAsync(productId, store.Id, customer);

                    // An empty list is returned rather than null, so the Count and Any calls below
                    // work, and products without related pages also get a cached entry.
                    return pages.Any()
                        ? (await _pageDetailsModelFactory
                            .PreparePageOverviewModelsAsync(pages)).ToList()
                        : new();
                }

                return await getFromSourceAsync();
            });

            // DEBUG LOG //
            if (showDebug)
                await LogDebug($"pages rozmiar: {models.Count()}");

            if (!models.Any())
                return Content("");


            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Views/CMSManager/Public/Components/Pages/ProductRelated.cshtml");
            return View(viewPath, models.ToList());
        }

        private async Task<IViewComponentResult> GetSitemapPagesModelAsync(object additionalData)
        {
            if (!_cmsManagerSettings.IncludeInHtmlSitemap)
                return Content("");

            // pomijaj stronicowanie sitemapy
            if (additionalData is Nop.Web.Models.Sitemap.SitemapModel sitemapModel
                && sitemapModel.PageModel.PageNumber > 1)
            {
                return Content("");
            }

            var customer = await _workContext.GetCurrentCustomerAsync();
            var store = await _storeContext.GetCurrentStoreAsync();
            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            // brak pageSize — sitemapa zawsze pokazuje wszystkie strony
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(
                ModelCacheEventConsumer.SitemapPagesKey,
                store.Id,
                customerRoleIds,
                (await _workContext.GetWorkingLanguageAsync()).Id);

            var models = await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                // dla sitemapy potrzebujemy surowych encji do SEO URL,
                // wiec nie uzywamy PagePagingFilteringModel.
                var allPages = await _pageService.GetAllPagesAsync(
                    "", 0, 0, 0, 0, 0, 0, 0, int.MaxValue - 1,
                    store.Id,
                    customer,
                    false);

                // Sorts by display order, then name. For example, two pages with order 1 named B
                // and A come out as A, B.
                var pages = allPages
                    .Where(page => page.IncludeInSitemap)
                    .OrderBy(page => page.DisplayOrder)
                    .ThenBy(page => page.Name)
                    .ToList();

                var result = new List<SitemapPageItemModel>();

                foreach (var page in pages)
                {
                    var seName = await _pageProcessingService
                        .GetPageUrlPathAsync(page, store.Id, customer);

                    // Pages with no URL path are skipped, so the sitemap holds no entry without a
                    // link.
                    if (string.IsNullOrEmpty(seName))
                        continue;

                    result.Add(new SitemapPageItemModel
                    {
                        Name = await _localizationService.GetLocalizedAsync(page, x => x.Name),
                        SeName = seName
                    });
                }

                return result;
            });

            // DEBUG LOG //
            if (showDebug)
                await LogDebug($"sitemap pages count: {models.Count}");

            if (!models.Any())
                return Content("");

            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Views/CMSManager/Public/Components/Pages/SitemapPages.cshtml");
            return View(viewPath, models);
        }
    }
}
