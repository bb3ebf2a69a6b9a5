/*
 * Builds the page tree navigation menu for a CMS page in the public store. InvokeAsync turns the
 * requested page into a grouped page, using the default page group for the store and customer when
 * it is a simple page. It reads that group's breadcrumb from cache to choose the tree root, then
 * gets or builds a cached navigation model keyed by root, store, customer roles and language.
 * Finally it sets the current page on a copy of the model, marks the active branch, logs a tree
 * dump when debugging is on, and renders the theme-resolved view.
 */
using MelveVo.Plugin.Misc.CMSManager;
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
using Nop.Web.Framework.Components;
using System.Text;

namespace MelveVo.Plugin.Misc.CMSManager.Components;

/// <summary>
/// Represents the view component to display page navigation in public store
/// </summary>
[ViewComponent(Name = "CMSPageTreeNavigation")]
public class CMSPageTreeNavigationViewComponent : NopViewComponent
{
    #region Fields

    private readonly IPageDetailsModelFactory _pageDetailsModelFactory;
    private readonly ICustomerService _customerService;
    private readonly IPageService _pageService;
    private readonly IPageProcessingService _pageProcessingService;
    private readonly IWorkContext _workContext;
    private readonly IStoreContext _storeContext;
    private readonly IStaticCacheManager _staticCacheManager;
    private readonly CMSManagerSettings _cmsManagerSettings;
    private readonly AllaVex _logger;
    /// <summary>
    /// Copied once from settings in the constructor, so it gates every debug log for this instance.
    /// </summary>
    private bool _showDebugInfo;

    #endregion

    #region Ctor

    public CMSPageTreeNavigationViewComponent(
        IPageDetailsModelFactory pageDetailsModelFactory,
        ICustomerService customerService,
        IPageService pageService,
        IPageProcessingService pageProcessingService,
        IWorkContext workContext,
        IStoreContext storeContext,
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
        _staticCacheManager = staticCacheManager;
        _cmsManagerSettings = cmsManagerSettings;
        _showDebugInfo = _cmsManagerSettings.showDebugInfo;
        _logger = allaVex;
    }

    #endregion

    #region Methods

    /// <summary>
    /// To Log
    /// </summary>
    private async Task LogAsync(string message)
    {
        // Callers also test the flag before calling, which skips building log strings when
        // debugging is off.
        if (_showDebugInfo)
            await _logger.LogMessageAsync(message);
    }

    /// <summary>
    /// Searches depth first and returns true once the id is found, marking the match and every
    /// ancestor on its path as active. For a chain 1 &gt; 2 &gt; 3 and id 3, item 3 is marked, then
    /// 2, then 1. An empty list, id 0 or an id not in the tree marks nothing and returns false.
    /// </summary>
    private bool MarkActivePath(int id, IList<PageNavigationItemModel> items)
    {
        foreach (var item in items)
        {
            // Children are searched before the item's own id, and the search stops after the first
            // branch that matches.
            if (MarkActivePath(id, item.SubNavigationItems))
            {
                item.IsActive = true;
                return true;
            }

            if (item.Id == id)
            {
                item.IsActive = true;
                return true;
            }
        }
        return false;
    }

    private void AppendNavigationItemDebugInfo(PageNavigationItemModel model, int level, StringBuilder sb)
    {
        // The level is raised before indenting, so top-level items passed level 1 get two spaces
        // and each deeper level adds one more.
        level++;
        sb.AppendLine($"{new string(' ', level)}Id: {model.Id} Name: {model.Name} SC: {model.SubNavigationItems.Count} Is Active: {model.IsActive} NOP: {model.NumberOfPages}");
        foreach (var item in model.SubNavigationItems)
        {
            AppendNavigationItemDebugInfo(item, level, sb);
        }
    }

    /// <summary>
    /// Invoke view component
    /// </summary>
    /// <param name="pageId">Page identifier</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(int pageId)
    {
        // When the plugin is disabled, the component renders empty content.
        if (!_cmsManagerSettings.Enabled)
            return Content("");


        // A missing page leaves rootId and defaultPageGroupId at 0, so the tree is built from root
        // 0 with nothing marked active.
        var page = await _pageService.GetPageByIdAsync(pageId);

        if (_showDebugInfo)
            await LogAsync($"Invoke page tree navigation  the page Id = {pageId} Name: {page?.Name}");

        var rootId = 0;
        var rootName = "";
        var defaultPageGroupId = 0;
        var customer = await _workContext.GetCurrentCustomerAsync();
        var store = await _storeContext.GetCurrentStoreAsync();
        var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);

        if (page != null)
        {
            var pageGroup = page;
            if (page.PageType == PageType.SimplePage)
            {
                // A result of 0 means the simple page has no group in this store for this
                // customer, so nothing is rendered.
                defaultPageGroupId = await _pageProcessingService.GetDefaultPageGroupAsync(page, store.Id, customer);

                if (defaultPageGroupId == 0)
                    return Content("");

                pageGroup = await _pageService.GetPageByIdAsync(defaultPageGroupId);

                if (pageGroup == null)
                    return Content("");
            }
            else
                defaultPageGroupId = page.Id;    


            if (_showDebugInfo)
                await LogAsync($"Invoke page tree navigation for pageId =  {pageId}  {page?.Name}, default tree page Id: {pageGroup?.Id}");

            var cacheParentsKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ParentGroupedPagesKey, pageGroup, store.Id, customerRoleIds);

            var parentPages = await _staticCacheManager.GetAsync(cacheParentsKey, async () => await _pageProcessingService.GetPageBreadCrumbAsync(pageGroup));

            if (!parentPages.Any())
                return Content("");

            // The first breadcrumb entry is the top of the branch. It becomes the root only when
            // it has a personal tree; otherwise root 0 selects the shared tree.
            rootId = parentPages[0].Id;
            if (!parentPages[0].HasPersonalTree)
            {
                rootId = 0;
            }

            // Used only in the debug dump.
            rootName = parentPages[0].Name;
        }

        //check cache root pageId - default 0
        var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.CategoryTreeKey,
                                rootId, store.Id,
                                customerRoleIds, (await _workContext.GetWorkingLanguageAsync()).Id);

        // Runs only on a cache miss. It loads grouped pages for the store and customer, and the
        // factory builds the items under rootId.
        async Task<PageNavigationMenuModel> getPageTreeNavigationModelAsync()
        {
            var navigationModel = new PageNavigationMenuModel();

            var pages = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0, 0, int.MaxValue - 1, store.Id, customer, false);

            var navigationItems = await _pageDetailsModelFactory
                .PreparePageNavigationItemModelAsync(rootId, new List<PageNavigationItemModel>(), pages);

            navigationModel.NavigationItems = navigationItems;

            return navigationModel;
        }
        // The key includes the working language, so each language caches its own tree.
        var model = await _staticCacheManager.GetAsync(cacheKey, getPageTreeNavigationModelAsync);

        // Reset the model so when coming from a cached object it doesn't keep values
        var navModel = model with { };

        // This is the requested page id, while the active path below follows the group id.
        navModel.CurrentPageId = pageId;

        MarkActivePath(defaultPageGroupId, navModel.NavigationItems);

        if (_showDebugInfo)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"First sub Id: {rootId} {rootName}");
            foreach (var item in navModel.NavigationItems)
            {
                AppendNavigationItemDebugInfo(item, 1, sb);
            }
            await LogAsync($@"{sb}");
        }
        // The view path is resolved through the theme helper.
        return View($"{await ResolveViewPathHelper.GetThemesPathAsync("Pages/CMSPageTreeNavigation/Default.cshtml")}", navModel);
    }

    #endregion
}
