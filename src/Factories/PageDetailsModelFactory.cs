/*
 * Builds the view models for the CMS plugin's public pages: simple page details, grouped and root
 * listing pages, page overview lists, the navigation tree, breadcrumbs and template view paths.
 * The details and listing builders fill their models from localized page fields and from the page
 * processing service. They then call the breadcrumb builders, which also produce a schema.org
 * BreadcrumbList JSON-LD string, and the overview builder, which shortens descriptions and
 * attaches thumbnails. Picture models and page breadcrumbs are kept in the static cache, so a
 * cache hit skips every lookup inside, including debug logging. Store, customer and URL helper are
 * read from the current request context on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Web.Factories;
using Nop.Web.Models.JsonLD;
using Nop.Web.Models.Media;
using Newtonsoft.Json;
using Nop.Core.Domain.Customers;
using Nop.Web.Models.Common;

namespace MelveVo.Plugin.Misc.CMSManager.Factories
{
    /// <summary>
    /// Each public method reads the current request's store, customer and language itself, so
    /// callers pass only the page and the paging command.
    /// </summary>
    public class PageDetailsModelFactory : IPageDetailsModelFactory
    {
        #region Fields

        private readonly IActionContextAccessor _actionContextAccessor;
        private readonly IUrlHelperFactory _urlHelperFactory;
        private readonly ICommonModelFactory _commonModelFactory;
        private readonly IPageService _pageService;
        private readonly IPageProcessingService _pageProcessingService;
        private readonly IPageCommentService _pageCommentService;
        private readonly ICustomerService _customerService;
        private readonly IPictureService _pictureService;
        private readonly ILocalizationService _localizationService;
        private readonly IPageTemplateService _pageTemplateService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly IWorkContext _workContext;
        private readonly IWebHelper _webHelper;
        private readonly IStoreContext _storeContext;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly MediaSettings _mediaSettings;
        private readonly CaptchaSettings _captchaSettings;
        private readonly CustomerSettings _customerSettings;
        private readonly SeoSettings _seoSettings;
        private readonly CMSManagerSettings _cmsManagerSettings;
        /// <summary>
        /// Logger used only by LogDetails, so nothing reaches it unless the debug flag is on.
        /// </summary>
        private readonly AllaVex _allaVex;
        /// <summary>
        /// A bool copied once from the settings, so a later settings change is seen only by a newly
        /// constructed factory.
        /// </summary>
        private bool _showDebugInfo;

        #endregion

        #region Ctor

        public PageDetailsModelFactory(IActionContextAccessor actionContextAccessor, IUrlHelperFactory urlHelperFactory, ICommonModelFactory commonModelFactory, IPageService pageService, IPageProcessingService pageProcessingService, IPageCommentService pageCommentService, ICustomerService customerService, IPictureService pictureService, ILocalizationService localizationService, IPageTemplateService pageTemplateService, IUrlRecordService urlRecordService, IGenericAttributeService genericAttributeService, IWorkContext workContext, IWebHelper webHelper, IStoreContext storeContext, IStaticCacheManager staticCacheManager, IDateTimeHelper dateTimeHelper, MediaSettings mediaSettings, CaptchaSettings captchaSettings, CustomerSettings customerSettings, SeoSettings seoSettings, CMSManagerSettings cmsManagerSettings, AllaVex allaVex)
        {
            _actionContextAccessor = actionContextAccessor;
            _urlHelperFactory = urlHelperFactory;
            _commonModelFactory = commonModelFactory;
            _pageService = pageService;
            _pageProcessingService = pageProcessingService;
            _pageCommentService = pageCommentService;
            _customerService = customerService;
            _pictureService = pictureService;
            _localizationService = localizationService;
            _pageTemplateService = pageTemplateService;
            _urlRecordService = urlRecordService;
            _genericAttributeService = genericAttributeService;
            _workContext = workContext;
            _webHelper = webHelper;
            _storeContext = storeContext;
            _staticCacheManager = staticCacheManager;
            _dateTimeHelper = dateTimeHelper;
            _mediaSettings = mediaSettings;
            _captchaSettings = captchaSettings;
            _customerSettings = customerSettings;
            _seoSettings = seoSettings;
            _cmsManagerSettings = cmsManagerSettings;
            _showDebugInfo = _cmsManagerSettings.showDebugInfo;
            _allaVex = allaVex;
        }

        #endregion

        #region Local Functions

        /// <summary>
        /// Central switch for the debug output in this class; callers may build their message
        /// first, but nothing is written when _showDebugInfo is false.
        /// </summary>
        private async Task LogDetails(string message)
        {
            if (_showDebugInfo)
                await _allaVex.LogMessageAsync(message);
        }

        private string SanitizeJsonString(string json)
        {
            // Normalize line breaks
            json = json.Replace("\r\n", "\\n");
            json = json.Replace("\n", "\\n");
            json = Regex.Replace(json, "\t", "\\n");

            json = Regex.Replace(json, "orderby", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            json = Regex.Replace(json, "&#39;", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            var jsonLdBuilder = new StringBuilder(json);
            foreach (var pattern in new[]
            {
                "\"item\":\"", "\"name\":\"", "\"@id\":\"", "\"position\":\"",
                "\"@id\":\"", "\"@type\":\"", "\"@context\":\"",
                "\"description\":\"",  "\"seoName\":\""
            })
            {
                jsonLdBuilder.Replace(pattern, pattern.Replace("\"", ""));
            }

            jsonLdBuilder.Replace("\"price\":null", "\"price\":\"\"");
            jsonLdBuilder.Replace("\"\"{", "\"{");
            jsonLdBuilder.Replace("}\"\"", "}\"");

            return Regex.Replace(jsonLdBuilder.ToString(), @",\s*(\}|\])", "$1");
        }

        /// <summary>
        /// Makes a value usable inside a JSON string literal by turning each quote into a space,
        /// e.g. Say "hi" becomes Say  hi with spaces where the quotes were; null and empty input
        /// come back unchanged.
        /// </summary>
        private string FixQuotes(string inputString, char quoteChar = '"')
        {
            if (string.IsNullOrEmpty(inputString))
                return inputString;

            return inputString.Replace(quoteChar, ' ');//replace " with one space
        }

        /// <summary>
        /// Builds the thumbnail picture model for a page through the static cache, so the picture
        /// lookup and both URL calls run only on a cache miss.
        /// </summary>
        private async Task<PictureModel> PrepareDefaultPictureModelAsync(CMSPage page, string name, int? pageThumbPictureSize = null)
        {
            // Size resolution: null takes ThumbPictureSize from settings, a negative value such as
            // -1 also falls back to it, and 0 is kept as given, which is what the simple page
            // details path passes.
            var pictureSize = pageThumbPictureSize ?? _cmsManagerSettings.ThumbPictureSize;

            if (pictureSize < 0)
                pictureSize = _cmsManagerSettings.ThumbPictureSize;

            //prepare picture model
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageDefaultPictureModelKey, page,
                pictureSize, await _workContext.GetWorkingLanguageAsync(), _webHelper.IsCurrentConnectionSecured(), await _storeContext.GetCurrentStoreAsync());

            // The key combines page, size, working language, secure connection and current store,
            // so the same page asked for at size 0 and at the thumb size, or over HTTP and HTTPS,
            // is stored in separate entries.
            return await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var picture = await _pictureService.GetPictureByIdAsync(page.PictureId);

                // FullSizeImageUrl always asks for size 0 while ImageUrl uses the resolved size;
                // title and alternate text put the page name into the {0} slot of their localized
                // resources.
                return new PictureModel
                {
                    FullSizeImageUrl = (await _pictureService.GetPictureUrlAsync(picture, 0, true, null, PictureType.Entity))
                    .Url,
                    ImageUrl = (await _pictureService.GetPictureUrlAsync(picture, pictureSize, true, null, PictureType.Entity)).Url,
                    Title = string.Format(await _localizationService.GetResourceAsync("NopCMS.Default.Picture.TitleAttribute"), name),
                    AlternateText = string.Format(await _localizationService.GetResourceAsync("NopCMS.Default.Picture.AlternateTextAttribute"), name)
                };
            });
        }

        #endregion

        #region Methods

        #region Prepare Breadcrumbs

        /// <summary>
        /// Serializes the crumbs of a breadcrumb model as a schema.org BreadcrumbList; returns null
        /// when microdata is off, when model is null or when it has no items, and callers store
        /// that null in JsonLd.
        /// </summary>
        protected virtual string PrepareBreadcrumbJsonLd(PageBreadCrumbModel model)
        {
            if (!_seoSettings.MicrodataEnabled || model == null || !model.Items.Any())
                return null;

            // JSON-LD
            var breadcrumbList = new JsonLdBreadcrumbListModel();
            // With crumbs Home, root and page, the positions come out as 1, 2 and 3, following the
            // order of model.Items.
            var position = 1; // Starts at 1 for Schema.org compliance

            foreach (var item in model.Items)
            {
                breadcrumbList.ItemListElement.Add(new JsonLdBreadcrumbListItemModel
                {
                    Position = position++, // Auto-increment
                    Item = new JsonLdBreadcrumbItemModel
                    {
                        Id = item.AbsoluteUrl,
                        Name = item.Name
                    }
                });
            }
            // Ignoring nulls drops empty properties, e.g. a tag crumb whose AbsoluteUrl is null is
            // written with its name but without an Id.
            return JsonConvert.SerializeObject(breadcrumbList, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Name for the root crumb: the root page title when one is set, otherwise a localized
        /// fallback chosen by IncludeHomePageInBreadcrumb.
        /// </summary>
        protected virtual async Task<string> GetRootCrumbNameAsync()
        {
            //get page name
            var rootCrumbName = (await _pageProcessingService.GetRootPageTitleAsync(false));
            if (!string.IsNullOrWhiteSpace(rootCrumbName))
                return rootCrumbName;

            //if this setting is enabled, change the name
            var resKey = (_cmsManagerSettings.IncludeHomePageInBreadcrumb)
                ? "NopCMS.Default.Breadcrumb.Home"
                : "NopCMS.Default.Breadcrumb.Top";

            // When the setting is on, this gives the Home text; when off, the Top text.
            return await _localizationService.GetResourceAsync(resKey);
        }

        /// <summary>
        /// Prepare listing page breadcrumb model
        /// </summary>
        /// <param name="currentName">Current name</param>
        /// <param name="currentRouteName">Current route name</param>
        /// <param name="currentRouteValues">Current route values (may be null)</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the page breadcrumb model
        /// </returns>
        public virtual async Task<PageBreadCrumbModel> PrepareListingBreadCrumbModelAsync(string currentName = null, string currentRouteName = null, object currentRouteValues = null)
        {
            // Starts disabled; it is only switched on below once there are at least two crumbs.
            var model = new PageBreadCrumbModel
            {
                Enabled = false
            };

            var store = await _storeContext.GetCurrentStoreAsync();
            var urlHelper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
            // The scheme for absolute URLs comes from the store's SSL flag, not from the current
            // connection.
            var protocol = store.SslEnabled ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;

            //Determine if the current page is the root page
            var rootSeName = await _pageProcessingService.GetRootSeNameAsync();
            // An empty currentName means the listing is the root page itself, so its root crumb
            // gets no link and an empty SeName; otherwise the root crumb links to the root route
            // and a second crumb is added for the current listing.
            var isRootPage = string.IsNullOrEmpty(currentName);

            //Root Page
            model.Items.Add(new PageBreadCrumbModel.BreadCrumbItem
            {
                Id = 0,
                Name = await GetRootCrumbNameAsync(),
                SeName = isRootPage ? "" : rootSeName,
                Url = isRootPage
                    ? null
                    : urlHelper.RouteUrl(CMSManagerDefaults.RootRouteName, new { rootSeName }),
                AbsoluteUrl = urlHelper.RouteUrl(CMSManagerDefaults.RootRouteName, new { rootSeName }, protocol)
            });

            //Grouped Page
            if (!isRootPage)
            {
                // Crumb for the current listing, e.g. a tag; it has no relative link, and its
                // absolute URL is built only when a route name is given, otherwise it is null.
                model.Items.Add(new PageBreadCrumbModel.BreadCrumbItem
                {
                    Id = 0,
                    Name = currentName,
                    SeName = "",
                    Url = "",
                    AbsoluteUrl = string.IsNullOrEmpty(currentRouteName) ? null : urlHelper.RouteUrl(currentRouteName, currentRouteValues, protocol)
                });
            }

            // The Home crumb goes in at index 0, ahead of the root crumb, and links to the
            // Homepage route.
            if (_cmsManagerSettings.IncludeHomePageInBreadcrumb)
            {
                model.Items.Insert(0, new PageBreadCrumbModel.BreadCrumbItem
                {
                    Id = 0,
                    Name = await _localizationService.GetResourceAsync("NopCMS.Default.Breadcrumb.Home"),
                    SeName = "",
                    Url = urlHelper.RouteUrl("Homepage"),
                    AbsoluteUrl = urlHelper.RouteUrl("Homepage", null, protocol)
                });
            }

            // Example: the plain root listing with the Home setting off has one crumb, so it
            // returns disabled and JsonLd stays null; a tag listing has root plus tag, two crumbs,
            // so it is enabled.
            if (model.Items.Count < 2)
                return model;

            model.Enabled = true;
            // Set after Enabled and after every crumb is in place, so the JSON-LD positions match
            // the final order including Home.
            model.JsonLd = PrepareBreadcrumbJsonLd(model);

            return model;
        }

        /// <summary>
        /// Builds the breadcrumb trail for a real page: a simple page is shown under its default
        /// group page, preceded by the root crumb and optionally Home, and the result is cached.
        /// </summary>
        protected async Task<PageBreadCrumbModel> GetPageBreadCrumbModelAsync(CMSPage page)
        {
            // An unsaved page (Id 0) or null gets a disabled model without touching the cache.
            if (page == null || page.Id == 0)
                return new PageBreadCrumbModel
                {
                    Enabled = false
                };

            var store = await _storeContext.GetCurrentStoreAsync();
            var customer = await _workContext.GetCurrentCustomerAsync();
            var customerRolesIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            // The key uses page, language Id, the customer's role Ids joined with commas, and
            // store Id, so customers with the same role set share one cached trail.
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageBreadcrumbModelKey,
                page, (await _workContext.GetWorkingLanguageAsync()).Id, string.Join(",", customerRolesIds), store.Id);

            // The factory below runs only on a cache miss, and whatever it returns is cached,
            // including the disabled models from its early exits.
            return await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                // Returning early from this local function yields a disabled model with no items.
                async Task<PageBreadCrumbModel> pageBreadCrumbModelFactory()
                {
                    var model = new PageBreadCrumbModel
                    {
                        Enabled = false
                    };

                    //get current page
                    var currentPage = page;

                    //get default page group
                    if (page.PageType == PageType.SimplePage)
                    {
                        // A simple page's trail is taken from its default group; 0 means the page
                        // has none for this store and customer, so no breadcrumb is shown.
                        var defaultGroupPageId = await _pageProcessingService.GetDefaultPageGroupAsync(page, store.Id, customer);
                        if (defaultGroupPageId == 0)
                            return model;

                        // The trail is built from the group page; if that Id no longer loads, the
                        // model stays disabled.
                        currentPage = await _pageService.GetPageByIdAsync(defaultGroupPageId);

                        if (currentPage == null)
                            return model;
                    }

                    // Unlike the relative Url values, every AbsoluteUrl below uses the scheme
                    // chosen from store.SslEnabled.
                    var urlHelper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
                    var protocol = store.SslEnabled ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;

                    //displayed pages
                    var displayedPages = await _pageProcessingService.GetPageBreadCrumbAsync(currentPage);

                    //Root Page
                    if (displayedPages.Any() && !displayedPages[0].HasPersonalTree)
                    {
                        // The root crumb is added only when there is a trail and its first page
                        // has no personal tree; pages with a personal tree start their trail
                        // without it.
                        var rootSeName = await _pageProcessingService.GetRootSeNameAsync();

                        model.Items.Add(new PageBreadCrumbModel.BreadCrumbItem
                        {
                            Id = 0,
                            Name = await GetRootCrumbNameAsync(),
                            SeName = rootSeName,
                            Url = urlHelper.RouteUrl(CMSManagerDefaults.RootRouteName, new { rootSeName }),
                            AbsoluteUrl = urlHelper.RouteUrl(CMSManagerDefaults.RootRouteName, new { rootSeName }, protocol)
                        });
                    }

                    // Each page of the trail gets a crumb whose SeName is its URL path for this
                    // store and customer, plus an absolute link on the CMSPageDetails route.
                    foreach (var displayedPage in displayedPages)
                    {
                        var pageUrl = await _pageProcessingService.GetPageUrlPathAsync(displayedPage, store.Id, customer);

                        var pageModel = new PageBreadCrumbModel.BreadCrumbItem
                        {
                            Id = displayedPage.Id,
                            Name = await _localizationService.GetLocalizedAsync(displayedPage, x => x.Name),
                            SeName = pageUrl,
                            AbsoluteUrl = urlHelper.RouteUrl("CMSPageDetails", new { SeName = pageUrl }, protocol)
                        };

                        // The crumb for the requested page itself is left unlinked with an empty
                        // SeName; every other crumb gets a relative Url.
                        if (page.Id == displayedPage.Id)
                            pageModel.SeName = "";
                        else
                            pageModel.Url = urlHelper.RouteUrl("CMSPageDetails", new { SeName = pageUrl });

                        model.Items.Add(pageModel);
                    }

                    //current page
                    if (model.Items.Any())
                    {
                        // A page that is not grouped is appended as the last crumb, unlinked but
                        // with its own absolute URL; a grouped page gets no extra item here.
                        if (page.PageType != PageType.GroupedPage)
                        {
                            var pageUrl = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, customer);

                            model.Items.Add(new PageBreadCrumbModel.BreadCrumbItem
                            {
                                Id = page.Id,
                                Name = await _localizationService.GetLocalizedAsync(page, x => x.Name),
                                SeName = "",
                                Url = "",
                                AbsoluteUrl = urlHelper.RouteUrl("CMSPageDetails", new { SeName = pageUrl }, protocol)
                            });
                        }

                        //add home page
                        if (_cmsManagerSettings.IncludeHomePageInBreadcrumb)
                            model.Items.Insert(0, new PageBreadCrumbModel.BreadCrumbItem
                            {
                                Id = 0,
                                Name = await _localizationService.GetResourceAsync("NopCMS.Default.Breadcrumb.Home"),
                                SeName = "",
                                Url = urlHelper.RouteUrl("Homepage"),
                                AbsoluteUrl = urlHelper.RouteUrl("Homepage", null, protocol)
                            });

                        //Enable the Breadcrumb model
                        model.Enabled = true;

                        //JSON-LD
                        model.JsonLd = PrepareBreadcrumbJsonLd(model);
                    }

                    // Logged only when the trail is built, i.e. on a cache miss; served cache hits
                    // produce no log.
                    if (_showDebugInfo)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine($"Breadcrumbs for the page with Id: {page.Id}");
                        foreach (var item in model.Items)
                            sb.AppendLine($"Item ({item.Id}): SeName: {item.SeName} Url: {item.Url} AbsoluteUrl: {item.AbsoluteUrl}");
                        sb.AppendLine($"JSON-LD: {model.JsonLd}");

                        await LogDetails(sb.ToString());
                    }

                    return model;
                }

                return await pageBreadCrumbModelFactory();
            });
        }

        #endregion
        
        /// <summary>
        /// Picks the Razor view name for a page: the stored template's ViewPath when it loads and
        /// matches the page type, otherwise a fixed group or simple view; null means the root
        /// listing and gets the group view.
        /// </summary>
        public virtual async Task<string> PreparePageTemplateViewPathAsync(CMSPage page)
        {
            if (page == null)
                return "PageTemplate.Group";

            async Task<CMSPageTemplate> getPageTemplate()
            {
                var template = await _pageTemplateService.GetPageTemplateByIdAsync(page.PageTemplateId);
                // An unknown template Id falls back to the first template registered for the
                // page's type.
                if (template == null)
                    template = (await _pageTemplateService.GetAllPageTemplatesAsync((int)page.PageType)).FirstOrDefault();

                return template;
            }

            var pageTemplate = await getPageTemplate();

            if (pageTemplate == null)
            {
                if (page.PageType == PageType.GroupedPage)
                    return "PageTemplate.Group";

                // Only a page that is not grouped and has no usable template at all reaches this
                // exception; a grouped page falls back to the group view.
                throw new Exception("No page template could be loaded");
            }

            // A template of the other type is not used, e.g. a simple page pointing at a grouped
            // template renders with PageTemplate.Simple.
            if (page.PageType != pageTemplate.PageType)
            {
                if (page.PageType == PageType.GroupedPage)
                    return "PageTemplate.Group";

                return "PageTemplate.Simple";
            }

            return pageTemplate.ViewPath;
        }

        /// <summary>
        /// Prepare the simple page overview models
        /// </summary>
        /// <param name="pages">Pages</param>
        /// <param name="preparePictureModel">Whether to prepare the picture model</param>
        /// <param name="pageThumbPictureSize">Page thumb picture size (longest side)</param>
        /// <param name="descriptionCharSize">Description size; pass null to use the default value of the plugin settings</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the list of page overview model
        /// </returns>
        public virtual async Task<IEnumerable<PageOverviewModel>> PreparePageOverviewModelsAsync(IEnumerable<CMSPage> pages, bool preparePictureModel = true, int? pageThumbPictureSize = null, int? descriptionCharSize = null)
        {
            // Builds one overview model per page, in the order given; a null sequence throws, and
            // an empty one gives an empty list.
            if (pages == null)
                throw new ArgumentNullException(nameof(pages));

            var models = new List<PageOverviewModel>();
            foreach (var page in pages)
            {
                var model = new PageOverviewModel
                {
                    Id = page.Id,
                    Name = await _localizationService.GetLocalizedAsync(page, x => x.Name),
                    ShortDescription = await _localizationService.GetLocalizedAsync(page, x => x.ShortDescription),
                    Author = await _localizationService.GetLocalizedAsync(page, x => x.Author),
                };

                // Store and customer are fetched again for each page; they feed the per-customer
                // URL path in SeName.
                var store = await _storeContext.GetCurrentStoreAsync();
                var customer = await _workContext.GetCurrentCustomerAsync();
                model.SeName = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, customer);

                model.DateUserTimeZone = await _dateTimeHelper.ConvertToUserTimeAsync(page.DateUtc, DateTimeKind.Utc);

                model.AllowComments = page.AllowComments;
                // Tags come from the page's own tag string through ParseTags, and the comment
                // count is the stored CommentCount rather than a fresh count.
                model.Tags = page.ParseTags().ToList();
                model.NumberOfComments = page.CommentCount;

                //prepare short description
                if (string.IsNullOrWhiteSpace(model.ShortDescription))
                {
                    //or simply get full CMSPage decription
                    var fullDescription = await _localizationService.GetLocalizedAsync(page, x => x.FullDescription);

                    // Only used when the short description is blank; an empty full description
                    // leaves the short one as it was.
                    if (!string.IsNullOrEmpty(fullDescription))
                    {
                        // A descriptionCharSize argument wins over the setting, and a zero or
                        // negative result falls back to 240.
                        var maxDescriptionLength = descriptionCharSize ?? _cmsManagerSettings.CharsInSmallDescription;

                        if (maxDescriptionLength <= 0)
                            maxDescriptionLength = 240;

                        // Cut at the first space at or after the limit, e.g. limit 240, a
                        // 300-character text with its next space at index 245 becomes its first
                        // 245 characters plus "..."; with no space after index 240, or with text
                        // shorter than 240, the full description is kept.
                        var i = 0;
                        if (fullDescription.Length >= maxDescriptionLength)
                            i = fullDescription.IndexOf(' ', maxDescriptionLength);

                        if (i > 0)
                            model.ShortDescription = fullDescription.Substring(0, i) + "...";
                        else
                            model.ShortDescription = fullDescription;
                    }
                }

                //prepare picture model
                if (preparePictureModel)
                {
                    // Size resolution and caching happen in PrepareDefaultPictureModelAsync;
                    // passing false leaves PictureModel unset.
                    model.PictureModel = await PrepareDefaultPictureModelAsync(page, model.Name, pageThumbPictureSize);
                }

                models.Add(model);
            }

            return models;
        }

        /// <summary>
        /// Prepare the simple page details model
        /// </summary>
        /// <param name="model">Simple page details model</param>
        /// <param name="page">CMSPage</param>
        /// <param name="prepareComments">>Whether to prepare the comment model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the simple page details model
        /// </returns>
        public virtual async Task<SimplePageDetailsModel> PrepareSimplePageDetailsModelAsync(SimplePageDetailsModel model, CMSPage page, bool prepareComments = false)
        {
            // Fills a details model for one simple page: localized texts, URL path, user-time
            // date, cached breadcrumb, social tags, the Product JSON-LD script and optionally the
            // comment list; a null model is replaced by a new one.
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            if (model == null)
                model = new SimplePageDetailsModel();

            model.Id = page.Id;
            model.Name = await _localizationService.GetLocalizedAsync(page, x => x.Name);
            model.ShortDescription = await _localizationService.GetLocalizedAsync(page, x => x.ShortDescription);
            model.FullDescription = await _localizationService.GetLocalizedAsync(page, x => x.FullDescription);
            model.Author = await _localizationService.GetLocalizedAsync(page, x => x.Author);
            model.MetaTitle = await _localizationService.GetLocalizedAsync(page, x => x.MetaTitle);
            model.MetaDescription = await _localizationService.GetLocalizedAsync(page, x => x.MetaDescription);
            model.MetaKeywords = await _localizationService.GetLocalizedAsync(page, x => x.MetaKeywords);

            var store = await _storeContext.GetCurrentStoreAsync();
            var customer = await _workContext.GetCurrentCustomerAsync();

            // SeName is the page's URL path for this store and customer; the JSON-LD step below
            // builds the page URL from it, so it must be set first.
            model.SeName = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, customer);
            model.CurrentStoreName = await _localizationService.GetLocalizedAsync(store, x => x.Name);
            model.DateUserTimeZone = await _dateTimeHelper.ConvertToUserTimeAsync(page.DateUtc, DateTimeKind.Utc);
                       
            // Comes from the cache shared by role set, language and store.
            model.Breadcrumb = await GetPageBreadCrumbModelAsync(page);

            model.AllowComments = page.AllowComments;
            model.Tags = page.ParseTags().ToList();
            model.NumberOfComments = page.CommentCount;
            model.OpenGraphMetaTags = _seoSettings.OpenGraphMetaTags;
            model.TwitterMetaTags = _seoSettings.TwitterMetaTags;
            // The picture is loaded only when Open Graph or Twitter tags are on, at size 0;
            // without it the JSON-LD image object has no url.
            if (_seoSettings.OpenGraphMetaTags || _seoSettings.TwitterMetaTags)
            {
                model.PictureModel = await PrepareDefaultPictureModelAsync(page, model.Name, 0);
            }

            // Must run after PictureModel, SeName, Name and Author are set, since the script reads
            // all four from the model.
            model.LdJsonScript = await PreparePageLdJsonScriptAsync(model, page);

            // The captcha flag reuses the blog comment page setting for page comments.
            model.AddNewComment.DisplayCaptcha = _captchaSettings.Enabled && _captchaSettings.ShowOnBlogCommentPage;

            if (prepareComments)
            {
                // Comments are fetched for this page in one large request and shown oldest first
                // by CreatedOnUtc.
                foreach (var pageComment in (await _pageCommentService.GetAllPageCommentsAsync(0, page.Id, 0, int.MaxValue - 1))
                    .OrderBy(pr => pr.CreatedOnUtc))
                {
                    // A comment whose customer no longer loads is shown under the localized guest
                    // name, with no profile link and no avatar.
                    var commentCustomer = await _customerService.GetCustomerByIdAsync(pageComment.CustomerId);

                    // Profile links are allowed only when the setting is on and the author is a
                    // registered, non-guest customer.
                    var pageCommentModel = new PageCommentModel
                    {
                        Id = pageComment.Id,
                        CustomerId = pageComment.CustomerId,
                        CustomerName = commentCustomer == null ? await _localizationService.GetResourceAsync("Customer.Guest") : await _customerService.FormatUsernameAsync(commentCustomer),
                        CommentText = pageComment.CommentText,
                        CreatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(pageComment.CreatedOnUtc, DateTimeKind.Utc),
                        AllowViewingProfiles = _customerSettings.AllowViewingProfiles && commentCustomer != null && !await _customerService.IsGuestAsync(commentCustomer)
                    };

                    // The avatar URL is built from the picture Id stored as a generic attribute on
                    // the customer; DefaultAvatarEnabled controls whether a default avatar is used
                    // when there is none.
                    if (_customerSettings.AllowCustomersToUploadAvatars && commentCustomer != null)
                    {
                        var customerAvatarUrl = await _pictureService.GetPictureUrlAsync(
                                await _genericAttributeService.GetAttributeAsync<int>(commentCustomer, NopCustomerDefaults.AvatarPictureIdAttribute),
                                _mediaSettings.AvatarPictureSize,
                                _customerSettings.DefaultAvatarEnabled,
                                defaultPictureType: PictureType.Avatar);

                        pageCommentModel.CustomerAvatarUrl = customerAvatarUrl;
                    }

                    model.Comments.Add(pageCommentModel);
                }
            }

            return model;
        }


        /// <summary>
        /// Writes a complete script tag holding a schema.org Product object for the page; text
        /// values pass through FixQuotes so a quote in a name cannot end the JSON string, while
        /// URLs are written as they are.
        /// </summary>
        private async Task<string> PreparePageLdJsonScriptAsync(SimplePageDetailsModel model, CMSPage page)
        {
            var sb = new StringBuilder();
            var urlHelper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);

            sb.AppendLine("<script type=\"application/ld+json\">");
            sb.AppendLine("{");
            sb.AppendLine("\"@context\": \"https://schema.org\",");
            sb.AppendLine("\"@type\": \"Product\",");
            // The "Product" type and the "brand", "seller" and "logo" objects carry the page name,
            // author or store name, and store logo.
            sb.AppendLine(string.Format("\"name\": \"{0}\",", FixQuotes(model.Name)));

            var author = model.Author;
            var store = await _storeContext.GetCurrentStoreAsync();
            // A page without an author uses the store name as the brand name.
            if (string.IsNullOrWhiteSpace(author))
                author = store.Name;

            // Unlike the breadcrumbs, the scheme here follows the current connection, not the
            // store's SSL flag.
            var pageUrl = urlHelper.RouteUrl("CMSPageDetails", new { SeName = model.SeName },
                _webHelper.IsCurrentConnectionSecured() ? Uri.UriSchemeHttps : Uri.UriSchemeHttp);

            sb.AppendLine(string.Format("\"brand\": {{ \"@type\": \"Brand\", \"name\": \"{0}\" }},", FixQuotes(author)));
            // Both dates use the UTC created and updated times formatted with JsonLdDateFormat,
            // not the user-time date shown on the page.
            sb.AppendLine(string.Format("\"datePublished\": \"{0}\",", FixQuotes(page.CreatedOnUtc.ToString(CMSManagerDefaults.JsonLdDateFormat))));
            sb.AppendLine(string.Format("\"dateModified\": \"{0}\",", FixQuotes(page.UpdatedOnUtc.ToString(CMSManagerDefaults.JsonLdDateFormat))));
            sb.AppendLine(string.Format("\"url\": \"{0}\",", pageUrl));
            sb.AppendLine("\"image\": {");
            var hasImage = model.PictureModel != null && !string.IsNullOrWhiteSpace(model.PictureModel.FullSizeImageUrl);
            // The "@type" line gets a trailing comma only when a url line follows, so the image
            // object stays valid JSON with or without a picture.
            sb.AppendLine(hasImage ? "\"@type\": \"ImageObject\"," : "\"@type\": \"ImageObject\"");
            if (hasImage)
                sb.AppendLine(string.Format("\"url\": \"{0}\"", model.PictureModel.FullSizeImageUrl));

            // This comma separates the image object from "seller", which is always written.
            sb.AppendLine("},");
            sb.AppendLine("\"seller\": {");
            sb.AppendLine("\"@type\": \"Organization\",");
            sb.AppendLine(string.Format("\"name\": \"{0}\",", FixQuotes(store.Name)));
            sb.AppendLine("\"logo\": {");

            var logoModel = await _commonModelFactory.PrepareLogoModelAsync();
            var hasLogo = logoModel != null && !string.IsNullOrWhiteSpace(logoModel.LogoPath);
            // Same comma rule as the image: the logo object has a url only when the logo model has
            // a non-blank LogoPath.
            sb.AppendLine(hasLogo ? "\"@type\": \"ImageObject\"," : "\"@type\": \"ImageObject\"");
            if (hasLogo)
                sb.AppendLine(string.Format("\"url\": \"{0}\"", logoModel.LogoPath));

            // Closes the logo, the seller and the Product object in that order.
            sb.AppendLine("}");
            sb.AppendLine("}");
            sb.AppendLine("}");
            sb.AppendLine("</script>");

            return sb.ToString();
        }

        /// <summary>
        /// Prepare the page navigation model
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the page navigation model
        /// </returns>
        public virtual async Task<IList<PageNavigationItemModel>> PreparePageNavigationItemModelAsync(int pageId, IList<PageNavigationItemModel> result, IList<CMSPage> pages)
        {
            //prepare model category items
            var directChildPages = pages
                .Where(p => p.ParentPageId == pageId)
                .OrderBy(p => p.DisplayOrder).ThenBy(n => n.Id);
            // Recursive tree builder: the direct children of pageId, sorted by DisplayOrder then
            // Id, are added to result, each after its own children have been built into
            // SubNavigationItems from the same pages list.
            foreach (var page in directChildPages)
            {
                // At the top level (pageId 0), pages with a personal tree are left out, together
                // with their whole subtree; below the top level they are kept.
                if(pageId == 0 && page.HasPersonalTree)
                    continue;
                //prepare category model
                var modelMenuItem = new PageNavigationItemModel
                {
                    Id = page.Id,
                    Name = await _localizationService.GetLocalizedAsync(page, x => x.Name),
                    ParentGroupId = page.ParentPageId,
                    IsGroup = (page.PageType == PageType.GroupedPage)
                };

                // Store and customer are read for every item to compute its per-customer URL path.
                var store = await _storeContext.GetCurrentStoreAsync();
                var customer = await _workContext.GetCurrentCustomerAsync();

                //prepare opened menu item
                //fill save url path in route model
                modelMenuItem.SeName = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, customer);


                // Depth first: the children are filled before the count below, so their
                // NumberOfPages are already known when they are summed.
                await PreparePageNavigationItemModelAsync(page.Id, modelMenuItem.SubNavigationItems, pages);
                                               
                // The count is the number of direct children loaded by GetAllPagesAsync plus the
                // counts of the sub items; e.g. A with children B and C, where B has child D,
                // gives B = 1 and A = 2 + 1 = 3.
                if (_cmsManagerSettings.ShowNumberOfPagesInTheCategoryTree)
                {
                    var childPages = await _pageService.GetAllPagesAsync(parentPageId: page.Id, pageSize: int.MaxValue - 1);
                    modelMenuItem.NumberOfPages = childPages.Count();
                    modelMenuItem.NumberOfPages = modelMenuItem.NumberOfPages + modelMenuItem.SubNavigationItems.Sum(p => p.NumberOfPages);

                }
                // The item goes in only after its subtree and count are complete.
                result.Add(modelMenuItem);

            }

            // The returned list is the same instance passed in as result, now with this level's
            // items appended.
            return result;
        }

        /// <summary>
        /// Prepare the grouped page details model
        /// </summary>
        /// <param name="model">Grouped page details model</param>
        /// <param name="page">CMSPage</param>
        /// <param name="command">Page paging filtering model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the grouped page details model
        /// </returns>
        public virtual async Task<GroupedPageDetailsModel> PrepareGroupedPageDetailsModelAsync(GroupedPageDetailsModel model,
            CMSPage page, PagePagingFilteringModel command)
        {
            // Fills a listing model for a grouped page, the root page or a tag search; a null page
            // means root or tag depending on command.Tag, and a null command throws.
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            if (model == null)
                model = new GroupedPageDetailsModel();

            //sorting
            model.PagingFilteringContext.Tag = command.Tag;

            var store = await _storeContext.GetCurrentStoreAsync();

            //pages 
            IPagedList<CMSPage> pages;
                        
            // No page: the listing is the root itself, or a tag search when a tag is given; both
            // use the root SeName.
            if (page == null)
            {
                //root page
                model.SeName = await _pageProcessingService.GetRootSeNameAsync();
                model.GroupedPageType = string.IsNullOrWhiteSpace(command.Tag) ? GroupedPageType.RootPage : GroupedPageType.TagPage;

                // Only the root listing gets the root title, description and meta fields; the tag
                // listing keeps its name empty here and gets a two-crumb breadcrumb.
                if (model.GroupedPageType == GroupedPageType.RootPage)
                {
                    model.Name = await _pageProcessingService.GetRootPageTitleAsync();
                    model.RootPageDescription = await _pageProcessingService.GetRootPageDescriptionAsync();
                    model.MetaKeywords = await _pageProcessingService.GetRootPageMetaKeywordsAsync();
                    model.MetaDescription = await _pageProcessingService.GetRootPageMetaDescriptionAsync();
                    model.MetaTitle = await _pageProcessingService.GetRootPageMetaTitleAsync();

                    model.Breadcrumb = await PrepareListingBreadCrumbModelAsync();
                }
                else //Search results
                {                    
                    // The tag crumb links to the CMSManagerByTag route with the root SeName and
                    // the tag as route values.
                    model.Breadcrumb = await PrepareListingBreadCrumbModelAsync(command.Tag, "CMSManagerByTag", new { rootSeName = model.SeName, tag = command.Tag });

                }

            }
            else
            {
                // A real grouped page fills its own localized texts and uses the cached page
                // breadcrumb.
                model.GroupedPageType = GroupedPageType.GroupedPage;
                model.Id = page.Id;
                model.Name = await _localizationService.GetLocalizedAsync(page, x => x.Name);
                model.ShortDescription = await _localizationService.GetLocalizedAsync(page, x => x.ShortDescription);
                model.FullDescription = await _localizationService.GetLocalizedAsync(page, x => x.FullDescription);
                model.MetaTitle = await _localizationService.GetLocalizedAsync(page, x => x.MetaTitle);
                model.MetaDescription = await _localizationService.GetLocalizedAsync(page, x => x.MetaDescription);
                model.MetaKeywords = await _localizationService.GetLocalizedAsync(page, x => x.MetaKeywords);

                model.SeName = await _pageProcessingService.GetPageUrlPathAsync(page, store.Id, await _workContext.GetCurrentCustomerAsync());
                model.CurrentStoreName = await _localizationService.GetLocalizedAsync(store, x => x.Name);
                model.Breadcrumb = await GetPageBreadCrumbModelAsync(page);
                
            }

            // Paging defaults: a PageSize of 0 or less takes the settings value, then 10 if that
            // is also 0 or less; PageNumber counts from 1, so page 1 becomes page index 0 in the
            // queries below.
            if (command.PageSize <= 0) command.PageSize = _cmsManagerSettings.PageSize;
            if (command.PageSize <= 0) command.PageSize = 10;
            if (command.PageNumber <= 0) command.PageNumber = 1;

            var thisUrl = _webHelper.GetThisPageUrl(true) ?? "";
            // One sort option per enum value, each linking to the current URL with its orderby
            // query value replaced; the option whose number equals command.OrderBy is marked
            // selected.
            foreach (PageSortingEnum pageSorting in Enum.GetValues(typeof(PageSortingEnum)))
            {
                model.PagingFilteringContext.AvailableSortOptions.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(pageSorting),
                    Value = _webHelper.ModifyQueryString(thisUrl, "orderby", ((int)pageSorting).ToString()),
                    Selected = (int)pageSorting == command.OrderBy
                });
            }

            var customer = await _workContext.GetCurrentCustomerAsync();

            //grouped pages
            if (page == null && string.IsNullOrEmpty(command.Tag) && _cmsManagerSettings.ShowGroupedPagesOnRootPage)
            {
                // On the root listing with this setting, the group overviews are shown instead of
                // a page list.
                var rootGroupedPages = await _pageService.GetRootGroupedPagesAsync(store.Id, customer);
                model.GroupedPages = (await PreparePageOverviewModelsAsync(rootGroupedPages)).ToList();
                if (_cmsManagerSettings.ShowNumberOfPagesInTheCategoryTree)
                {

                    foreach (var groupedModel in model.GroupedPages)
                    {
                        // A page size of 1 is enough here, since only TotalCount is read for the
                        // count shown per group.
                        var childPages = await _pageService.SearchPagesAsync(pageGroupIds: new List<int> { groupedModel.Id }, storeId: store.Id, customer: customer, pageIndex: 0, pageSize: 1);
                        groupedModel.NumberOfPages = childPages.TotalCount;
                    }
                }

                // An empty paged list keeps the paging context and the Pages list valid but empty.
                pages = new PagedList<CMSPage>(new List<CMSPage>(), 0, command.PageSize);

            }
            else
            {
                //Searching and Filtering
                if (!string.IsNullOrEmpty(command.Tag))
                {
                    // Tag search is converted to a 0-based page index; the chosen sort order is
                    // not passed to it.
                    pages = await _pageService.GetAllPagesByTagAsync(command.Tag, store.Id, customer, command.PageNumber - 1,
                        command.PageSize);

                    if (_showDebugInfo)
                    {
                        await LogDetails($"Tag: {command.Tag} PageNumber: {command.PageNumber} PageSize: {command.PageSize} Results: {pages.Count()}");
                    }
                }
                else
                {
                    // Without a tag, pages are listed under their parent, using 0 for the root
                    // level, with language, paging and the selected sort order.
                    var parentPageIds = new List<int>();
                    if (page == null)
                        parentPageIds.Add(0);
                    else
                        parentPageIds.Add(page.Id);

                    pages = await _pageService.SearchPagesAsync(pageGroupIds: parentPageIds, storeId: store.Id,
                        languageId: (await _workContext.GetWorkingLanguageAsync()).Id,
                        customer: customer,
                        pageIndex: command.PageNumber - 1,
                        pageSize: command.PageSize, orderBy: (PageSortingEnum)command.OrderBy);
                }


            }

            //prepare paging
            model.PagingFilteringContext.LoadPagedList(pages);

            //model
            model.Pages = (await PreparePageOverviewModelsAsync(pages)).ToList();

            // Paging info and the page overviews come from the same paged list, so the pager and
            // the listed items always agree.
            return model;
        }

        #endregion
    }
}
