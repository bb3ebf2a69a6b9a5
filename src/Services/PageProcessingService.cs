/*
 * Assembles the storefront lists and strings for CMS pages: the products shown on a page, the
 * pages shown for a product, menu and home-page page lists, breadcrumbs, URL paths and the root
 * page's localized texts and slug. Product and page lists are filled in priority order, direct
 * links first, then manufacturer links, then category links, and stop once the configured limit is
 * reached. ACL and store checks come from the platform services, either per entity or applied to a
 * query. Several results are kept in the static cache under keys from ModelCacheEventConsumer.
 * Page-group and URL-path keys include the customer's role ids, so customers with the same roles
 * share one cached value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Seo;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Seo;

namespace MelveVo.Plugin.Misc.CMSManager.Services
{
    /// <summary>
    /// Page processing service implementation
    /// </summary>
    public class PageProcessingService : IPageProcessingService
    {
        #region Fields

        /// <summary>
        /// The link repositories map page ids to product, category and manufacturer ids; the page
        /// queries join on them.
        /// </summary>
        private readonly IRepository<CMSPage> _pageRepository;
        private readonly IRepository<CMSPageProduct> _pageProductRepository;
        private readonly IRepository<CMSPageCategory> _pageCategoryRepository;
        private readonly IRepository<CMSPageManufacturer> _pageManufacturerRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly IRepository<AclRecord> _aclRepository;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IPageService _pageService;
        private readonly ICustomerService _customerService;
        private readonly ILocalizationService _localizationService;
        private readonly IAclService _aclService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IWorkContext _workContext;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly CatalogSettings _catalogSettings;
        private readonly CMSManagerSettings _cmsManagerSettings;
        /// <summary>
        /// Read once in the constructor, so a later change to the setting does not reach an
        /// instance that already exists.
        /// </summary>
        private bool _isDebugModeEnabled;

        private readonly AllaVex _logger;

        #endregion

        #region Ctor 

        public PageProcessingService(IRepository<CMSPage> pageRepository,
            IRepository<CMSPageProduct> pageProductRepository,
            IRepository<CMSPageCategory> pageCategoryRepository,
            IRepository<CMSPageManufacturer> pageManufacturerRepository,
            IRepository<StoreMapping> storeMappingRepository,
            IRepository<AclRecord> aclRepository,
            IStaticCacheManager staticCacheManager,
            IProductService productService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IPageService pageService,
            ICustomerService customerService,
            ILocalizationService localizationService,
            IAclService aclService,
            IStoreMappingService storeMappingService,
            IUrlRecordService urlRecordService,
            IWorkContext workContext,
            CatalogSettings catalogSettings,
            CMSManagerSettings cmsManagerSettings,
            AllaVex allaVex)
        {
            _pageRepository = pageRepository;                       
            _pageProductRepository = pageProductRepository;
            _pageCategoryRepository = pageCategoryRepository;
            _pageManufacturerRepository = pageManufacturerRepository;
            _storeMappingRepository = storeMappingRepository;
            _aclRepository = aclRepository;

            _productService = productService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _pageService = pageService;
            _customerService = customerService;
            _localizationService = localizationService;
            _aclService = aclService;
            _storeMappingService = storeMappingService;
            _urlRecordService = urlRecordService;
            _workContext = workContext;
            _staticCacheManager = staticCacheManager;
            _catalogSettings = catalogSettings;
            _cmsManagerSettings = cmsManagerSettings;
            // The settings object must be non-null here, because the constructor dereferences it
            // at once.
            _isDebugModeEnabled = _cmsManagerSettings.showDebugInfo;

            _logger = allaVex;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Write message into log
        /// </summary>
        /// <param name="message">Message</param>
        private async Task WriteLogInfoAsync(string message)
        {
            // Writes nothing unless the debug flag was on when this service was constructed.
            if (_isDebugModeEnabled)
            {
                await _logger.LogMessageAsync(message);
            }
        }

        /// <summary>
        /// Return if page must be inserted in list and go out foreach cycle
        /// </summary>
        private async Task<bool> AddIfAllowedAndIsFullAsync(CMSPage page, IList<CMSPage> pages, bool ignoreACLandStore = false)
        {
            // Callers pass true only when the pages come from a query that PreparePagesQueryAsync
            // has already filtered, so the checks are not run a second time.
            if (!ignoreACLandStore)
            {
                //ACL (access control list)
                if (!await _aclService.AuthorizeAsync(page))
                {
                    return false;
                }

                //Store mapping
                if (!await _storeMappingService.AuthorizeAsync(page))
                {
                    return false;
                }
            }

            // Checks for duplicates by Id before adding, so a page reached through both a direct
            // link and a category link is listed once; a duplicate returns false and the caller
            // goes on.
            if (pages.Any(p => p.Id == page.Id))
                return false;

            pages.Add(page);

            // A limit of zero or less means no limit, so this overload never reports full.
            // Example: with a limit of 3 and two pages already listed, adding a new third page
            // makes the count 3 and returns true.
            if (_cmsManagerSettings.ProductPagePagesPerPage > 0 && pages.Count >= _cmsManagerSettings.ProductPagePagesPerPage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Return if product must be inserted in list and go out foreach cycle
        /// </summary>
        private async Task<bool> AddIfAllowedAndIsFullAsync(Product product, IList<Product> products)
        {
            //deleted or unpublished products are filtered out
            if (product.Deleted || !product.Published)
                return false;

            //ACL (access control list)
            if (!await _aclService.AuthorizeAsync(product))
                return false;

            //Store mapping
            if (!await _storeMappingService.AuthorizeAsync(product))
                return false;

            //availability dates
            if (!_productService.ProductIsAvailable(product))
                return false;

            products.Add(product);

            // Unlike the page overload, this one does not check for duplicates; callers remove
            // them first by tracking product ids.
            if (products.Count >= _cmsManagerSettings.ProductDetailsPageSize)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Prepare query for pages
        /// </summary>
        /// <param name="storeId">Selected store identifier</param>
        /// <param name="customer">Customer</param>
        private async Task<IQueryable<CMSPage>> PreparePagesQueryAsync(IQueryable<CMSPage> query, int storeId, Customer customer)
        {
            // Store mapping is applied only for a real store id (above 0) and only when the
            // catalog settings do not ignore store limits.
            if (storeId > 0 && !_catalogSettings.IgnoreStoreLimitations)
                query = await _storeMappingService.ApplyStoreMapping(query, storeId);

            // ACL filtering is applied to the query for the given customer unless the catalog
            // settings ignore ACL.
            if (!_catalogSettings.IgnoreAcl)
                query = await _aclService.ApplyAcl(query, customer);

            return query;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets Products page
        /// </summary>
        /// <param name="pageId">Id of page</param>
        /// <returns>List of products</returns>
        public virtual async Task<IList<Product>> GetRelatedProductsByPageIdAsync(int pageId)
        {
            // A page id of 0 yields an empty list without touching the cache or the database.
            if (pageId == 0)
            {
                return new List<Product>();
            }

            IList<Product> products = new List<Product>();

            // The cache keeps only the linked product ids. Deleted, published, ACL, store and
            // availability checks run again on every call, so per-customer results are never
            // cached.
            var key = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageProductIdsKey, pageId);
            // ToList copies the cached list, so the ids added below do not change the cached
            // entry.
            var productIds = (await _staticCacheManager.GetAsync(key, async () =>
            {
                return (await _pageService.GetPageProductsByPageIdAsync(pageId, 0, int.MaxValue - 1))
                .Select(p => p.ProductId)
                .Distinct().ToList();
            })).ToList();
            // Directly linked products are loaded in one batch and come first. If they alone fill
            // the page, no manufacturer or category lookup runs.
            if (productIds.Any())
            {
                foreach (var product in await _productService.GetProductsByIdsAsync(productIds.ToArray()))
                {
                    if (await AddIfAllowedAndIsFullAsync(product, products))
                    {
                        return products;
                    }
                }
            }

            // Second source: products of the manufacturers linked to the page, considered only if
            // the direct products did not fill the list.
            key = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageManufacturerIdsKey, pageId);
            var manufacturerIds = await _staticCacheManager.GetAsync(key, async () =>
            {
                return (await _pageService.GetPageManufacturersByPageIdAsync(pageId))
                .Select(p => p.ManufacturerId)
                .Distinct().ToList();
            });
            if (manufacturerIds.Any())
            {
                foreach (var manufacturerId in manufacturerIds)
                {
                    var manufacturers = await _manufacturerService.GetProductManufacturersByManufacturerIdAsync(manufacturerId);
                    // Each manufacturer's product ids are made distinct. Ids already in productIds
                    // are skipped, including direct products that the filters rejected, so those
                    // are never retried here.
                    foreach (var productInManufacturerId in manufacturers.Select(pm => pm.ProductId).Distinct())
                    {
                        //Prevent Duplicate Displaying Products on page
                        if (productIds.Contains(productInManufacturerId))
                        {
                            continue;
                        }
                        // Recording the id before loading it means a product seen here is skipped
                        // later in the category pass, whether or not it passed the filters.
                        productIds.Add(productInManufacturerId);

                        var product = await _productService.GetProductByIdAsync(productInManufacturerId);

                        if (product != null)
                        {
                            if (await AddIfAllowedAndIsFullAsync(product, products))
                            {
                                return products;
                            }
                        }
                    }
                }
            }

            // Third source: products of the linked categories, considered after direct and
            // manufacturer products, with the same duplicate tracking through productIds.
            key = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageCategoryIdsKey, pageId);
            var categoryIds = await _staticCacheManager.GetAsync(key, async () =>
            {
                return (await _pageService.GetPageCategoriesByPageIdAsync(pageId))
                .Select(p => p.CategoryId)
                .Distinct().ToList();
            });
            if (categoryIds.Any())
            {
                foreach (var categoryId in categoryIds)
                {
                    var categories = await _categoryService.GetProductCategoriesByCategoryIdAsync(categoryId);
                    // A product found through both a manufacturer and a category was already
                    // recorded in productIds, so this pass skips it.
                    foreach (var productInCategoryId in categories.Select(pm => pm.ProductId).Distinct())
                    {
                        //Prevent Duplicate Displaying Products on page
                        if (productIds.Contains(productInCategoryId))
                        {
                            continue;
                        }
                        productIds.Add(productInCategoryId);

                        var product = await _productService.GetProductByIdAsync(productInCategoryId);

                        if (product != null)
                        {
                            if (await AddIfAllowedAndIsFullAsync(product, products))
                            {
                                return products;
                            }
                        }
                    }
                }
            }

            // Reached when all three sources are used up without filling the list; the result may
            // hold fewer than the page size, or none.
            return products;
        }

        /// <summary>
        /// Gets Pages for Top Menu
        /// </summary>
        /// <param name="storeId">Selected store identifier</param>
        /// <param name="customer">Customer</param>
        /// <returns>List of pages</returns>
        public virtual async Task<IList<CMSPage>> GetPagesForTopMenuAsync(int storeId, Customer customer)
        {
            var query = _pageRepository.Table;
            // Only published, non-deleted pages flagged for the top menu are considered before
            // store and ACL filtering.
            query = query.Where(p => p.Published && !p.Deleted && p.AddToTopMenu);

            query = await PreparePagesQueryAsync(query, storeId, customer);

            // Ordering by Id after DisplayOrder keeps pages with equal display order in a stable
            // sequence.
            query = query.OrderBy(b => b.DisplayOrder).ThenBy(b => b.Id);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Gets top page to display on home page
        /// </summary>
        /// <param name="storeId">Selected store identifier</param>
        /// <param name="customer">Customer</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="orderBy">Order by parameter</param>
        /// <returns>Page</returns>
        public virtual async Task<IPagedList<CMSPage>> GetPagesDisplayedOnHomePageAsync(int storeId, Customer customer, int pageIndex = 0, int pageSize = int.MaxValue - 1, PageSortingEnum orderBy = PageSortingEnum.Default)
        {
            var query = _pageRepository.Table;
            query = query.Where(p => p.Published && !p.Deleted && p.ShowOnHomePage);

            query = await PreparePagesQueryAsync(query, storeId, customer);

            // Newest pages come first by DateUtc, with Id breaking ties, before the requested page
            // of results is taken.
            query = query.OrderByDescending(b => b.DateUtc).ThenByDescending(b => b.Id);

            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Get Product Pages
        /// </summary>
        /// <param name="productId">Product identifier</param>
        /// <param name="storeId">Selected store identifier</param>
        /// <param name="customer">Customer</param>
        /// Pages
        public virtual async Task<IList<CMSPage>> GetRelatedPagesByProductIdAsync(int productId, int storeId, Customer customer)
        {
            //Compute manufacturerIds, categoryIds
            if (productId == 0)
                return new List<CMSPage>();

            var query = _pageRepository.Table;

            // Only simple pages are linked to products here. Grouped pages never appear in this
            // list.
            query = query.Where(c => c.Published
                && !c.Deleted
                && c.PageTypeId == (int)PageType.SimplePage);

            // The join keeps a page once for each of its link rows to this product.
            query = from c in query
                    join pp in _pageProductRepository.Table on c.Id equals pp.PageId
                    where pp.ProductId == productId
                    select c;

            // Store and ACL filters are applied to the joined query, so pages from this first
            // stage are already authorized.
            query = await PreparePagesQueryAsync(query, storeId, customer);

            query = query.OrderByDescending(b => b.DateUtc).ThenByDescending(b => b.Id);

            var temp = await query.ToListAsync();
            // pages and temp start as the same list. Assigning temp a new list later leaves pages
            // holding the direct results, which the fallback stages then add to.
            var pages = temp;

            // If direct links alone reach ProductPagePagesPerPage, the list is cut to that size
            // and the manufacturer and category stages are skipped. Example: with a limit of 4 and
            // 6 direct pages, the 4 newest are returned.
            if (temp.Any() && temp.Count() >= _cmsManagerSettings.ProductPagePagesPerPage)
            {
                return temp.Take(_cmsManagerSettings.ProductPagePagesPerPage).ToList();
            }
            else
            {
                // Fallback: pages linked to any manufacturer of the product are appended after the
                // direct pages, newest first.
                var manufacturerIds = (await _manufacturerService.GetProductManufacturersByProductIdAsync(productId, true))
                .Select(pm => pm.ManufacturerId).Distinct().ToArray();
                if (manufacturerIds.Any())
                {
                    query = _pageRepository.Table;

                    query = query.Where(c => c.Published
                        && !c.Deleted
                        && c.PageTypeId == (int)PageType.SimplePage);

                    // Filtering is applied before the join, which is why the pages found below are
                    // added with ACL and store checks turned off.
                    query = await PreparePagesQueryAsync(query, storeId, customer);

                    var pageManufacturerQuery = from c in query
                                            join pc in _pageManufacturerRepository.Table on c.Id equals pc.PageId
                                            where manufacturerIds.Contains(pc.ManufacturerId)
                                            select c;

                    query = pageManufacturerQuery;
                    query = query.OrderByDescending(b => b.DateUtc).ThenByDescending(b => b.Id);

                    temp = await query.ToListAsync();

                    // Adding stops once the limit is reached. Example: with a limit of 5, 2 direct
                    // pages and 4 manufacturer pages of which one is already listed, three new
                    // pages are added and the fifth returns the list.
                    foreach (var page in temp)
                    {
                        if (await AddIfAllowedAndIsFullAsync(page, pages, true))
                        {
                            return pages;
                        }
                    }
                }

                // Last stage: pages linked to the product's categories, added after manufacturer
                // pages with the same duplicate check and limit.
                var categoryIds = (await _categoryService.GetProductCategoriesByProductIdAsync(productId, true)).Select(pm => pm.CategoryId).Distinct().ToArray();          
                if (categoryIds.Any())
                {
                    query = _pageRepository.Table;

                    query = query.Where(c => c.Published
                        && !c.Deleted
                        && c.PageTypeId == (int)PageType.SimplePage);

                    query = await PreparePagesQueryAsync(query, storeId, customer);

                    var pageCategoryQuery = from c in query
                                            join pc in _pageCategoryRepository.Table on c.Id equals pc.PageId
                                            where categoryIds.Contains(pc.CategoryId)
                                            select c;

                    query = pageCategoryQuery;
                    query = query.OrderByDescending(b => b.DateUtc).ThenByDescending(b => b.Id);

                    temp = await query.ToListAsync();

                    foreach (var page in temp)
                    {
                        if (await AddIfAllowedAndIsFullAsync(page, pages, true))
                        {
                            return pages;
                        }
                    }
                }

                // Returned when no stage reached the limit, so the list may be shorter than
                // ProductPagePagesPerPage.
                return pages;
            }
        }

        /// <summary>
        /// Gets Default Group Page
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="storeId">Selected store identifier</param>
        /// <param name="customer">Customer</param>
        /// Default Group Page
        public virtual async Task<int> GetDefaultPageGroupAsync(CMSPage page, int storeId, Customer customer)
        {
            // A grouped page is its own group, so its Id is returned without a lookup or cache
            // entry.
            if (page.PageType == PageType.GroupedPage)
                return page.Id;

            var customerRoles = await _customerService.GetCustomerRoleIdsAsync(customer);

            // The key uses the customer's role ids rather than the customer, so the group found
            // for one customer is reused for every customer with the same roles in this store.
            var key = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PageDefaultGroupPageKey, page, storeId, customerRoles);
            return await _staticCacheManager.GetAsync(key, async () =>
            {           
                var pageGroups = await _pageService.GetPageGroupsByPageIdAsync(page.Id, storeId, customer);

                if (!pageGroups.Any())
                    return 0;

                // The first group returned by the page service wins. A page with no group gives 0,
                // which callers read as no group.
                return pageGroups[0].GroupId;
            });
        }

        /// <summary>
        /// Formats the breadcrumb for the specified page (simple format)
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="allPages">All pages</param>
        /// <param name="separator">breadcrumb separator</param>
        /// <param name="languageId">Language identifier for localization</param>
        /// <returns>Formatted breadcrumb</returns>
        public virtual async Task<string> GetFormattedBreadCrumbAsync(CMSPage page,
            IList<CMSPage> allPages = null, string separator = ">>", int languageId = 0)
        {
            var result = string.Empty;

            // Hidden ancestors are included (showHidden is true), so the text shows the full chain
            // even when parts are unpublished or not authorized.
            var breadcrumb = await GetPageBreadCrumbAsync(page, allPages, true);
            for (var i = 0; i < breadcrumb.Count; i++)
            {
                var pageItem = breadcrumb[i];
                string pageItemName = await _localizationService.GetLocalizedAsync(pageItem, x => x.Name, languageId: languageId);
                // Names are joined with the separator padded by spaces. Example: names "Guides"
                // and "Setup" with ">>" give "Guides >> Setup"; an empty breadcrumb gives an empty
                // string.
                if (!string.IsNullOrEmpty(result))
                    result = string.Format("{0} {1} {2}", result, separator, pageItemName);
                else
                    result = pageItemName;
            }

            return result;
        }

        /// <summary>
        /// Gets breadcrumb
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="allPages">All pages</param>
        /// <param name="showHidden">A value indicating whether to load hidden records</param>
        /// <returns>The list of pages</returns>
        public virtual async Task<IList<CMSPage>> GetPageBreadCrumbAsync(CMSPage page,
            IList<CMSPage> allPages = null, bool showHidden = false)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            var result = new List<CMSPage>();
         
            var alreadyProcessedPageIds = new List<int>();

            // The walk runs upward from the given page and stops at the first missing, deleted or
            // already visited page. Unless showHidden is set, it also stops at an unpublished or
            // unauthorized one. If the starting page fails a check, the result is empty.
            while (page != null && //not null
                !page.Deleted && //not deleted
                (showHidden || page.Published) && //published
                (showHidden || await _aclService.AuthorizeAsync(page)) && //ACL
                (showHidden || await _storeMappingService.AuthorizeAsync(page)) && //store mapping
                !alreadyProcessedPageIds.Contains(page.Id)) //prevent circular references
            {
                result.Add(page);

                // A page with its own tree is added and then ends the walk, so it becomes the
                // topmost entry and its parents are never read.
                if (!page.HasPersonalTree)
                {
                    alreadyProcessedPageIds.Add(page.Id);
                    // When allPages is given, parents are looked up in that list instead of
                    // calling the page service at each step. A parent missing from the list ends
                    // the walk.
                    page = allPages != null ? allPages.FirstOrDefault(c => c.Id == page.ParentPageId)
                        : await _pageService.GetPageByIdAsync(page.ParentPageId);
                }
                else
                {
                    break;
                }
            }

            // Pages were collected child first, so reversing puts the topmost page first and the
            // starting page last.
            result.Reverse();
            return result;
        }

        /// <summary>
        /// Gets page GetPageUrlPathAsync
        /// </summary>
        public virtual async Task<string> GetPageUrlPathAsync(CMSPage page, int storeId, Customer customer, int? languageId = null)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            var ownSlug = await _urlRecordService.GetSeNameAsync(page, languageId, returnDefaultValue: true, ensureTwoPublishedLanguages: true);

            var includeParent = _cmsManagerSettings.IncludeParentPathInPageUrl;
            var includeRoot = _cmsManagerSettings.IncludeRootSeNameInPageUrl;

            // With both path settings off, the page's own slug is the whole path and nothing is
            // cached.
            if (!includeParent && !includeRoot)
                return ownSlug;

            // A null language is resolved to the working language for the cache key. The original
            // nullable value is still passed to the slug lookups below.
            var langId = languageId ?? (await _workContext.GetWorkingLanguageAsync()).Id;

            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(customer);
            // The path is cached per page, store, language and role set, because the group lookup
            // and the breadcrumb both depend on ACL and store checks.
            var key = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.PagePathKey, page, storeId, langId, customerRoleIds);

            return await _staticCacheManager.GetAsync(key, async () =>
            {
                var routeBase = page;
                // A simple page is routed under its default group. If it has no group, the chain
                // stays empty and only the root and the page's own slug can appear.
                if (page.PageType == PageType.SimplePage)
                {
                    var group = await GetDefaultPageGroupAsync(page, storeId, customer);
                    routeBase = group > 0 ? await _pageService.GetPageByIdAsync(group) : null;
                }

                // The breadcrumb runs without showHidden, so an unpublished or unauthorized
                // ancestor cuts the chain at that point.
                var chain = routeBase != null
                    ? await GetPageBreadCrumbAsync(routeBase)
                    : new List<CMSPage>();

                var segments = new List<string>();

                if (includeRoot)
                {
                    // The root segment is added unless the topmost page has its own tree
                    if (chain.Count == 0 || !chain[0].HasPersonalTree)
                    {
                        // The root slug is added only when the chain is empty or its top page has
                        // no personal tree; a page with its own tree starts the path itself.
                        var rootSeName = await GetRootSeNameAsync(languageId);
                        if (!string.IsNullOrEmpty(rootSeName))
                            segments.Add(rootSeName);
                    }
                }

                if (includeParent)
                {
                    // For grouped pages the chain already ends with the page itself, so its slug
                    // comes from here rather than being appended below.
                    foreach (var item in chain)
                    {
                        var seName = await _urlRecordService.GetSeNameAsync(item, languageId, returnDefaultValue: true, ensureTwoPublishedLanguages: true);
                        if (!string.IsNullOrEmpty(seName))
                            segments.Add(seName);
                    }
                }

                // Simple pages always end with their own slug
                if (page.PageType == PageType.SimplePage || !includeParent)
                    segments.Add(ownSlug);

                // A single segment is replaced by the page's own slug. Example: root "cms", group
                // "guides" and simple page "setup" with both settings on give "cms/guides/setup".
                return segments.Count > 1 ? string.Join("/", segments) : ownSlug;
            });
        }

        /// <summary>
        /// Gets the CMS root page title (localized). Falls back to the resource key
        /// <c>Plugins.ZENDATRA.CMSManager.RootPageTitle.Default</c> when the admin hasn't set one.
        /// </summary>
        public virtual async Task<string> GetRootPageTitleAsync(bool fallbackToResource = true)
        {
            var language = await _workContext.GetWorkingLanguageAsync();
            var localized = await _localizationService.GetLocalizedSettingAsync(
                _cmsManagerSettings,
                x => x.RootPageTitle,
                language.Id,
                0,
                true,
                false);

            // A blank or whitespace-only setting falls back to a fixed localization resource, but
            // only when fallbackToResource is true; otherwise the blank value is returned.
            if (string.IsNullOrWhiteSpace(localized) && fallbackToResource)
                localized = await _localizationService.GetResourceAsync("Plugins.ZENDATRA.CMSManager.RootPageTitle.Default");

            return localized;
        }

        /// <summary>
        /// Gets the CMS root page description (HTML, localized).
        /// </summary>
        public virtual async Task<string> GetRootPageDescriptionAsync()
        {
            // Same lookup as the title, for the working language and store 0, but with no resource
            // fallback, so an unset description comes back as the setting's stored value.
            var language = await _workContext.GetWorkingLanguageAsync();
            return await _localizationService.GetLocalizedSettingAsync(
                _cmsManagerSettings,
                x => x.RootPageDescription,
                language.Id,
                0,
                true,
                false);
        }

        /// <summary>
        /// Gets the configured meta keywords for the CMS root page (localized).
        /// </summary>
        public virtual Task<string> GetRootPageMetaKeywordsAsync() =>
            GetRootPageLocalizedSettingAsync(s => s.RootPageMetaKeywords);

        /// <summary>
        /// Gets the configured meta description for the CMS root page (localized).
        /// </summary>
        public virtual Task<string> GetRootPageMetaDescriptionAsync() =>
            GetRootPageLocalizedSettingAsync(s => s.RootPageMetaDescription);

        /// <summary>
        /// Gets the configured HTML page title for the CMS root page (localized).
        /// </summary>
        public virtual Task<string> GetRootPageMetaTitleAsync() =>
            GetRootPageLocalizedSettingAsync(s => s.RootPageMetaTitle);

        /// <summary>
        /// Shared lookup for the root meta values. It takes an expression rather than a delegate so
        /// the localization service can tell which setting property to read.
        /// </summary>
        protected virtual async Task<string> GetRootPageLocalizedSettingAsync(Expression<System.Func<CMSManagerSettings, string>> keySelector)
        {
            var language = await _workContext.GetWorkingLanguageAsync();
            return await _localizationService.GetLocalizedSettingAsync(
                _cmsManagerSettings,
                keySelector,
                language.Id,
                0,
                true,
                false);
        }

        /// <summary>
        /// Returns the SE Name (URL segment) currently registered for the CMS root.
        /// Falls back to the compile-time default when no record exists yet.
        /// </summary>
        public virtual async Task<string> GetRootSeNameAsync(int? languageId = null)
        {
            var lang = languageId ?? (await _workContext.GetWorkingLanguageAsync()).Id;

            // A fresh CMSPageRoot instance stands for the root entity in URL record lookups, so
            // all callers read and write the same slug record.
            var stored = await _urlRecordService.GetSeNameAsync(new CMSPageRoot(), lang, true, false);

            // A blank stored slug falls back to the built-in default, so the root path segment is
            // never empty.
            return string.IsNullOrWhiteSpace(stored) ? CMSManagerDefaults.RootSeNameDefault : stored;
        }

        /// <summary>
        /// Validates and saves the CMS root SE Name, returning the validated value.
        /// </summary>
        public virtual async Task<string> SaveRootSeNameAsync(string seName, int languageId)
        {
            var root = new CMSPageRoot();
            // The last argument is true only for language 0, so only the standard-language slug is
            // required to be non-empty; the default root name is passed as the fallback name.
            var validated = await _urlRecordService.ValidateSeNameAsync(root, seName, CMSManagerDefaults.RootSeNameDefault, languageId == 0);
            // The validated slug, which may differ from the input, is saved and returned so the
            // caller can show the value actually stored.
            await _urlRecordService.SaveSlugAsync(root, validated, languageId);
            return validated;
        }

        #endregion
    }
}
