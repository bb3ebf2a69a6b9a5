using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Domain.Menus;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Menus;
using Nop.Services.Seo;
using Nop.Services.Stores;

namespace MelveVo.Plugin.Misc.CMSManager.Extensions;

/// <summary>
/// Menu service extensions
/// </summary>
public static class MenuServiceExtensions
{
    /// <summary>
    /// Gets top menu item for the specified store
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="storeId">Store Id</param>
    /// <returns>Top menu item</returns>
    public static async Task<MenuItem> GetTopMenuItemAsync(this IMenuService menuService, int storeId) =>
        await menuService.GetTopMenuItemBySeNameAsync(storeId, await EngineContext.Current
            .Resolve<IPageProcessingService>().GetRootSeNameAsync(0));

    /// <summary>
    /// Gets top menu item by the specified seName for the specified store
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="storeId">Store Id</param>
    /// <param name="rootSeName">Root seName</param>
    /// <returns>Top menu item</returns>
    public static async Task<MenuItem> GetTopMenuItemBySeNameAsync(this IMenuService menuService, int storeId, string rootSeName)
    {
        if (string.IsNullOrEmpty(rootSeName))
            return null;

        var routeValues = new { SeName = rootSeName };
        var menuurl = await GenerateRouteUrlAsync(storeId, "CMSPageDetails", routeValues);

        if (string.IsNullOrEmpty(menuurl))
            return null;

        //try to find existing destination
        return await menuService.FindMenuItemByUrlAsync(MenuType.Main, storeId, menuurl);
    }

    /// <summary>
    /// Gets page menu item
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="cmsPage">CMS page</param>
    /// <returns>Page menu item</returns>
    public static async Task<MenuItem> GetPageMenuItemAsync(this IMenuService menuService, CMSPage cmsPage)
    {
        //try to find existing destination
        var menuurl = await GeneratePageUrlAsync(cmsPage);

        if (!string.IsNullOrEmpty(menuurl))
        {
            var foundMenuItem = await menuService.FindMenuItemByUrlAsync(MenuType.Main, 0, menuurl);
            if (foundMenuItem is not null)
                return foundMenuItem;
        }

        var seName = await EngineContext.Current.Resolve<IUrlRecordService>().GetSeNameAsync(cmsPage);
        if (string.IsNullOrEmpty(seName))
            return null;

        //try to find existing destination
        return await menuService.FindMenuItemByUrlAsync(MenuType.Main, 0, $"/{seName}");
    }

    /// <summary>
    /// Generates the URL of a page
    /// </summary>
    /// <param name="page">CMS page</param>
    /// <returns>URL</returns>
    private static async Task<string> GeneratePageUrlAsync(CMSPage page)
    {
        var pageProcessingService = EngineContext.Current.Resolve<IPageProcessingService>();
        var storeContext = EngineContext.Current.Resolve<IStoreContext>();
        var workContext = EngineContext.Current.Resolve<IWorkContext>();
        var store = await storeContext.GetCurrentStoreAsync();
        var seName = await pageProcessingService.GetPageUrlPathAsync(page, store.Id, await workContext.GetCurrentCustomerAsync());

        return await GenerateRouteUrlAsync(0, "CMSPageDetails", new { SeName = seName });
    }

    /// <summary>
    /// Finds a menu item by URL in the first menu of the specified type
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="menuType">Type of menu</param>
    /// <param name="storeId">Store Id</param>
    /// <param name="menuurl">URL</param>
    /// <returns>Menu item</returns>
    private static async Task<MenuItem> FindMenuItemByUrlAsync(this IMenuService menuService, MenuType menuType, int storeId, string menuurl)
    {
        var mainMenu = (await menuService.GetAllMenusAsync(menuType, 0, false)).ElementAtOrDefault(0);
        if (mainMenu is null)
            return null;

        var menuItems = await menuService.GetAllMenuItemsAsync(mainMenu.Id, 0, storeId);
        return menuItems.FirstOrDefault(
            x => x.MenuItemType == MenuItemType.Url &&
                 !string.IsNullOrWhiteSpace(x.Url) &&
                 x.Url.EndsWith(menuurl, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Creates a page menu item
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="menuType">Type of menu</param>
    /// <param name="storeId">Store Id</param>
    /// <param name="menuurl">URL</param>
    /// <param name="title">Menu title</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    private static async Task CreateMenuItemAsync(this IMenuService menuService, MenuType menuType, int storeId, string menuurl, string title)
    {
        var mainMenu = (await menuService.GetAllMenusAsync(menuType, 0, false)).ElementAtOrDefault(0);
        if (mainMenu is null)
            return;

        //check whether menu item exists
        var menuItems = await menuService.GetAllMenuItemsAsync(mainMenu.Id, 0, storeId);
        var menuItem = menuItems.FirstOrDefault(
            x => x.MenuItemType == MenuItemType.Url &&
                 !string.IsNullOrWhiteSpace(x.Url) &&
                 x.Url.EndsWith(menuurl, StringComparison.InvariantCultureIgnoreCase));
        if (menuItem is not null)
            return;

        //create a menu item
        var mi = new MenuItem
        {
            MenuId = mainMenu.Id,
            MenuItemType = MenuItemType.Url,
            Title = title,
            Url = menuurl,
            Published = true
        };

        await menuService.InsertMenuItemAsync(mi);
    }

    /// <summary>
    /// Creates a top menu item
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="storeId">Store Id</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task CreateTopMenuItemAsync(this IMenuService menuService, int storeId)
    {
        var menuurl = await GenerateRouteUrlAsync(storeId, "CMSPageDetails", new { SeName = await EngineContext.Current.Resolve<IPageProcessingService>().GetRootSeNameAsync(0) });
        if (string.IsNullOrEmpty(menuurl))
            return;

        var title = await EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync("MelveVoCMSManager.Pages");

        await menuService.CreateMenuItemAsync(MenuType.Main, storeId, menuurl, title);
    }

    /// <summary>
    /// Creates a page menu item
    /// </summary>
    /// <param name="menuService">Menu service</param>
    /// <param name="page">Page</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task CreatePageMenuItemAsync(this IMenuService menuService, CMSPage page)
    {
        var menuItem = await menuService.GetPageMenuItemAsync(page);
        if (menuItem is not null)
            return;

        var locService = EngineContext.Current.Resolve<ILocalizationService>();
        var menuurl = await GeneratePageUrlAsync(page);
        if (string.IsNullOrEmpty(menuurl))
            return;

        var title = await locService.GetLocalizedAsync(page, c => c.Name);

        await menuService.CreateMenuItemAsync(MenuType.Main, 0, menuurl, title);
    }

    /// <summary>
    /// Generates a URL by routeName
    /// </summary>
    /// <param name="storeId">Store Id</param>
    /// <param name="routeName">parameter used to create URL</param>
    /// <param name="routeValues">route values used to select an appropriate action</param>
    /// <returns>Result of string</returns>
    private static async Task<string> GenerateRouteUrlAsync(int storeId = 0, string routeName = null, object routeValues = null)
    {
        var storeService = EngineContext.Current.Resolve<IStoreService>();
        var storeContext = EngineContext.Current.Resolve<IStoreContext>();
        var actionContextAccessor = EngineContext.Current.Resolve<IActionContextAccessor>();
        var urlHelperFactory = EngineContext.Current.Resolve<IUrlHelperFactory>();
        var logger = EngineContext.Current.Resolve<ILogger>();

        try
        {
            var store = await storeService.GetStoreByIdAsync(storeId)
                ?? await storeContext.GetCurrentStoreAsync()
                ?? throw new Exception("No current store");

            if (string.IsNullOrEmpty(store.Url))
                throw new Exception("No URL for store");

            var path = urlHelperFactory.GetUrlHelper(actionContextAccessor.ActionContext).RouteUrl(routeName, routeValues);
            return new Uri(new Uri(store.Url), path).AbsoluteUri;
        }
        catch (Exception ex)
        {
            await logger.WarningAsync($"{nameof(MenuServiceExtensions)} route '{routeName}' failed for store {storeId}", ex);
            return string.Empty;
        }
    }
}
