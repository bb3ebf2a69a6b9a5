/*
 * Handles the admin settings form post for the plugin. When the posted model is valid, it loads
 * the settings for the active store scope, replaces non-positive numeric values with defaults and
 * saves every setting with cache clearing deferred to a single call. It then saves the localized
 * root-page texts and SE names for each language. It keeps the top menu item in step with the root
 * SE name by deleting, relinking or creating it, and afterwards drops the menu and plugin model
 * caches. An invalid post instead shows each binding error as a notification, and either way the
 * page is rebuilt by the parameterless Configure action.
 */
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Nop.Core.Caching;
using Nop.Core.Domain.Menus;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Cache;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Threading.Tasks;
namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin
{
    public partial class CMSManagerSettingsController : BaseAdminController
    {
        [CheckPermission("MelveVo.CMSManager")]
        [HttpPost]
        public async Task<IActionResult> Configure(ConfigureModel model)
        {
            if (ModelState.IsValid)
            {
                // The store scope chosen in the admin panel decides which store the overridable
                // settings below are written for.
                int storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
                CMSManagerSettings pluginSettings = await _settingService.LoadSettingAsync<CMSManagerSettings>(storeScope);
                string oldRootSeName = await _pageProcessingService.GetRootSeNameAsync(0);
                pluginSettings = model.ToSettings(pluginSettings);
                // Each of these seven numeric settings falls back to a default when the form gives
                // zero or less, so none is stored as non-positive: for example, PageSize 0 or -5
                // becomes 10, while PageSize 25 is kept.
                if (pluginSettings.PageSize <= 0) pluginSettings.PageSize = 10;
                if (pluginSettings.ThumbPictureSize <= 0) pluginSettings.ThumbPictureSize = 187;
                if (pluginSettings.CharsInSmallDescription <= 0) pluginSettings.CharsInSmallDescription = 240;
                if (pluginSettings.ProductDetailsPageSize <= 0) pluginSettings.ProductDetailsPageSize = 4;
                if (pluginSettings.ProductPagePagesPerPage <= 0) pluginSettings.ProductPagePagesPerPage = 4;
                if (pluginSettings.PageSearchTermMinimumLength <= 0) pluginSettings.PageSearchTermMinimumLength = 3;
                if (pluginSettings.HomePageCMSPagesPerPage <= 0) pluginSettings.HomePageCMSPagesPerPage = 4;
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.showDebugInfo, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.SerialNumber, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.UseRichEditorInFullDescription, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageTitle, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageDescription, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaKeywords, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaDescription, clearCache: false);
                await _settingService.SaveSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaTitle, clearCache: false);
                // For these per-store settings, the override flag together with storeScope decides
                // whether a store-specific value is written or any store-specific value is removed
                // in favour of the shared one.
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.Enabled, model.Enabled_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.EnablePagesOnHomePage, model.EnablePagesOnHomePage_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.HomePageCMSPagesPerPage, model.HomePageCMSPagesPerPage_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.ThumbPictureSize, model.ThumbPictureSize_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.CharsInSmallDescription, model.CharsInSmallDescription_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.ProductDetailsPageSize, model.ProductDetailsPageSize_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.ProductPagePagesPerPage, model.ProductPagePagesPerPage_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.PageSearchTermMinimumLength, model.PageSearchTermMinimumLength_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.SearchInBodyByDefault, model.SearchInBodyByDefault_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.PageSize, model.PageSize_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.ShowNumberOfPagesInTheCategoryTree, model.ShowNumberOfPagesInTheCategoryTree_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.IncludeParentPathInPageUrl, model.IncludeParentPathInPageUrl_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.IncludeRootSeNameInPageUrl, model.IncludeRootSeNameInPageUrl_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.IncludeInHtmlSitemap, model.IncludeInHtmlSitemap_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.IncludeHomePageInBreadcrumb, model.IncludeHomePageInBreadcrumb_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.ShowGroupedPagesOnRootPage, model.ShowGroupedPagesOnRootPage_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.NumberOfTags, model.NumberOfTags_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.AllowNotRegisteredUsersToLeaveComments, model.AllowNotRegisteredUsersToLeaveComments_OverrideForStore, storeScope, clearCache: false);
                await _settingService.SaveSettingOverridablePerStoreAsync(pluginSettings, (CMSManagerSettings x) => x.NotifyAboutNewBlogComments, model.NotifyAboutNewBlogComments_OverrideForStore, storeScope, clearCache: false);
                // A single cache clear after all writes, so later reads in this request and others
                // see the new values.
                await _settingService.ClearCacheAsync();
                // Saves the root SE name for language 0 and keeps the returned name; it is used
                // both for the menu URL check and to warn when it differs from what was posted.
                string newRootSeName = await _pageProcessingService.SaveRootSeNameAsync(model.RootSeName, 0);
                // Each locale entry carries its own LanguageId, and its texts are stored as
                // localized values of the same settings object.
                foreach (var locale in model.Locales)
                {
                    await _localizationService.SaveLocalizedSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageTitle, locale.LanguageId, locale.RootPageTitle);
                    await _localizationService.SaveLocalizedSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageDescription, locale.LanguageId, locale.RootPageDescription);
                    await _localizationService.SaveLocalizedSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaKeywords, locale.LanguageId, locale.RootPageMetaKeywords);
                    await _localizationService.SaveLocalizedSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaDescription, locale.LanguageId, locale.RootPageMetaDescription);
                    await _localizationService.SaveLocalizedSettingAsync(pluginSettings, (CMSManagerSettings x) => x.RootPageMetaTitle, locale.LanguageId, locale.RootPageMetaTitle);
                    // The per-language SE name result is not used, so no mismatch warning is
                    // raised for localized names.
                    await _pageProcessingService.SaveRootSeNameAsync(locale.RootSeName, locale.LanguageId);
                }
                // Unchecking the top-menu option deletes the tracked menu item, but only when an
                // id was posted and the item still exists.
                if (!model.IncludeInTopMenu)
                {
                    if (model.TopMenuItemId > 0)
                    {
                        MenuItem menuItemById = await _menuService.GetMenuItemByIdAsync(model.TopMenuItemId);
                        if (menuItemById != null) await _menuService.DeleteMenuItemAsync(menuItemById);
                    }
                }
                else
                {
                    // The compare ignores case, so renaming "Pages" to "pages" counts as unchanged
                    // and the menu URL is left as it is.
                    if (!string.Equals(oldRootSeName, newRootSeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The menu item is located by the old SE name within the current store
                        // scope, because its URL still contains that name.
                        MenuItem menuItem = await _menuService.GetTopMenuItemBySeNameAsync(storeScope, oldRootSeName);
                        if (menuItem != null)
                        {
                            string url = NewUrlFromOldWithPageReplacement(menuItem.Url, oldRootSeName, newRootSeName);
                            // The menu item is only written when the rebuilt URL really differs,
                            // avoiding a needless update.
                            if (!string.Equals(url, menuItem.Url, StringComparison.Ordinal))
                            {
                                menuItem.Url = url;
                                await _menuService.UpdateMenuItemAsync(menuItem);
                            }
                        }
                    }
                    // A new top menu item is created only when the form tracks no item (id 0) and
                    // none exists yet for this store scope, which prevents duplicates on repeated
                    // saves.
                    bool createTopMenuItem = model.TopMenuItemId == 0;
                    if (createTopMenuItem)
                    {
                        createTopMenuItem = await _menuService.GetTopMenuItemAsync(storeScope) == null;
                    }
                    if (createTopMenuItem) await _menuService.CreateTopMenuItemAsync(storeScope);
                }
                // Both caches are dropped in every valid branch, even when no menu change
                // happened, so cached menus and plugin models pick up the saved settings.
                await EngineContext.Current.Resolve<IStaticCacheManager>().RemoveByPrefixAsync(NopModelCacheDefaults.MenuPrefix);
                await EngineContext.Current.Resolve<IStaticCacheManager>().RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.CMSManager_Pattern_PrefixCacheKey);
                // A warning is shown when the trimmed posted name does not match the saved one.
                // For example, " Pages " trims to "Pages"; if "pages" was saved, the
                // case-insensitive compare matches and no warning appears. A blank posted name
                // never warns.
                if (!string.IsNullOrWhiteSpace(model.RootSeName) && !string.Equals(model.RootSeName.Trim(), newRootSeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    string format = await _localizationService.GetResourceAsync("CMSManager.Configuration.Info.UpdateMenuRootSeNameUnchanged");
                    // The resource text is formatted with the requested name as the first argument
                    // and the saved name as the second.
                    string errorMessage = string.Format(format, model.RootSeName.Trim(), newRootSeName);
                    ErrorNotification(errorMessage, true);
                }
            }
            else
            {
                // Every error of every bound field is shown, not only the first one.
                foreach (var modelState in ModelState.Values)
                {
                    foreach (ModelError error in modelState.Errors)
                    {
                        ErrorNotification(error.ErrorMessage, true);
                    }
                }
            }
            // The saved message is looked up in both branches, but the success notice is only
            // added for a valid post, so an invalid post shows errors alone.
            string savedMessage = await _localizationService.GetResourceAsync("CMSManager.Configuration.Saved");
            if (ModelState.IsValid)
                SuccessNotification(savedMessage, true);
            // Returns the GET action's result, so the form is rebuilt from the stored settings
            // rather than from the posted model.
            return await Configure();
        }
    }
}
