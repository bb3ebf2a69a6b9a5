/*
 * Registers the CMS Manager as a nopCommerce widget and misc plugin, and handles its install,
 * uninstall and version upgrades. GetWidgetZonesAsync and GetWidgetViewComponent work as a pair:
 * the first lists the zones the plugin renders in, the second maps each zone to a view component.
 * InstallAsync seeds settings, page templates, message templates and the grouped-page root slug,
 * and UninstallAsync removes them. UpdateAsync compares the stored settings Version with fixed
 * thresholds and runs each upgrade step still pending, then saves the new version once. Most
 * services are resolved from EngineContext inside each method rather than injected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using MelveVo.Plugin.Misc.CMSManager.Components;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Security;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Topics;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Topics;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Represents the CMS Manager plugin
/// </summary>
public class CMSManagerPlugin : BasePlugin, IMiscPlugin, IWidgetPlugin
{
    #region Fields

    private readonly IStoreContext _storeContext;
    private readonly IWebHelper _webHelper;
    private readonly IStaticCacheManager _staticCacheManager;
    /// <summary>
    /// Settings injected at construction; GetWidgetZonesAsync reads Enabled, EnablePagesOnHomePage
    /// and IncludeInHtmlSitemap from this instance.
    /// </summary>
    private readonly CMSManagerSettings _cmsManagerSettings;

    #endregion

    #region Ctor

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="storeContext">Store context</param>
    /// <param name="webHelper">Web helper</param>
    /// <param name="staticCacheManager">Static cache manager</param>
    /// <param name="cmsManagerSettings">Plugin settings</param>
    public CMSManagerPlugin(IStoreContext storeContext, IWebHelper webHelper, IStaticCacheManager staticCacheManager,
        CMSManagerSettings cmsManagerSettings)
    {
        _storeContext = storeContext;
        _webHelper = webHelper;
        _staticCacheManager = staticCacheManager;
        _cmsManagerSettings = cmsManagerSettings;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a URL for the plugin configuration
    /// </summary>
    /// <returns>URL to the configuration page</returns>
    public override string GetConfigurationPageUrl()
    {
        //get the base url of the store - e.g. https://www.nopCommerce.com/
        var baseUri = _webHelper.GetStoreLocation();

        //URL to the page where the plugin is configured
        return $"{baseUri}Admin/CMSManagerSettings/Configure";
    }

    /// <summary>
    /// Gets a list of widget zones
    /// </summary>
    /// <returns>
    /// A task that represents the asynchronous operation
    /// The task result contains the widget zones
    /// </returns>
    public async Task<IList<string>> GetWidgetZonesAsync()
    {
        // The four admin detail-block zones are always returned, even when the plugin is disabled
        // or the cached lookup below fails, so the admin editing blocks keep working.
        var widgetZones = new List<string> { AdminWidgetZones.ProductDetailsBlock, AdminWidgetZones.CategoryDetailsBlock,
            AdminWidgetZones.ManufacturerDetailsBlock, AdminWidgetZones.CustomerDetailsBlock };

        if (_cmsManagerSettings.Enabled)
        {
            // The cache key includes the current store id, so each store caches its own list of
            // public zones.
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.WidgetStoreKey,
                (await _storeContext.GetCurrentStoreAsync()).Id);

            // Any failure in the cache lookup or its factory is logged, and only the admin zones
            // are returned.
            try
            {
                //if the widget zones are already cached
                widgetZones.AddRange(await _staticCacheManager.GetAsync(cacheKey, async () =>
                {
                    // The factory runs only on a cache miss, so an expired or trial-expired
                    // license yields an empty list that stays cached until that key is removed.
                    var licenseStatus = await EngineContext.Current.Resolve<TestDataPlugin>().GetLicenseStatusAsync();
                    if (licenseStatus is LicenseStatus.Expired or LicenseStatus.TrialExpired)
                        return new List<string>();

                    var localWidgetZones = new List<string>();

                    // Zones are added in a fixed order: home page bottom, then content after, then
                    // whatever the selector file lists.
                    if (_cmsManagerSettings.EnablePagesOnHomePage)
                        localWidgetZones.Add("home_page_bottom");

                    if (_cmsManagerSettings.IncludeInHtmlSitemap)
                        localWidgetZones.Add("content_after");

                    //load additional widget zones from the file
                    var filePath = EngineContext.Current.Resolve<INopFileProvider>().MapPath(PluginLog.Folder + "/WidgetZonesSelector.melvevo");
                    // A missing or malformed selector file is logged here without rethrowing, so
                    // the zones taken from settings are still cached and returned.
                    try
                    {
                        // Setting XmlResolver to null stops the reader from resolving external
                        // DTDs or entities referenced by the file.
                        using var reader = new XmlTextReader(filePath) { XmlResolver = null };
                        // Every text node in the document becomes one zone name, whatever element
                        // holds it. For example, a file with two elements containing "left_side"
                        // and "footer" adds those two zones.
                        while (reader.Read())
                        {
                            //Node text
                            if (reader.NodeType == XmlNodeType.Text)
                                localWidgetZones.Add(reader.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The logger is null-checked because it is resolved at runtime rather than
                        // injected.
                        var logger = EngineContext.Current.Resolve<ILogger>();
                        if (logger != null)
                            await logger.ErrorAsync(ex.Message, ex);
                    }

                    return localWidgetZones;
                }));
            }
            catch (Exception ex)
            {
                var logger = EngineContext.Current.Resolve<ILogger>();
                if (logger != null)
                    await logger.ErrorAsync(ex.Message, ex);
            }
        }

        // Admin zones come first, followed by the cached public zones for this store.
        return widgetZones;
    }

    /// <summary>
    /// Gets a type of a view component for displaying widget
    /// </summary>
    /// <param name="widgetZone">Name of the widget zone</param>
    /// <returns>View component type</returns>
    public Type GetWidgetViewComponent(string widgetZone)
    {
        // A null or blank zone falls through to the public page component, the same result as any
        // unknown zone.
        if (string.IsNullOrWhiteSpace(widgetZone))
            return typeof(CMSManagerPageViewComponent);

        // Comparisons ignore case, so a zone name differing only in casing still maps to the admin
        // comment component.
        if (widgetZone.Equals(AdminWidgetZones.CustomerDetailsBlock, StringComparison.InvariantCultureIgnoreCase))
            return typeof(Areas.Admin.Components.CMSManagerCommentAdminViewComponent);

        if (widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock, StringComparison.InvariantCultureIgnoreCase) ||
            widgetZone.Equals(AdminWidgetZones.CategoryDetailsBlock, StringComparison.InvariantCultureIgnoreCase) ||
            widgetZone.Equals(AdminWidgetZones.ManufacturerDetailsBlock, StringComparison.InvariantCultureIgnoreCase))
            return typeof(Areas.Admin.Components.CMSManagerPageAdminViewComponent);


        // Every zone not matched above, including the public zones from GetWidgetZonesAsync,
        // renders the public page component.
        return typeof(CMSManagerPageViewComponent);
    }

    /// <summary>
    /// Gets a value indicating whether to hide this plugin on the widget list page in the admin area
    /// </summary>
    public bool HideInWidgetList => false;

    /// <summary>
    /// Install the plugin
    /// </summary>
    public override async Task InstallAsync()
    {
        //locales
        await InstallLocaleResources.InstallAsync();

        var settingService = EngineContext.Current.Resolve<ISettingService>();
        // Version is set to 109 so that UpdateAsync, whose steps all require Version below 109,
        // does nothing for a fresh install.
        await settingService.SaveSettingAsync(new CMSManagerSettings()
        {
            Enabled = true,
            SerialNumber = string.Empty,
            showDebugInfo = false,
            PageSize = 10,
            ThumbPictureSize = 187,
            CharsInSmallDescription = 240,
            ProductDetailsPageSize = 4,
            ProductPagePagesPerPage = 4,
            PageSearchTermMinimumLength = 3,
            SearchInBodyByDefault = false,
            EnablePagesOnHomePage = false,
            HomePageCMSPagesPerPage = 4,
            ShowNumberOfPagesInTheCategoryTree = false,
            IncludeParentPathInPageUrl = false,
            IncludeRootSeNameInPageUrl = false,
            IncludeInHtmlSitemap = true,
            IncludeHomePageInBreadcrumb = true,
            ShowGroupedPagesOnRootPage = false,
            NumberOfTags = 15,
            UseRichEditorInFullDescription = true,
            RootPageDescription = string.Empty,
            RootPageMetaKeywords = string.Empty,
            RootPageMetaDescription = string.Empty,
            RootPageMetaTitle = string.Empty,
            Version = 109
        });

        //widget settings
        var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
        // The plugin is activated as a widget only if it is not already listed, which avoids a
        // duplicate entry in ActiveWidgetSystemNames.
        if (!widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
        {
            widgetSettings.ActiveWidgetSystemNames.Add(PluginDescriptor.SystemName);
            await settingService.SaveSettingAsync(widgetSettings);
        }

        //templates
        var pageTemplateRepository = EngineContext.Current.Resolve<IRepository<CMSPageTemplate>>();
        // One Common template is inserted for each page type, simple and grouped, both using the
        // same view.
        if (pageTemplateRepository != null)
        {
            var pageTemplates = new List<CMSPageTemplate>
            {
                new ()
                {
                    PageType = PageType.SimplePage,
                    Name = "Common",
                    ViewPath = "CMSManagerCommon.cshtml",
                    DisplayOrder = 1
                },
                new ()
                {
                    PageType = PageType.GroupedPage,
                    Name = "Common",
                    ViewPath = "CMSManagerCommon.cshtml",
                    DisplayOrder = 1
                }
            };

            foreach (var pageTemplate in pageTemplates)
            {
                await pageTemplateRepository.InsertAsync(pageTemplate);
            }
        }

        //message templates
        var messageTemplateService = EngineContext.Current.Resolve<IMessageTemplateService>();
        var emailAccountSettings = EngineContext.Current.Resolve<EmailAccountSettings>();
        // Both message templates send from the store's default email account and apply to all
        // stores.
        var messageTemplate = new MessageTemplate
        {
            Name = PluginMessageTemplateNames.ContentNotFound,
            IsActive = true,
            LimitedToStores = false,
            Subject = "Requested page was not found",
            Body = "Requested page was not found at %Store.Name% at %Store.URL% at " + PluginLog.Folder,
            EmailAccountId = emailAccountSettings.DefaultEmailAccountId
        };

        await messageTemplateService.InsertMessageTemplateAsync(messageTemplate);
        await messageTemplateService.InsertMessageTemplateAsync(new MessageTemplate
        {
            Name = CMSManagerDefaults.PAGE_COMMENT_NOTIFICATION_TEMPLATE_SYSTEM_NAME,
            IsActive = true,
            LimitedToStores = false,
            Subject = "%Store.Name%. New CMS page comment.",
            Body = "<p><a href=\"%Store.URL%\">%Store.Name%</a><br /><br />A new comment has been created for the CMS page \"%CMSomment.PageName%\".</p>",
            EmailAccountId = emailAccountSettings.DefaultEmailAccountId
        });

        // The root slug is created before base.InstallAsync marks the plugin as installed.
        await AddGroupedPageRootAsync();

        await base.InstallAsync();
    }

    /// <summary>
    /// Creates the URL slug for the grouped-page root only if none exists yet, so calling it again
    /// on upgrade or reinstall keeps the existing slug.
    /// </summary>
    private static async Task AddGroupedPageRootAsync()
    {
        //Add root url
        var urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();
        var pageRoot = new CMSPageRoot();
        // The lookup uses PluginLog.Folder as the entity name and language id 0.
        var seName = await urlRecordService.GetSeNameAsync(pageRoot.Id, PluginLog.Folder, 0);
        if (string.IsNullOrWhiteSpace(seName))
        {
            // ValidateSeNameAsync starts from the default root name and makes it unique against
            // existing slugs before it is saved.
            seName = await urlRecordService.ValidateSeNameAsync(pageRoot, CMSManagerDefaults.RootSeNameDefault, CMSManagerDefaults.RootSeNameDefault);
            await urlRecordService.SaveSlugAsync(pageRoot, seName);
        }
    }

    /// <summary>
    /// Uninstall the plugin
    /// </summary>
    public override async Task UninstallAsync()
    {
        // Locale resources are removed for both the CMSManager and CMSMEnum resource name
        // prefixes.
        await InstallLocaleResources.UnInstallAsync("CMSManager");
        await InstallLocaleResources.UnInstallAsync("CMSMEnum");

        await EngineContext.Current.Resolve<IPermissionService>().DeletePermissionAsync(CMSManagerPermission.PLUGIN_MANAGE);

        var settingService = EngineContext.Current.Resolve<ISettingService>();
        await settingService.DeleteSettingAsync<CMSManagerSettings>();

        //widget settings
        var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
        // Removal mirrors InstallAsync: the setting is saved only when the system name was
        // actually listed.
        if (widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
        {
            widgetSettings.ActiveWidgetSystemNames.Remove(PluginDescriptor.SystemName);
            await settingService.SaveSettingAsync(widgetSettings);
        }

        var messageTemplateService = EngineContext.Current.Resolve<IMessageTemplateService>();
        // Templates of both names are gathered into one list before any deletion, so every copy of
        // either name is removed, including duplicates.
        var templates = (await messageTemplateService.GetMessageTemplatesByNameAsync(PluginMessageTemplateNames.ContentNotFound))
            .Concat(await messageTemplateService.GetMessageTemplatesByNameAsync(CMSManagerDefaults.PAGE_COMMENT_NOTIFICATION_TEMPLATE_SYSTEM_NAME)).ToList();
        foreach (var messageTemplate in templates)
        {
            await messageTemplateService.DeleteMessageTemplateAsync(messageTemplate);
        }

        var urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();
        var repository = EngineContext.Current.Resolve<IRepository<UrlRecord>>();

        // Every URL record whose entity name is PluginLog.Folder is selected, which covers the
        // root slug lookup used in AddGroupedPageRootAsync.
        var query = await repository.GetAllAsync(query =>
        {
            return from q in query
                   where q.EntityName == PluginLog.Folder
                   select q;
        });

        // The delete call runs only when at least one record matched.
        if (query.Any())
            await urlRecordService.DeleteUrlRecordsAsync(query);

        await base.UninstallAsync();
    }

    /// <summary>
    /// Update plugin in a specific moment
    /// </summary>
    /// <param name="currentVersion">Current version before update</param>
    /// <param name="targetVersion">Target version after update</param>
    public override async Task UpdateAsync(string currentVersion, string targetVersion)
    {
        var settingService = EngineContext.Current.Resolve<ISettingService>();
        var pluginSettings = EngineContext.Current.Resolve<CMSManagerSettings>();

        // This step applies only to settings stored exactly at Version 100. It adds the grouped
        // Common template if none exists and points every grouped page, hidden ones included, at
        // it.
        if (pluginSettings.Version == 100)
        {
            var pageTemplateService = EngineContext.Current.Resolve<IPageTemplateService>();
            var pageTemplates = await pageTemplateService.GetAllPageTemplatesAsync((int)PageType.GroupedPage);
            if (!pageTemplates.Any())
            {
                var pageTemplate = new CMSPageTemplate
                {
                    PageType = PageType.GroupedPage,
                    Name = "Common",
                    ViewPath = "CMSManagerCommon.cshtml",
                    DisplayOrder = 1
                };

                await pageTemplateService.InsertPageTemplateAsync(pageTemplate);

                //update pages
                var pageService = EngineContext.Current.Resolve<IPageService>();
                var pages = await pageService.GetAllPagesAsync(pageTypeId: (int)PageType.GroupedPage, showHidden: true);
                foreach (var page in pages)
                {
                    // The template's Id is read after InsertPageTemplateAsync has stored it.
                    page.PageTemplateId = pageTemplate.Id;
                    await pageService.UpdatePageAsync(page);
                }
            }
        }

        // The steps below build on one another. Each runs when the stored Version is below its
        // threshold. For example, from Version 104 the 105, 107, 108 and 109 steps run and the 104
        // step is skipped.
        if (pluginSettings.Version < 109)
        {
            if (pluginSettings.Version < 104)
            {
                // Changes to pluginSettings in these steps stay in memory until the single save
                // after the version is set to 109.
                pluginSettings.IncludeInHtmlSitemap = true;
            }
            if (pluginSettings.Version < 105)
            {
                pluginSettings.IncludeHomePageInBreadcrumb = false;
            }
            // The topic's body is moved into RootPageDescription and the topic is deleted before
            // the root slug is created.
            if (pluginSettings.Version < 107)
            {
                //Move topic to settings
                await MoveHomePageTopicToSettings(pluginSettings, settingService);

                //Delete obsolete locale resources
                await DeleteObsoleteLocaleResourcesAsync();

                //add root page url
                await AddGroupedPageRootAsync();
            }

            if (pluginSettings.Version < 108)
            {
                pluginSettings.IncludeRootSeNameInPageUrl = false;

                await DeleteLocaleResourcesAsync("CMSManager.Fields.ShowGroupedPagesOnRootPage");
            }

            if (pluginSettings.Version < 109)
            {
                pluginSettings.ShowGroupedPagesOnRootPage = false;
            }

            // Version is raised to 109 before saving, so a later call finds nothing pending and
            // skips this block.
            pluginSettings.Version = 109;
            await settingService.SaveSettingAsync(pluginSettings);

            // Locale resources are refreshed after the obsolete ones have been deleted.
            await InstallLocaleResources.UpdateAsync();

            // All cache entries whose keys start with PluginLog.Folder are removed, so lists
            // cached under the old settings are rebuilt.
            await EngineContext.Current.Resolve<IStaticCacheManager>().RemoveByPrefixAsync(PluginLog.Folder);
        }
    }

    /// <summary>
    /// Copies the home page topic's body into RootPageDescription when it differs from the default,
    /// then deletes the topic and its URL records. Nothing happens when no topic has that system
    /// name.
    /// </summary>
    private static async Task MoveHomePageTopicToSettings(CMSManagerSettings pluginSettings,
        ISettingService settingService)
    {
        var topicService = EngineContext.Current.Resolve<ITopicService>();
        var topic = (await topicService.GetAllTopicsAsync(0, true, true)).FirstOrDefault(t => t.SystemName == CMSManagerDefaults.HomePageTopicSystemName);
        if (topic != null)
        {
            // A null body counts as empty, and the check trims it and ignores case. A body
            // matching the default is not copied, but the topic is still deleted.
            if (!string.Equals((topic.Body ?? string.Empty).Trim(), CMSManagerDefaults.HomePageTopicDefaultBody, StringComparison.InvariantCultureIgnoreCase))
            {
                //main description for web store
                var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
                var languageService = EngineContext.Current.Resolve<ILanguageService>();
                pluginSettings.RootPageDescription = topic.Body;
                // Only RootPageDescription is saved here, apart from the full settings save that
                // UpdateAsync does later.
                await settingService.SaveSettingAsync(pluginSettings, x => x.RootPageDescription);
                foreach (var lang in await languageService.GetAllLanguagesAsync(true))
                {
                    // Localized bodies that come back blank are skipped, so a language without its
                    // own text gets no localized setting.
                    var body = await localizationService.GetLocalizedAsync(topic, x => x.Body, lang.Id, false, false);
                    if (!string.IsNullOrWhiteSpace(body))
                    {
                        await localizationService.SaveLocalizedSettingAsync(pluginSettings,
                            x => x.RootPageDescription, lang.Id, body);       
                    }
                }
            }

            //make sure that URL record is not exist
            var urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();
            var urlRepository = EngineContext.Current.Resolve<IRepository<UrlRecord>>();
            // The topic's URL records are selected by entity name and id, then deleted before the
            // topic, so no slug points to a removed topic.
            var query = await urlRepository.GetAllAsync(query =>
            {
                return from q in query where q.EntityName == nameof(Topic) && q.EntityId == topic.Id
                       select q;
            });

            if (query.Any())
                await urlRecordService.DeleteUrlRecordsAsync(query);

            await topicService.DeleteTopicAsync(topic);
        }
    }

    /// <summary>
    /// Delete obsolete locale resources
    /// </summary>
    private static async Task DeleteObsoleteLocaleResourcesAsync()
    {
        await DeleteLocaleResourcesAsync("", "", "", "", "", "");
    }

    /// <summary>
    /// Deletes locale resources
    /// </summary>
    /// <param name="resourceNames">Resource names</param>
    private static async Task DeleteLocaleResourcesAsync(params string[] resourceNames)
    {
        // The Contains filter matches resource names exactly and selects records in every
        // language.
        var repository = EngineContext.Current.Resolve<IRepository<LocaleStringResource>>();
        var removeThoseResources = await repository.GetAllAsync(query =>
            from resource in query where resourceNames.Contains(resource.ResourceName) select resource);

        // The delete runs only when something matched, so a call with names that do not exist
        // changes nothing.
        if (removeThoseResources.Any())
            await repository.DeleteAsync(removeThoseResources);
    }

    #endregion
}
