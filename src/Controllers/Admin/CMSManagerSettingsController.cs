/*
 * An admin controller for the plugin's settings area that serves log-file actions and a trial
 * renewal request, each gated by the "MelveVo.CMSManager" permission. Clearing and downloading the
 * log are delegated to _allaVex, and every action except a successful download ends by redirecting
 * to Configure in the admin area. The trial action calls _testDataPlugin; on failure it appends
 * the debug text to a dated file through StringToHTML and raises one error notification per
 * reported error, and on success it shows a localized success message.
 */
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

    /// <summary>
    /// Copied once from the plugin settings in the constructor, so a settings change made after
    /// this controller is built is not seen by it.
    /// </summary>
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
        // The message is both part of the file name and the file's content, so the path is folder
        // + date notation + message + extension.
        string httpContent = PluginLog.Folder + PluginHelpers.GetDateNotation() + message + PluginLog.Extension;
        // AppendText throws if the folder is missing, so the directory is created first; this does
        // nothing when it already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(httpContent));

        // AppendText creates the file when absent and otherwise appends to it.
        await using StreamWriter streamWriter = System.IO.File.AppendText(httpContent);
        await streamWriter.WriteAsync(message);
        streamWriter.Close();
    }
    #endregion
    #region Private method - views
    private const string View_Configure = "Configure";

    /// <summary>
    /// Maps a view name to an admin area path, e.g. "Configure" gives
    /// "~/Areas/Admin/Views/Configure.cshtml".
    /// </summary>
    private static string GetPath(string view) => $"~/Areas/Admin/Views/{view}.cshtml";
    #endregion

    #region Methods
    /// <summary>
    /// Swaps a trailing SE name for a new one, matching case-insensitively, e.g. "/shop/about-us/"
    /// with "about-us" → "company" trims to "/shop/about-us", strips the suffix and returns
    /// "/shop/company". The match is on raw text rather than whole segments, so "/shop/my-about-us"
    /// becomes "/shop/my-company". A null or whitespace URL, or one that does not end with the old
    /// name, is returned unchanged, trailing slash included.
    /// </summary>
    private static string NewUrlFromOldWithPageReplacement(string? oldURL, string oldSeName, string newSeName)
    {
        if (string.IsNullOrWhiteSpace(oldURL))
        {
            return oldURL;
        }

        //Trim the URL
        string tidiedUrl = oldURL.TrimEnd('/');

        // Concatenating with "" turns a null oldSeName into an empty string, which every URL ends
        // with, so the new name is then appended to the trimmed URL.
        string oldSegment = "" + oldSeName;

        if (!tidiedUrl.EndsWith(oldSegment, StringComparison.InvariantCultureIgnoreCase))
        {
            return oldURL;
        }

        string urlPrefix = tidiedUrl.Substring(0, tidiedUrl.Length - oldSegment.Length);

        return urlPrefix + newSeName;
    }

    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public IActionResult ClearLogFile()
    {
        _allaVex.ClearLogFile();
        return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
    }

    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> GetLogFile()
    {
        // A null result means there is nothing to send, and the action falls back to the Configure
        // redirect.
        byte[]? logByte = await _allaVex.ReadAllBytesAsync();

        if (logByte != null)
        {
            // The download is named after the file name part of the log file path.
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
            // Runs only on a failed renewal, writing the debug text before any errors are
            // reported.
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
            // The resource key is used exactly as spelled.
            SuccessNotification(await _localizationService.GetResourceAsync("MelveVo.CMSManager.Admin.Configuration.ExtendTrialSucsess"));
        }

        return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
    }
    #endregion
}
