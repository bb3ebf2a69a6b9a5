/*
 * Adds CMS pages to the sitemap whenever a sitemap is built. HandleEventAsync checks the plugin's
 * Enabled setting, then GetUrls loads the current store's pages, keeps those flagged for the
 * sitemap and passes each to GetUrlAsync with the "CMSPageDetails" route and a factory for its
 * SeName. GetUrlAsync builds the absolute main URL. When SEO-friendly language URLs are enabled
 * and the store has more than one language, it also builds one alternate URL per language,
 * rewritten by AddLanguageSeoCodeToUrl. The finished entries are appended to the event's own URL
 * list.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core.Domain.Localization;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Models.Sitemap;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager;

public class SitemapCreatedEventConsumer : IConsumer<SitemapCreatedEvent> {

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IActionContextAccessor _actionContextAccessor;
    private readonly IUrlHelperFactory _urlHelperFactory;
    private readonly IUrlRecordService _urlRecordService;
    private readonly ILanguageService _languageService;
    private readonly IStoreContext _storeContext;
    private readonly IWorkContext _workContext;
    private readonly IPageService _pageService;
    private readonly IPageProcessingService _pageProcessingService;
    private readonly INopUrlHelper _nopUrlHelper;
    private readonly LocalizationSettings _localizationSettings;
    private readonly CMSManagerSettings _cmsManagerSettings;

    public SitemapCreatedEventConsumer(IHttpContextAccessor httpContextAccessor,
       IActionContextAccessor actionContextAccessor,
       IUrlHelperFactory urlHelperFactory,
       IUrlRecordService urlRecordService,
       ILanguageService languageService,
       IStoreContext storeContext,
       IWorkContext workContext,
       IPageService pageService,
       IPageProcessingService pageProcessingService,
       INopUrlHelper nopUrlHelper,
       LocalizationSettings localizationSettings,
       CMSManagerSettings cmsManagerSettings) {

        _httpContextAccessor = httpContextAccessor;
        _actionContextAccessor = actionContextAccessor;
        _urlHelperFactory = urlHelperFactory;
        _urlRecordService = urlRecordService;
        _languageService = languageService;
        _storeContext = storeContext;
        _workContext = workContext;
        _pageService = pageService;
        _pageProcessingService = pageProcessingService;
        _nopUrlHelper = nopUrlHelper;
        _localizationSettings = localizationSettings;
        _cmsManagerSettings = cmsManagerSettings;
    }

    /// <summary>
    /// The store's SslEnabled flag picks the scheme, and passing a scheme to RouteUrl makes it
    /// return an absolute URL rather than a relative path.
    /// </summary>
    private async Task<string> GetSchemeAsync()
        => (await _storeContext.GetCurrentStoreAsync()).SslEnabled ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;

    /// <summary>
    /// Returns null for a null or empty URL, and the caller drops those. Otherwise it removes any
    /// language code already in the path, adds the code for lang, and then rejoins the path with
    /// the original scheme and host. PathBase is passed to both steps so that an application
    /// mounted under a sub-path keeps its prefix.
    /// </summary>
    private string AddLanguageSeoCodeToUrl(string url, Language lang) {

        if (string.IsNullOrEmpty(url))
            return null;

        var pathBase = _httpContextAccessor.HttpContext.Request.PathBase;

        var urlAuthority = new Uri(url).GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);

        var urlPath = new Uri(url).PathAndQuery.RemoveLanguageSeoCodeFromUrl(pathBase, true).AddLanguageSeoCodeToUrl(pathBase, true, lang);

        return new Uri(new Uri(urlAuthority), urlPath).ToString();
    }

    /// <summary>
    /// A new helper is built from the current action context on each call, so this only works while
    /// a request with an action context is active.
    /// </summary>
    private IUrlHelper GetUrlHelper() => _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);

    /// <summary>
    /// The route-parameter factory is called with null for the main URL and with a language id for
    /// each alternate URL, so the SeName can differ per language.
    /// </summary>
    private async Task<SitemapUrlModel> GetUrlAsync(
       string routeName,
       Func<int?, Task<object>> getRouteParamsAwait = null,
       DateTime? dateTimeUpdatedOn = null,
       UpdateFrequency updateFreq = UpdateFrequency.Weekly) {

        var url = GetUrlHelper().RouteUrl(routeName, getRouteParamsAwait == null ? null : await getRouteParamsAwait(null), await GetSchemeAsync());
        var store = await _storeContext.GetCurrentStoreAsync();
        // Pages without an update time are stamped with the current UTC time.
        var updateTime = dateTimeUpdatedOn ?? DateTime.UtcNow;

        IList<Language> languages = _localizationSettings.SeoFriendlyUrlsForLanguagesEnabled
           ? await _languageService.GetAllLanguagesAsync(storeId: store.Id)
           : null;

        // If language URLs are disabled or the store has only one language, alternates add
        // nothing, so the list is left empty.
        if (languages is null or { Count: 1 })
            return new SitemapUrlModel(url, new List<string>(), updateFreq, updateTime);

        // Languages are handled one at a time in order. Each one regenerates the route with its
        // own id before its language code is applied.
        var result = await languages
           .ToAsyncEnumerable()
           .SelectAwait(async lang => {
               var currentUrl = GetUrlHelper().RouteUrl(routeName, getRouteParamsAwait == null ? null : await getRouteParamsAwait(lang.Id), await GetSchemeAsync());
               return AddLanguageSeoCodeToUrl(currentUrl, lang);
           }).Where(value => !string.IsNullOrEmpty(value))
           .ToListAsync()
           ;

        return new SitemapUrlModel(url, result, updateFreq, updateTime);
    }

    private async Task<IEnumerable<SitemapUrlModel>> GetUrls() {

        var store = await _storeContext.GetCurrentStoreAsync();
        var customer = await _workContext.GetCurrentCustomerAsync();
        var pages = await _pageService.GetAllPagesAsync(storeId: store.Id);

        // Only pages whose IncludeInSitemap is explicitly true are kept. The current customer is
        // passed along so the path is resolved in that customer's context.
        return await pages.ToList().FindAll(t => t.IncludeInSitemap == true)
           .ToAsyncEnumerable()
           .SelectAwait(async page => {
               return await GetUrlAsync(
                  "CMSPageDetails",
                  async lang => new { SeName = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, customer, lang) },
									page.UpdatedOnUtc)
               ;
           })
           .ToListAsync()
           ;
    }

    public async Task HandleEventAsync(SitemapCreatedEvent eventMessage) {

        // When the plugin is disabled, the sitemap is left exactly as the event delivered it.
        if (!_cmsManagerSettings.Enabled)
            return;

        ((List<SitemapUrlModel>)eventMessage.SitemapUrls).AddRange(await GetUrls());

    }

}
