/*
 * Renders a tag list for CMS pages that shows the most used tags in name order. InvokeAsync first
 * checks the settings, then builds a cache key from the current store and the customer's role ids.
 * On a cache miss it loads the store's page tags, keeps the NumberOfTags with the highest
 * PageCount, and adds them to a PageTagListModel in alphabetical order. The cached model is shared
 * by every request with the same store and role set, and pageId only appears in debug messages. An
 * empty tag list yields empty content instead of the view.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Stores;
using Nop.Services.Customers;
using Nop.Web.Framework.Components;

namespace MelveVo.Plugin.Misc.CMSManager.Components
{
    [ViewComponent(Name = "CMSPageTags")]
    public class CMSPageTagsViewComponent : NopViewComponent
    {
        #region Fields

        private readonly IPageService _pageService;
        private readonly ICustomerService _customerService;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly CMSManagerSettings _cmsManagerSettings;
        private readonly AllaVex _allaVex;
        private readonly bool _showDebugInfo;

        #endregion

        #region Ctor

        public CMSPageTagsViewComponent(
            IPageService pageService, 
            ICustomerService customerService,
            IStoreContext storeContext, 
            IWorkContext workContext,
            IStaticCacheManager staticCacheManager, 
            CMSManagerSettings cmsManagerSettings,
            AllaVex allaVex
            )
        {
            _pageService = pageService;
            _customerService = customerService;
            _storeContext = storeContext;
            _workContext = workContext;
            _staticCacheManager = staticCacheManager;
            _cmsManagerSettings = cmsManagerSettings;
            _showDebugInfo = _cmsManagerSettings.showDebugInfo;
            _allaVex = allaVex;
        }

        #endregion

        #region Utilities

        private async Task Log(string message)
        {
            if (_showDebugInfo)
                await _allaVex.LogMessageAsync(message);
        }

        #endregion

        #region Methods

        public async Task<IViewComponentResult> InvokeAsync(int pageId)
        {
            // The block is hidden when the plugin is disabled or when the tag count is zero or
            // negative.
            if (!_cmsManagerSettings.Enabled || _cmsManagerSettings.NumberOfTags <= 0)
                return Content("");

            if (_showDebugInfo)
                await Log($"Vendors.pageModel.NumberOfTags != 0, Page {pageId}");

            var customer = await _workContext.GetCurrentCustomerAsync();
            var store = await _storeContext.GetCurrentStoreAsync();
            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);
            // The key combines PageTagStoreKey with the store id and role ids, so customers with
            // the same roles in one store reuse one cached model.
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageTagStoreKey,
            store.Id, customerRoleIds);

            // The factory runs only when the key is not already cached, and its result is stored
            // under that key.
            var cachedModel = await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var model = new PageTagListModel();
                // Tags are ranked by page count before they are cut. For example, with
                // NumberOfTags = 3 and counts a:5, b:9, c:1, d:7, the tags b, d and a are kept and
                // c is dropped.
                var tags = (await _pageService.GetAllPageTagsAsync(store.Id, customer))
                .OrderByDescending(x => x.PageCount).Take(_cmsManagerSettings.NumberOfTags).ToList();

                // After the top tags are chosen by count, they are re-sorted by name for display,
                // so the example above becomes a, b, d.
                foreach (PageTag tag in tags.OrderBy(x => x.Name).ToList())
                {
                    model.Tags.Add(new PageTagModel()
                    {
                        Name = tag.Name,
                        PageCount = tag.PageCount
                    });
                }
                return model;
            });

            if (_showDebugInfo)
                await Log($"Vendors.pageModel.NumberOfTags != 0, Page {pageId}, Tags.Count = {cachedModel.Tags.Count()}");

            // A store with no tags yields empty content instead of an empty list view.
            if (!cachedModel.Tags.Any())
                return Content("");

            // The view is looked up under Components/CMSPageTagsViewComponent/Default through the
            // theme-aware helper.
            string viewPath = await ResolveViewPathHelper.GetThemesPathAsync($"Components/{nameof(CMSPageTagsViewComponent)}/Default");

            return View(viewPath, cachedModel);

            #endregion
        }
    }
}
