/*
 * Builds the admin configuration page for the CMS manager plugin. The GET action loads the plugin
 * settings for the active store scope and maps them into a ConfigureModel. It then fills
 * per-language root page texts and SEO names, substitutes display defaults for zero values, and,
 * for a single store, marks which settings have store-level overrides. Finally it adds license,
 * store URL, trial and top menu details before rendering the view.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Seo;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Mvc.Filters;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin
{
    public partial class CMSManagerSettingsController : BaseAdminController
    {
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> Configure()
        {
            // Awaited first on every visit to the page, so it completes before any settings are
            // read.
            await InstallLocaleResources.UpdateAsync();

            // A scope of 0 means the shared settings for all stores; a positive value selects one
            // store, and LoadSettingAsync returns that store's values over the shared ones.
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            var pluginSettings = await _settingService.LoadSettingAsync<CMSManagerSettings>(storeScope);
            var model = pluginSettings.ToSettingsModel<ConfigureModel>();

            model.ActiveStoreScopeConfiguration = storeScope;

            // Each language gets only its own stored translation: store id 0 and the false flags
            // ask for no fallback to the default value, so an untranslated field stays empty
            // instead of copying the standard text.
            await AddLocalesAsync(_languageService, model.Locales, async (locale, languageId) =>
            {
                locale.RootPageTitle = await _localizationService.GetLocalizedSettingAsync(pluginSettings, x => x.RootPageTitle, languageId, 0, false, false);
                locale.RootPageDescription = await _localizationService.GetLocalizedSettingAsync(pluginSettings, x => x.RootPageDescription, languageId, 0, false, false);
                locale.RootPageMetaKeywords = await _localizationService.GetLocalizedSettingAsync(pluginSettings, x => x.RootPageMetaKeywords, languageId, 0, false, false);
                locale.RootPageMetaDescription = await _localizationService.GetLocalizedSettingAsync(pluginSettings, x => x.RootPageMetaDescription, languageId, 0, false, false);
                locale.RootPageMetaTitle = await _localizationService.GetLocalizedSettingAsync(pluginSettings, x => x.RootPageMetaTitle, languageId, 0, false, false);
                locale.RootSeName = await _urlRecordService.GetSeNameAsync(CMSManagerDefaults.RootEntityId, CMSManagerDefaults.EntityName, languageId, false, false);
            });

            // Unlike the per-language lookups, this uses language 0 with fallback allowed, giving
            // the standard SE name shown outside the locale tabs.
            model.RootSeName = await _urlRecordService.GetSeNameAsync(CMSManagerDefaults.RootEntityId, CMSManagerDefaults.EntityName, 0, true, false);
            // Zero is treated as unset and replaced only in the model, so a stored 0 appears as 3
            // in the form; nothing is saved here, and a save would store whatever value the form
            // posts.
            if (model.PageSearchTermMinimumLength == 0)
                model.PageSearchTermMinimumLength = 3;
            // Same rule for the home page count: a stored 0 is shown as 4.
            if (model.HomePageCMSPagesPerPage == 0)
                model.HomePageCMSPagesPerPage = 4;

            // Override checkboxes only make sense for a specific store. For each setting,
            // SettingExistsAsync reports whether a value is stored for this store itself, which
            // ticks its override box; with scope 0 all flags keep their model defaults.
            if (storeScope > 0)
            {
                model.Enabled_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.Enabled, storeScope);
                model.EnablePagesOnHomePage_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.EnablePagesOnHomePage, storeScope);
                model.HomePageCMSPagesPerPage_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.HomePageCMSPagesPerPage, storeScope);
                model.ThumbPictureSize_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.ThumbPictureSize, storeScope);
                model.CharsInSmallDescription_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.CharsInSmallDescription, storeScope);
                model.ProductDetailsPageSize_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.ProductDetailsPageSize, storeScope);
                model.ProductPagePagesPerPage_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.ProductPagePagesPerPage, storeScope);
                model.PageSearchTermMinimumLength_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.PageSearchTermMinimumLength, storeScope);
                model.SearchInBodyByDefault_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.SearchInBodyByDefault, storeScope);
                model.PageSize_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.PageSize, storeScope);
                model.ShowNumberOfPagesInTheCategoryTree_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.ShowNumberOfPagesInTheCategoryTree, storeScope);
                model.IncludeParentPathInPageUrl_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.IncludeParentPathInPageUrl, storeScope);
                model.IncludeRootSeNameInPageUrl_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.IncludeRootSeNameInPageUrl, storeScope);
                model.IncludeInHtmlSitemap_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.IncludeInHtmlSitemap, storeScope);
                model.IncludeHomePageInBreadcrumb_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.IncludeHomePageInBreadcrumb, storeScope);
                model.ShowGroupedPagesOnRootPage_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.ShowGroupedPagesOnRootPage, storeScope);
                model.NumberOfTags_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.NumberOfTags, storeScope);
                model.AllowNotRegisteredUsersToLeaveComments_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.AllowNotRegisteredUsersToLeaveComments, storeScope);
                model.NotifyAboutNewBlogComments_OverrideForStore = await _settingService.SettingExistsAsync(pluginSettings, x => x.NotifyAboutNewBlogComments, storeScope);
            }

            model.LicenseStatus = await _testDataPlugin.GetLicenseStatusAsync();
            model.StoreUrl = await _testDataPlugin.GetStoreUrlAsync();
            model.TrialPeriodEnd = _testDataPlugin.GetTrialPeriodEnd();
            // The top menu item is looked up for the same store scope as the settings.
            var topMenuItem = await _menuService.GetTopMenuItemAsync(storeScope);
            if (topMenuItem != null)
                model.TopMenuItemId = topMenuItem.Id;
            // Inclusion is derived from the id, not stored separately. If no item is found, the id
            // keeps whatever the mapping produced, so it reads as included only when that id is
            // non-zero.
            model.IncludeInTopMenu = model.TopMenuItemId != 0;

            // Runs after the model is complete and before the view is returned.
            await SetWorkingLanguageIdAsync();

            return View(GetPath(View_Configure), model);
        }
    }
}
