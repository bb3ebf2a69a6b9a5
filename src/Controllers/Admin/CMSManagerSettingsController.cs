using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Seo;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Filters;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin;
public partial class CMSManagerSettingsController : BaseAdminController
{    
    #region Fields
    private readonly ISettingService _settingService;
    private readonly IMenuService _menuService;
    private readonly ILanguageService _languageService;
    private readonly IRepository<UrlRecord> _urlRecordRepository;
    private readonly IPageProcessingService _pageProcessingService;
    private readonly IRepository<CMSPageTemplate> _pageTemplateRepository;
    private readonly IPageService _pageService;
    private readonly IProductService _productService;
    private readonly ICategoryService _categoryService;
    private readonly ILocalizationService _localizationService;
    private readonly INotificationService _notificationService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IStoreContext _storeContext;
    private readonly INopFileProvider _fileProvider;
    private readonly TestDataPlugin _testDataPlugin;

    private bool _showDebugInfo;
    private readonly AllaVex _allaVex;
    #endregion

    #region Ctor
    public CMSManagerSettingsController(
        ISettingService settingService,
        IMenuService menuService,
        ILanguageService languageService,
        IRepository<UrlRecord> urlRecordRepository,
        IPageProcessingService pageProcessingService,
        IRepository<CMSPageTemplate> pageTemplateRepository,
        IPageService pageService,
        IProductService productService,
        ICategoryService categoryService,
        ILocalizationService localizationService,
        INotificationService notificationService,
        IUrlRecordService urlRecordService,
        INopFileProvider nopFileProvider,
        IStoreContext storeContext,
        CMSManagerSettings pluginSettings,
        TestDataPlugin vsn,
        AllaVex allaVex)
    {
        _settingService = settingService;
        _menuService = menuService;
        _languageService = languageService;
        _urlRecordRepository = urlRecordRepository;
        _pageProcessingService = pageProcessingService;
        _pageTemplateRepository = pageTemplateRepository;
        _pageService = pageService;
        _productService = productService;
        _categoryService = categoryService;
        _localizationService = localizationService;
        _notificationService = notificationService;
        _urlRecordService = urlRecordService;
        _storeContext = storeContext;
        _fileProvider = nopFileProvider;
        _testDataPlugin = vsn;

        _showDebugInfo = pluginSettings.showDebugInfo;
        _allaVex = allaVex;
    }
    #endregion

    #region Private method - notifications
    private void ErrorNotification(string message, bool encode = true)
    {
        _notificationService.ErrorNotification(message, encode);
    }
    private void SuccessNotification(string message, bool encode = true)
    {
        _notificationService.SuccessNotification(message, encode);
    }
    #endregion
    #region Private method - service debug
    private async Task StringToHTML(string message)
    {
        string httpContent = PluginLog.Folder + PluginHelpers.GetDateNotation() + message + PluginLog.Extension;
        Directory.CreateDirectory(Path.GetDirectoryName(httpContent));

        await using StreamWriter streamWriter = System.IO.File.AppendText(httpContent);
        await streamWriter.WriteAsync(message);
        streamWriter.Close();
    }
    #endregion
    #region Private method - Log
    private string GetLogFilePath(string logFile)
    {
        return PluginLog.Folder + PluginLog.OpenLogsFile + logFile + PluginLog.Extension;
    }
    #endregion

    #region Methods
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Configure()
    {
        //load settings for a chosen store scope
        int storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        var pluginSettings = await _settingService.LoadSettingAsync<CMSManagerSettings>(storeScope);

        string? lastVersion = await _testDataPlugin.GetLastPluginVersionAsync();

        var changeLog = new CMSManagerChangeLogModel
        {
            PluginVersion = _testDataPlugin.GetPluginVersion(),
            LastVersion = lastVersion,
            ChangeLog = await _testDataPlugin.GetChangeLogAsync()
        };

        LicenseStatus plLt = await _testDataPlugin.GetRemainingTrialDaysAsync(pluginSettings);

        var model = new ConfigureModel
        {
            ChangelogMessage = changeLog.GetStringModel(),
            ActiveStoreScopeConfiguration = storeScope,
            CMSManagerChangeLogModel = changeLog,
            RootPageTitle = pluginSettings.RootPageTitle,
            RootPageUrl = (await _pageService.GetRootPageAsync()).PageURL,
            RootPageDescription = pluginSettings.RootPageDescription,
            RootPageMetaKeywords = pluginSettings.RootPageMetaKeywords,
            RootPageMetaDescription = pluginSettings.RootPageMetaDescription,
            RootPageMetaTitle = pluginSettings.RootPageMetaTitle,
            SoldatorSecretKey = pluginSettings.SoldatorSecretKey,
            LicenseUsed = _testDataPlugin.GetPluginLicense(),
            OtrzimajLisencju = _testDataPlugin.OtrzimajLisencju(),
            TrialRemainDay = plLt.TrialRemainDay
        };

        //getting the active menus
        var allMenus = await _menuService.GetAllMenuItemsAsync(false);

        //render the menus to the template
        foreach (var menu in allMenus ?? [])
        {
            var item = new SelectListItem { 
                Text = menu.Path.PadLeft(menu.Path.Length + (2 * (menu.Level - 1)), ' '),
                Value = menu.Id.ToString(),
                Selected = pluginSettings.MenuIds.Contains(menu.Id)
            };

            model.AvailableMenus.Add(item);
        }

        //create available urls
        var pages = await _urlRecordRepository.Table
            .Select(p => p.EntityName)
            .Distinct()
            .OrderBy(p => p)
            .ToListAsync();

        foreach (var name in pages)
        {
            var item = new SelectListItem
            {
                Text = name,
                Value = name,
                Selected = name == pluginSettings.ProductPageEntityName
            };

            model.AvailableEntityName.Add(item);
        }

        model.TurboRecount = pluginSettings.TurboRecount;
        model.UseNopRoute = pluginSettings.UseNopRoute;
        model.PageBreadcrumb = pluginSettings.PageBreadcrumb;
        model.ProductPageEntityName = pluginSettings.ProductPageEntityName;
        model.ProductPageTemplateId = pluginSettings.ProductPageTemplateId;
        model.CatalogProductsPathDoesnt = pluginSettings.CatalogProductsPathDoesnt;
        model.CatalogProductsApplyTitle = pluginSettings.CatalogProductsApplyTitle;
        model.CatalogProductsApplyDescription = pluginSettings.CatalogProductsApplyDescription;
        model.CatalogProductsApplyMetaKeywords = pluginSettings.CatalogProductsApplyMetaKeywords;
        model.CatalogProductsApplyMetaDescription = pluginSettings.CatalogProductsApplyMetaDescription;
        model.CatalogProductsApplyMetaTitle = pluginSettings.CatalogProductsApplyMetaTitle;
        model.CatalogProductsTemplateId = pluginSettings.CatalogProductsTemplateId;
        model.ProductStyles = pluginSettings.ProductStyles;
        model.ProductScript = pluginSettings.ProductScript;
        model.CatalogProductListingTitle = pluginSettings.CatalogProductListingTitle;
        model.CatalogProductListingDescription = pluginSettings.CatalogProductListingDescription;
        model.IspolzovatSapCatalogProductListing = pluginSettings.IspolzovatSapCatalogProductListing;

        //getting the active templates
        var pageTemplates = (from template in await _pageTemplateRepository.GetAllAsync()
                             orderby template.Text
                             select new CMSPageTemplateModel
                             {
                                 Id = template.Id,
                                 Text = template.Text,
                                 Route = template.Route,
                                 ProcessingMethod = template.ProcessingMethod,
                                 SortingOrder = template.SortingOrder,
                                 Enabled = template.Enabled,
                                 BlockEdit = template.BlockEdit,
                                 BlockDelete = template.BlockDelete,
                                 ExcludeFromConfigure = template.ExcludeFromConfigure,
                                 ShowChildren = template.ShowChildren,
                                 PluginConfigControllerName = template.PluginConfigControllerName,
                                 PluginConfigActionName = template.PluginConfigActionName
                             }).ToList();

        foreach (var template in pageTemplates)
        {
            var item = new SelectListItem
            {
                Text = template.Text,
                Value = template.Id.ToString(),
                Selected = template.Id == pluginSettings.ProductPageTemplateId
            };

            var itemCat = new SelectListItem
            {
                Text = template.Text,
                Value = template.Id.ToString(),
                Selected = template.Id == pluginSettings.CategoryPageTemplateId
            };

            var ct = new SelectListItem
            {
                Text = template.Text,
                Value = template.Id.ToString(),
                Selected = template.Id == pluginSettings.CatalogProductsTemplateId
            };

            var cp = new SelectListItem
            {
                Text = template.Text,
                Value = template.Id.ToString(),
                Selected = template.Id == pluginSettings.CatalogProductListingTemplateId
            };

            model.AvailableProductTemplate.Add(item);
            model.AvailableCategoryTemplate.Add(itemCat);
            model.AvailableCatalogProductsTemplate.Add(ct);
            model.AvailableCatalogProductListingTemplate.Add(cp);
        }

        var item1 = new SelectListItem
        {
            Text = pageTemplates.Single(s => s.Id == pluginSettings.ProductPageTemplateId).Text,
            Value = pluginSettings.ProductPageTemplateId.ToString(),
            Selected = pluginSettings.ProductPageTemplateId > 0
        };
        model.AvailableProductTemplate.Add(item1);

        var itemCat1 = new SelectListItem
        {
            Text = pageTemplates.Single(s => s.Id == pluginSettings.CategoryPageTemplateId).Text,
            Value = pluginSettings.CategoryPageTemplateId.ToString()
        };
        model.AvailableCategoryTemplate.Add(itemCat1);

        var ct1 = new SelectListItem
        {
            Text = pageTemplates.Single(s => s.Id == pluginSettings.CatalogProductsTemplateId).Text,
            Value = pluginSettings.CatalogProductsTemplateId.ToString(),
            Selected = pluginSettings.CatalogProductsTemplateId > 0
        };

        var cp1 = new SelectListItem
        {
            Text = pageTemplates.Single(s => s.Id == pluginSettings.CatalogProductListingTemplateId).Text,
            Value = pluginSettings.CatalogProductListingTemplateId.ToString(),
            Selected = pluginSettings.CatalogProductListingTemplateId > 0
        };

        model.AvailableCatalogProductsTemplate.Add(ct1);
        model.AvailableCatalogProductListingTemplate.Add(cp1);

        //update localized models
        await AddLocalesAsync(_languageService, model.Locales, async (locale, languageId) =>
        {
            locale.RootPageTitle = await _localizationService
                .GetLocalizedSettingAsync(pluginSettings, ep => ep.RootPageTitle, languageId, 0, false, false);

            locale.RootPageDescription = await _localizationService
                .GetLocalizedSettingAsync(pluginSettings, ep => ep.RootPageDescription, languageId, 0, false, false);

            locale.RootPageMetaKeywords = await _localizationService
                .GetLocalizedSettingAsync(pluginSettings, ep => ep.RootPageMetaKeywords, languageId, 0, false, false);

            locale.RootPageMetaDescription = await _localizationService
                .GetLocalizedSettingAsync(pluginSettings, ep => ep.RootPageMetaDescription, languageId, 0, false, false);

            locale.RootPageMetaTitle = await _localizationService
                .GetLocalizedSettingAsync(pluginSettings, ep => ep.RootPageMetaTitle, languageId, 0, false, false);

            locale.RootSeName = await _urlRecordService.GetSeNameAsync(CMSManagerDefaults.RootEntityId, "CmsPage", languageId, false, false);
        });
        
        return View("~/Plugins/MelveVo.CMSMAnager/Areas/Admin/Views/Pages/Page/Configure.cshtml", model);
    }
    [CheckPermission("MelveVo.CMSManager")]
    [HttpPost]

    public async Task<IActionResult> Configure(ConfigureModel model)
    {
        if (model == null)
        {
            return RedirectToAction("Configure", "CMSManagerSettings");
        }
        if (model.LicenseUsed == "")
        {
            await _testDataPlugin.DeleteLicenseStatusAsync();
        }

        //load settings for a chosen store scope
        int storeScope = (await _storeContext.GetCurrentStoreAsync()).Id;
        var pluginSettings = await _settingService.LoadSettingAsync<CMSManagerSettings>(storeScope);

        //save settings
        pluginSettings.RootPageTitle = model.RootPageTitle;
        pluginSettings.RootPageDescription = model.RootPageDescription;
        pluginSettings.RootPageMetaKeywords = model.RootPageMetaKeywords;
        pluginSettings.RootPageMetaDescription = model.RootPageMetaDescription;
        pluginSettings.RootPageMetaTitle = model.RootPageMetaTitle;
        pluginSettings.SoldatorSecretKey = model.SoldatorSecretKey;

        if (!model.ActiveStoreScopeConfiguration.Equals(0))
        {
            return RedirectToAction("Configure", "CMSManagerSettings");
        }

        pluginSettings.MenuIds.Clear();
        pluginSettings.MenuIds.AddRange(model.SelectedMenuIds);

        pluginSettings.ProductScript = model.ProductScript;
        pluginSettings.ProductStyles = model.ProductStyles;
        pluginSettings.ProductScript = model.ProductScript;
        pluginSettings.ProductPageEntityName = model.ProductPageEntityName;
        pluginSettings.ProductPageTemplateId = model.ProductPageTemplateId;
        pluginSettings.CatalogProductsPathDoesnt = model.CatalogProductsPathDoesnt;
        pluginSettings.CatalogProductListingTitle = model.CatalogProductListingTitle;
        pluginSettings.CatalogProductListingDescription = model.CatalogProductListingDescription;
        pluginSettings.IspolzovatSapCatalogProductListing = model.IspolzovatSapCatalogProductListing;
        pluginSettings.TurboRecount = model.TurboRecount;
        pluginSettings.UseNopRoute = model.UseNopRoute;
        pluginSettings.PageBreadcrumb = model.PageBreadcrumb;

        pluginSettings.CategoryPageTemplateId = model.CategoryPageTemplateId;

        await _settingService.SaveSettingAsync(pluginSettings, storeScope);

        return RedirectToAction("Configure", "CMSManagerSettings");
    }

    private static string NewUrlFromOldWithPageReplacement(string? oldURL, string name, string template)
    {
        if (string.IsNullOrWhiteSpace(oldURL))
        {
            return oldURL;
        }

        //Trim the URL
        string tidiedUrl = oldURL.TrimEnd('/');

        string pageURLProduct = "" + name;

        if (!tidiedUrl.EndsWith(pageURLProduct, StringComparison.InvariantCultureIgnoreCase))
        {
            return oldURL;
        }

        string productsFoldersAndSlash = tidiedUrl.Substring(0, tidiedUrl.Length - pageURLProduct.Length);

        return productsFoldersAndSlash + "" + template;
    }

    [CheckPermission("MelveVo.CMSManager")]
    public IActionResult ClearLogFile()
    {
        _allaVex.ClearLogFile();
        return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
    }

    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> GetLogFile()
    {
        byte[]? logByte = await _allaVex.ReadAllBytesAsync();

        if (logByte != null)
        {
            return File(logByte, "text/plain", Path.GetFileName(_allaVex.GetLogFilePath()));
        }

        return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
    }

    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ExtendTrial()
    {
        var prw = await _testDataPlugin.RenewTrialPeriodAsync();

        if (!prw)
        {
            await StringToHTML(_testDataPlugin.GetDebug());
            if (_testDataPlugin.HasErrors())
            {
                foreach (string error in _testDataPlugin.GetErrors())
                {
                    ErrorNotification(error);
                }
            }
        }
        else
        {
            SuccessNotification(await _localizationService.GetResourceAsync("MelveVo.CMSManager.Admin.Configuration.ExtendTrialSucsess"));
        }

        return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
    }

    private async Task<CMSPage> GenCMSPage(string name, int pageTemplateId, int parentPageId = 0)
    {
        var route = (await _pageTemplateRepository.Table.Where(t => t.Id == pageTemplateId).FirstAsync()).Route;

        var newPage = new AddPageModel
        {
            Name = name,
            PageTemplateId = pageTemplateId,
            PageURL = string.Empty,
            Enabled = true,
            ParentPageId = parentPageId,
            RouteType = CMSRouteTypes.StandardRoute,
            Route = route,
            FullPath = route
        };

        var page = await _pageProcessingService.AddPageAsync(newPage);

        return page;
    }

    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> CreateSampleData()
    {
        #region CMS Page Templates

        var fredyprRoute = await _pageTemplateRepository.Table.Where(t => t.ViewPath == "FCatalog").FirstAsync();
        var defaultPATemplate = await _pageTemplateRepository.Table.Where(t => t.ViewPath == "FFramework").FirstAsync();
        var s = new CMSPage[2];

        s[0] = await GenCMSPage(PluginPageMetas.CatalogProducts, defaultPATemplate.Id);
        s[1] = await GenCMSPage(PluginPageMetas.EvdevelDictionaryCatalogName, fredyprRoute.Id, s[0].Id);
        
        s[0].IncludeInSitemap = true;
        s[1].IncludeInSitemap = true;
        s[0].LastUpdated = DateTime.Now;
        s[1].LastUpdated = DateTime.Now;


        var urlR = new UrlRecord[2];
        for (int ir = 0; ir < urlR.Length; ir++)
        {
            urlR[ir] = new UrlRecord()
            {
                Id = s[ir].Id,
                EntityId = s[ir].Id,
                EntityName = CMSManagerDefaults.CMSEntityName,
                Slug = s[ir].SeName + "/",
                LanguageId = 0,
                IsActive = true
            };
        }

        await _urlRecordRepository.InsertAsync(urlR);
        s[0].SeName = urlR[0].Slug;
        s[1].SeName = urlR[1].Slug;
        var ps = s;
        await _pageProcessingService.UpdatePageAsync(ps[0]);
        await _pageProcessingService.UpdatePageAsync(ps[1]);
        #endregion

        SuccessNotification("+++");
        return RedirectToAction("Configure", "CMSManagerSettings");
    }
    #endregion
}
