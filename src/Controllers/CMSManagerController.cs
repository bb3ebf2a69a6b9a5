/*
 * Serves the public pages of the CMS plugin: the root listing, tag listings, search results,
 * single page details, an AJAX home-page block and comment posting. Incoming slugs are resolved to
 * URL records in PageDetailsSlug, which then hands the page id to PageDetails, so both routes
 * share the same visibility checks and view selection. Most GET actions first compare the request
 * path with the route URL they would generate and answer with a permanent redirect when the two
 * differ. Views are chosen by the page details factory and resolved through ResolveViewPathHelper
 * against the theme folder. Debug logging is active only when the plugin settings enable it.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using MelveVo.Plugin.Misc.CMSManager.Factories;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Controllers;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.Mvc.Routing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers
{
    /// <summary>
    /// Public-site controller; each action reads the current store, customer and working language
    /// from the injected contexts rather than from request parameters.
    /// </summary>
    public class CMSManagerController : BasePublicController
    {

        #region Fields

        private readonly IPageDetailsModelFactory _pageDetailsModelFactory;
        private readonly IPageService _pageService;
        private readonly IPageCommentService _pageCommentService;
        private readonly IPageProcessingService _pageProcessingService;
        private readonly ICustomerService _customerService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ILocalizationService _localizationService;
        private readonly IWebHelper _webHelper;
        private readonly IAclService _aclService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IWorkflowMessageService _workflowMessageService;
        private readonly IStaticCacheManager _cacheManager;
        private readonly ICustomerActivityService _customerActivityService;
        private readonly IPermissionService _permissionService;
        private readonly LocalizationSettings _localizationSettings;
        private readonly CaptchaSettings _captchaSettings;
        /// <summary>
        /// Plugin settings read on every request: enabled flag, paging sizes, search defaults,
        /// comment rules and the debug switch.
        /// </summary>
        private readonly CMSManagerSettings _CMSManagerSettings;

        /// <summary>
        /// Starts as false but is always overwritten in the constructor from the plugin settings,
        /// so only the settings decide whether WriteLog records anything.
        /// </summary>
        private readonly Boolean ShowDebugInfo = false;//enable DebugMode
        private readonly AllaVex _allaVex;
        #endregion

        #region Ctor
        public CMSManagerController(IPageDetailsModelFactory pageDetailsModelFactory,
            IPageService pageService,
            IPageCommentService pageCommentService,
            IPageProcessingService pageProcessingService,
            ICustomerService customerService,
            IWorkContext workContext,
            IStoreContext storeContext,
            ILocalizationService localizationService,
            IWebHelper webHelper,
            IAclService aclService,
            IStoreMappingService storeMappingService,
            IUrlRecordService urlRecordService,
            IStaticCacheManager cacheManager,
            IWorkflowMessageService workflowMessageService,
            ICustomerActivityService customerActivityService,
            IPermissionService permissionService,
            LocalizationSettings localizationSettings,
            CaptchaSettings captchaSettings,
            CMSManagerSettings cmsManagerSettings,
            AllaVex allaVex)
        {
            _pageDetailsModelFactory = pageDetailsModelFactory;
            _pageService = pageService;
            _pageCommentService = pageCommentService;
            _pageProcessingService = pageProcessingService;
            _customerService = customerService;
            _workContext = workContext;
            _storeContext = storeContext;
            _localizationService = localizationService;
            _webHelper = webHelper;
            _aclService = aclService;
            _storeMappingService = storeMappingService;
            _urlRecordService = urlRecordService;
            _workflowMessageService = workflowMessageService;
            _cacheManager = cacheManager;
            _customerActivityService = customerActivityService;
            _permissionService = permissionService;
            _localizationSettings = localizationSettings;
            _captchaSettings = captchaSettings;
            _CMSManagerSettings = cmsManagerSettings;
            // A readonly field may still be assigned inside the constructor, which is how the
            // settings value replaces the initializer.
            ShowDebugInfo = _CMSManagerSettings.showDebugInfo;

            _allaVex = allaVex;
        }
        /// <summary>
        /// Forwards the message to _allaVex only when debug info is enabled; with it disabled the
        /// call does nothing, so callers need not check the flag first.
        /// </summary>
        private async Task WriteLog(string message)
        {
            if (ShowDebugInfo)
            {
                await _allaVex.LogMessageAsync(message);
            }

        }
        /// <summary>
        /// Returns a JSON object with the rendered home-page block for one page number, for the
        /// client script to append; the page number is one-based.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> HomePage_Ajax(int pagenomer)
        {
            // Only zero is mapped to the first page; the value is later reduced by one to form the
            // zero-based index passed to the services.
            if (pagenomer == 0)
            {
                pagenomer = 1;
            }
            var customer = await _workContext.GetCurrentCustomerAsync();
            var allowedCustomerRolesIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            // A page size of zero or less in the settings falls back to 4 items per request.
            var pageSize = _CMSManagerSettings.HomePageCMSPagesPerPage <= 0 ? 4 : _CMSManagerSettings.HomePageCMSPagesPerPage;
            var store = await _storeContext.GetCurrentStoreAsync();

            //try to get cached CMSPages
            var cacheKey = _cacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.HomePageModelKey, store.Id, allowedCustomerRolesIds,
                (await _workContext.GetWorkingLanguageAsync()).Id, pageSize, pagenomer);
            // The cache key includes store, customer role ids, language, page size and page
            // number, so each combination is cached on its own and customers with the same roles
            // share an entry.
            var cachedModel = await _cacheManager.GetAsync(cacheKey, async () =>
            {
                var pages = await _pageProcessingService.GetPagesDisplayedOnHomePageAsync(store.Id, customer, pagenomer - 1, pageSize,
                PageSortingEnum.PublishedDesc);
                return new HomePagePagesCacheModel
                {
                    Pages = (await _pageDetailsModelFactory.PreparePageOverviewModelsAsync(pages, preparePictureModel: true)).ToList(),
                    TotalCount = pages.TotalCount
                };
            });
            // Builds the paging context the partial view reads from ViewBag; the cached overview
            // list is wrapped again in a PagedList so the total count survives caching.
            var model = new PagePagingFilteringModel { PageNumber = pagenomer };
            if (model.PageSize <= 0) model.PageSize = pageSize;
            if (model.PageNumber <= 0) model.PageNumber = 1;
            model.LoadPagedList(new PagedList<PageOverviewModel>(cachedModel.Pages, pagenomer - 1, pageSize, cachedModel.TotalCount));
            ViewBag.PagingFilteringContext = model;
            var viewpath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/HomePageCMSPagesInline.cshtml");
            var partialView = await this.RenderPartialViewToStringAsync(viewpath, cachedModel.Pages);
            var nextPage = "";
            // viewMoreUrl is empty for page 1 and carries the page parameter otherwise; for
            // example pagenomer 3 yields "&page=3".
            if (pagenomer > 1)
            {
                nextPage = $"&page={pagenomer}";
            }
            return Json(new { success = true, html = partialView, viewMoreUrl = nextPage });
        }
        /// <summary>
        /// Returns null when no redirect is needed, otherwise a 301 to the given URL with the
        /// current query string appended; only GET and HEAD requests are ever redirected.
        /// </summary>
        private IActionResult RedirectIfSlugCaseMismatch(string slug)
        {
            if (string.IsNullOrEmpty(slug))
                return null;

            if (!HttpMethods.IsGet(Request.Method) && !HttpMethods.IsHead(Request.Method))
                return null;

            // Both sides are unescaped and stripped of trailing slashes, then compared ignoring
            // case, so "/Blog/" against "/blog" matches and returns null, while "/cms/old" against
            // "/cms/new" leads to a redirect to "/cms/new" plus the query string.
            if (string.Equals(Uri.UnescapeDataString(HttpContext.Request.PathBase.Value + HttpContext.Request.Path.Value).TrimEnd('/'),
                        Uri.UnescapeDataString(slug.TrimEnd('/')),
                        StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return RedirectPermanent(slug + HttpContext.Request.QueryString);
        }
        /// <summary>
        /// Shows the top-level listing; when the plugin is disabled the visitor is sent to the
        /// store home page instead.
        /// </summary>
        public async Task<IActionResult> RootPage(string SeName, PagePagingFilteringModel command)
        {
            if (!_CMSManagerSettings.Enabled)
                return RedirectToRoute("Homepage");

            var rootPageSeName = await _pageProcessingService.GetRootSeNameAsync();
            // The canonical root URL is built from the root SeName the processing service reports,
            // not from the SeName the route received.
            var caseRedirect = RedirectIfSlugCaseMismatch(Url.RouteUrl(CMSManagerDefaults.RootRouteName, new { rootSeName = rootPageSeName }));
            if (caseRedirect != null)
                return caseRedirect;
            // Passing null for the page makes the factory build the listing without a parent page;
            // the paging and filtering command is passed through unchanged.
            var model = await _pageDetailsModelFactory.PrepareGroupedPageDetailsModelAsync(null, null, command);
            var themeTemplate = await _pageDetailsModelFactory.PreparePageTemplateViewPathAsync(null);
            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/" + themeTemplate);
            return View(viewPath,model);
        }
        //This method is functioning as PageDetails route
        public async Task<IActionResult> PageDetailsSlug(string SeName, PagePagingFilteringModel command)
        {
            if (ShowDebugInfo)
            {
                await WriteLog("PageDetailsSlug==>" + SeName);
            }
            //find/resolve pageId in SeName
            string slug = SeName;
            // Hierarchical URLs carry parent slugs before the page's own slug; only the last
            // non-empty segment is looked up, so "news/events/my-page" resolves "my-page".
            if (!string.IsNullOrEmpty(slug) && slug.Contains('/'))
            {
                slug = slug.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            }

            var urlRecord = await _urlRecordService.GetBySlugAsync(slug);
            //no URL record found
            if (urlRecord == null)
            {
                return RedirectToAction("RootPage", "CMSManager", new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });
            }
            if (ShowDebugInfo)
            {
                await WriteLog($"urlRecord.EntityName==>{urlRecord.EntityName}==urlRecord.EntityId={urlRecord.EntityId}");
            }
            //verify whether URL record points to the correct controller
            if (!urlRecord.EntityName.Equals(nameof(CMSPage)))
            {
                //no proper URL record found
                return RedirectToAction("RootPage", "CMSManager", new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });
            }

            // A POST reaching this route is redirected with its method kept, so the request is
            // sent again to the CMSPageDetails route using the bare slug.
            if (HttpMethods.IsPost(Request.Method))
            {
                //e.g. "this.setState({pagingFilteringContext:{orderBy:0,pageSize:12}});" javascript code sends a POST request, but we can't handle a POST request in PageDetails()
                //for some reason we get a response status code 405                                       
                return RedirectToRoutePreserveMethod("CMSPageDetails", new { SeName = slug });
            }

            // The work context is resolved from the engine here even though one is injected; both
            // are used only to read and switch the working language.
            var workContext = EngineContext.Current.Resolve<IWorkContext>();
            //ensure this URL record points to proper language, and that we're on it.
            if (urlRecord.LanguageId != (await workContext.GetWorkingLanguageAsync()).Id)
            {
                var languageService = EngineContext.Current.Resolve<ILanguageService>();
                //redirect                    
                var alternativeLanguage = await languageService.GetLanguageByIdAsync(urlRecord.LanguageId);
                // The working language is switched only if the record's language exists and is
                // published; otherwise the page is still shown in the current language.
                if (alternativeLanguage != null && alternativeLanguage.Published)
                {
                    await workContext.SetWorkingLanguageAsync(alternativeLanguage);
                }
            }
            if (!urlRecord.IsActive)
            {
                //not active URL record (a page with SEO slug was created before, but then the URL was changed)
                //so, we find the currently active record and redirect a user
                var activeSlug = await _urlRecordService.GetActiveSlugAsync(urlRecord.EntityId, urlRecord.EntityName, urlRecord.LanguageId);
                if (!string.IsNullOrWhiteSpace(activeSlug))
                {
                    // If the active slug equals the requested one ignoring case, no redirect
                    // happens and the page renders below; this is a temporary redirect, unlike the
                    // canonical ones.
                    if (!activeSlug.Equals(slug, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return RedirectToRoute("CMSPageDetails", new { SeName = activeSlug });
                    }
                }
                else
                {
                    //redirect to a home page if no page found
                    return RedirectToAction("RootPage", "CMSManager", new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });
                }
            }

            // Delegates to PageDetails so both routes apply the same publish, ACL, store and
            // canonical URL checks.
            return await PageDetails(urlRecord.EntityId, command);
        }


        //This method is functioning as PageDetails route
        public async Task<IActionResult> PageDetails(int pageId, PagePagingFilteringModel command)
        {
            var page = await _pageService.GetPageByIdAsync(pageId);
            // Missing or soft-deleted pages redirect to the root listing rather than returning
            // 404.
            if (page == null || page.Deleted)
                return RedirectToRoute(CMSManagerDefaults.RootRouteName, new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });
            // The view-mode query value is read up front; it only matters for simple pages, where
            // "print" selects the printer view.
            var printerview = this.HttpContext.Request.Query[NopRoutingDefaults.RouteValue.ViewMode].ToString();
            if (ShowDebugInfo)
            {
                await WriteLog($"pageId:{page.Id}-{page.Name}-printerview:{printerview}");
            }
            // Unpublished pages stay visible to users with the ManageSettings permission so they
            // can preview them; everyone else gets a 404, as for failed ACL or store checks.
            if (!page.Published && !await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return InvokeHttp404();

            if (!await _aclService.AuthorizeAsync(page))
                return InvokeHttp404();

            if (!await _storeMappingService.AuthorizeAsync(page))
                return InvokeHttp404();


            // Canonical URL enforcement runs only for GET and HEAD; the page URL path is computed
            // per store and customer, and an empty result skips the check.
            if (HttpMethods.IsGet(Request.Method) || HttpMethods.IsHead(Request.Method))
            {
                var currentStore = await _storeContext.GetCurrentStoreAsync();
                var customer = await _workContext.GetCurrentCustomerAsync();
                var pageUrlPath = await _pageProcessingService.GetPageUrlPathAsync(page, currentStore.Id, customer);
                if (!string.IsNullOrEmpty(pageUrlPath))
                {
                    var pageUrl = Url.RouteUrl("CMSPageDetails", new { SeName = pageUrlPath });
                    var currentRoute = (this.HttpContext.Request.PathBase.Value ?? string.Empty) + (this.HttpContext.Request.Path.Value ?? string.Empty);

                    // A redirect happens only when the paths differ after unescaping, trimming
                    // trailing slashes and ignoring case, so the same request arriving under an
                    // old parent path gets a 301 to the current path with the query string kept.
                    if (!string.IsNullOrEmpty(pageUrl) &&
                        !string.Equals(Uri.UnescapeDataString(currentRoute.TrimEnd('/')),
                        Uri.UnescapeDataString(pageUrl.TrimEnd('/')),
                        StringComparison.OrdinalIgnoreCase))
                    {
                        return RedirectPermanent(pageUrl + this.HttpContext.Request.QueryString);
                    }
                }
            }

            // The admin edit link needs both permissions; holding only one of them hides it.
            if (await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageCategories) &&
                await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
            {
                DisplayEditLink(Url.Action("Edit", "CMSPageAdmin", new { id = page.Id, area = AreaNames.ADMIN }));
            }
            if (page.PageType == PageType.GroupedPage)
            {
                var model = await _pageDetailsModelFactory.PrepareGroupedPageDetailsModelAsync(null, page, command);
                var themeTemplate = await _pageDetailsModelFactory.PreparePageTemplateViewPathAsync(page);
                var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/" + themeTemplate);
                return View(viewPath, model);
            }
            else
            {
                var model = await _pageDetailsModelFactory.PrepareSimplePageDetailsModelAsync(null, page, true);
                var themeTemplate = await _pageDetailsModelFactory.PreparePageTemplateViewPathAsync(page);
                // Matching is case-insensitive, so "Print" and "PRINT" also select
                // CMSPagePrinterView.cshtml in place of the page's own template.
                if(string.Equals(printerview, "print",StringComparison.InvariantCultureIgnoreCase))
                {
                    themeTemplate = "CMSPagePrinterView.cshtml";
                }
                var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/" + themeTemplate);
                return View(viewPath,model);
            }
        }

        /// <summary>
        /// Handles the search form and its results; the form is always rendered, but a search runs
        /// only when the query string holds a "q" key.
        /// </summary>
        public async Task<IActionResult> Search(string rootSeName, PageSearchModel model, PagePagingFilteringModel command)
        {
            var rootPageSeName = await _pageProcessingService.GetRootSeNameAsync();
            var caseRedirect = RedirectIfSlugCaseMismatch(Url.RouteUrl("CMSManagerSearch", new { rootSeName = rootPageSeName }));
            if (caseRedirect != null)
                return caseRedirect;

            // Non-positive paging values from the request fall back to the configured page size
            // and the first page.
            if (command.PageSize <= 0) command.PageSize = _CMSManagerSettings.PageSize;
            if (command.PageNumber <= 0) command.PageNumber = 1;

            // A missing term becomes an empty string so the trim and length checks below never see
            // null.
            if (model.q == null)
                model.q = "";
            model.q = model.q.Trim();


            var customer = await _workContext.GetCurrentCustomerAsync();
            var store = await _storeContext.GetCurrentStoreAsync();

            var allowedCustomerRolesIds = await _customerService.GetCustomerRoleIdsAsync(customer);

            //page groups
            var pageGroups = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0, 0, int.MaxValue - 1,
                store.Id, customer, false);
            if (pageGroups.Any())
            {
                // The "All" entry with value 0 is added only when groups exist, so the drop-down
                // stays empty when there are none.
                model.AvailablePageGroups.Add(new SelectListItem { Value = "0", Text = await _localizationService.GetResourceAsync("CMS.All") });
                foreach (var pageGroup in pageGroups)
                {
                    var pageGroupBreadCrumb = await pageGroup.GetPageGroupBreadCrumbAsync(_pageService, _localizationService);
                    model.AvailablePageGroups.Add(new SelectListItem
                    {
                        Value = pageGroup.Id.ToString(),
                        Text = pageGroupBreadCrumb,
                        Selected = model.cid == pageGroup.Id
                    });
                }
            }

            // Starts with an empty first page so LoadPagedList below works even when no search
            // runs.
            IPagedList<CMSPage> pages = new PagedList<CMSPage>(new List<CMSPage>(), 0, 1);
            // Only the presence of "q" counts; "?q=" with an empty value still goes through the
            // length check and, with a minimum length of 3, "ab" produces the warning and no
            // search.
            if (Request.Query.TryGetValue("q", out _))
            {
                var minimumLength = _CMSManagerSettings.PageSearchTermMinimumLength;
                if (model.q.Length < minimumLength)
                    model.Warning = string.Format(await _localizationService.GetResourceAsync("CMS.Search.SearchTermMinimumLengthIsNCharacters"), minimumLength);
                else
                {
                    var pageGroupIds = new List<int> ();
                    bool searchDescriptions = _CMSManagerSettings.SearchInBodyByDefault;
                    // In advanced mode the request decides whether bodies are searched and may
                    // restrict results to one group; in simple mode the setting's default is used
                    // and no group ids are passed.
                    if (model.adv)
                    {
                        searchDescriptions = model.sid;
                        if (model.cid > 0)
                        {
                            pageGroupIds.Add(model.cid);
                            //include subcategories
                            if (model.isc)
                                pageGroupIds.AddRange(GetChildPageGroupIds(model.cid, pageGroups.ToList()));
                        }   
                    }
                    
                    var workingLanguage = await _workContext.GetWorkingLanguageAsync();
                    // The command's page number is one-based, so it is reduced by one for the
                    // service; OrderBy is cast straight to the sorting enum.
                    pages = await _pageService.SearchPagesAsync(model.q, searchDescriptions, pageGroupIds,
                                storeId: store.Id, customer: customer, pageIndex: command.PageNumber - 1, pageSize: command.PageSize, orderBy: (PageSortingEnum)command.OrderBy,languageId: workingLanguage.Id);
                    model.Pages = (await _pageDetailsModelFactory.PreparePageOverviewModelsAsync(pages, true)).ToList();

                    model.NoResults = !model.Pages.Any();
                }
            }
            model.PagingFilteringContext.LoadPagedList(pages);

            // The breadcrumb links back to this search route under the current root SeName.
            model.Breadcrumb = await _pageDetailsModelFactory.PrepareListingBreadCrumbModelAsync(await _localizationService.GetResourceAsync("CMS.Search"), "CMSManagerSearch", new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });
            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/CMSPageSearch.cshtml");
            return View(viewPath, model);
        }

        //post comment
        [HttpPost, ActionName("PageDetails")]
        [FormValueRequired("add-comment")]
        [ValidateCaptcha]
        public async Task<IActionResult> PageCommentAdd(int pageId, SimplePageDetailsModel model, bool captchaValid)
        {
            if (!_CMSManagerSettings.Enabled)
                return RedirectToRoute("Homepage");

            var page = await _pageService.GetPageByIdAsync(pageId);
            // Pages that are missing, deleted or closed to comments send the visitor to the root
            // listing rather than showing an error.
            if (page == null || page.Deleted || !page.AllowComments)
                return RedirectToRoute(CMSManagerDefaults.RootRouteName, new { rootSeName = await _pageProcessingService.GetRootSeNameAsync() });

            if (!page.Published && !await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return InvokeHttp404();

            if (!await _aclService.AuthorizeAsync(page))
                return InvokeHttp404();

            if (!await _storeMappingService.AuthorizeAsync(page))
                return InvokeHttp404();

            // The task is awaited several times below; each await yields the same customer without
            // starting a new lookup.
            var customerTask = _workContext.GetCurrentCustomerAsync();
            // Guests are blocked only through a model error, so the form is shown again with the
            // message instead of a redirect.
            if (await _customerService.IsGuestAsync(await customerTask) && !_CMSManagerSettings.AllowNotRegisteredUsersToLeaveComments)
            {
                ModelState.AddModelError("", await _localizationService.GetResourceAsync("CMS.Comments.OnlyRegisteredUsersLeaveComments"));
            }

            // The captcha rule reuses the ShowOnBlogCommentPage captcha setting for CMS page
            // comments.
            if (_captchaSettings.Enabled && _captchaSettings.ShowOnBlogCommentPage && !captchaValid)
            {
                ModelState.AddModelError("", await _localizationService.GetResourceAsync("CMS.Comments.CaptchaMessage"));
            }

            if (ModelState.IsValid)
            {
                //save comment
                var comment = new CMSPageComment
                {
                    PageId = page.Id,
                    CustomerId = (await customerTask).Id,
                    CommentText = model.AddNewComment.CommentText,                    
                    CreatedOnUtc = DateTime.UtcNow
                };
                await _pageCommentService.InsertPageCommentAsync(comment);

                //update page comment count - cache                                                       
                page.CommentCount = (await _pageCommentService.GetAllPageCommentsAsync(0, page.Id, 0, int.MaxValue - 1)).Count;
                await _pageService.UpdatePageAsync(page);

                
                //notify a page owner
                if (_CMSManagerSettings.NotifyAboutNewBlogComments)
                    await _workflowMessageService.SendPageCommentNotificationMessageAsync(comment, _localizationSettings.DefaultAdminLanguageId);
                
                //activity log
                await _customerActivityService.InsertActivityAsync(
                    "PublicStore.AddPageComment",
                    await _localizationService.GetResourceAsync("CMS.Comments.ActivityLog"));

                //The text boxes should clear after a comment has been posted
                //That' why we reload the page
                TempData["nop.CMSPage.addcomment.result"] = await _localizationService.GetResourceAsync("CMS.Comments.SuccessfullyAdded");

                // The redirect target is the page's current URL path for this store and customer,
                // matching the canonical check in PageDetails.
                var pageUrl = await _pageProcessingService.GetPageUrlPathAsync(page, (await _storeContext.GetCurrentStoreAsync()).Id, await customerTask);
                return RedirectToRoute("CMSPageDetails", new { SeName = pageUrl });
            }

            //If we got this far, something failed, redisplay form
            model = await _pageDetailsModelFactory.PrepareSimplePageDetailsModelAsync(model, page, true);
            var themeTemplate = await _pageDetailsModelFactory.PreparePageTemplateViewPathAsync(page);
            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/" + themeTemplate);
            return View(viewPath, model);
        }

        /// <summary>
        /// Lists pages for the tag in command.Tag; apart from including the tag in the canonical
        /// URL it mirrors RootPage.
        /// </summary>
        public async Task<IActionResult> PageByTag(string rootSeName, PagePagingFilteringModel command)
        {
            if (!_CMSManagerSettings.Enabled)
                return RedirectToRoute("Homepage");
            var rootPageSeName = await _pageProcessingService.GetRootSeNameAsync();
            var caseRedirect = RedirectIfSlugCaseMismatch(Url.RouteUrl("CMSManagerByTag", new { rootSeName = rootPageSeName, tag= command.Tag }));
            if (caseRedirect != null)
                return caseRedirect;
            if (ShowDebugInfo)
            {
                await WriteLog($"Tag:{command.Tag}-PageNumber:{command.PageNumber}-PageSize:{command.PageSize}");
            }
            var model = await _pageDetailsModelFactory.PrepareGroupedPageDetailsModelAsync(null, null, command);
            var themeTemplate = await _pageDetailsModelFactory.PreparePageTemplateViewPathAsync(null);
            var viewPath = await ResolveViewPathHelper.GetThemesPathAsync("Themes/" + themeTemplate);
            return View(viewPath, model);
        }

        /// <summary>
        /// Sends a permanent redirect to the CMSPageDetails route for the given SeName, wrapped in
        /// a completed task.
        /// </summary>
        public Task<IActionResult> RedirectPageDetails(string SeName)
        {
            return Task.FromResult<IActionResult>(RedirectToRoutePermanent("CMSPageDetails", new { SeName = SeName }));

        }
        /// <summary>
        /// Walks the parent links within the supplied list only, depth first, returning every
        /// descendant id but not the parent's own id.
        /// </summary>
        protected List<int> GetChildPageGroupIds(int parentPageId, List<CMSPage> pages)
        {
            var result = new List<int>();

            // A page counts as a child when its ParentPageId equals the given id; pages outside
            // the list are never reached, so their subtrees are left out.
            var children = pages.Where(p => p.ParentPageId == parentPageId).ToList();
            foreach (var child in children)
            {
                result.Add(child.Id);
                // Each child's own descendants follow it directly, so for children 2 and 3 of page
                // 1 where 4 is under 2 the result is 2, 4, 3.
                result.AddRange(GetChildPageGroupIds(child.Id, pages));
            }

            return result;
        }
        #endregion
    }
}
