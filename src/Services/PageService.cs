using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Customers;
using Nop.Data;
using Nop.Services.Security;
using Nop.Services.Stores;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

/// <summary>
/// Page service
/// </summary>
public class PageService : IPageService
{
    #region Fields

    private readonly IRepository<CMSPage> _pageRepository;
    private readonly IRepository<CMSPageProduct> _pageProductRepository;
    private readonly IRepository<CMSPageCategory> _pageCategoryRepository;
    private readonly IRepository<CMSPageManufacturer> _pageManufacturerRepository;
    private readonly IRepository<CMSPageGroup> _pageGroupRepository;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly CatalogSettings _catalogSettings;
    private readonly CMSManagerSettings _cmsManagerSettings;
    private bool _showDebugInfo;
    private readonly AllaVex _logger;

    #endregion

    #region Ctor

    public PageService(
        IRepository<CMSPage> pageRepository,
        IRepository<CMSPageProduct> pageProductRepository,
        IRepository<CMSPageCategory> pageCategoryRepository,
        IRepository<CMSPageManufacturer> pageManufacturerRepository,
        IRepository<CMSPageGroup> pageGroupRepository,
        IAclService aclService,
        IStoreMappingService storeMappingService,
        CatalogSettings catalogSettings,
        CMSManagerSettings cmsManagerSettings,
        AllaVex allaVex)
    {
        _pageRepository = pageRepository;
        _pageProductRepository = pageProductRepository;
        _pageCategoryRepository = pageCategoryRepository;
        _pageManufacturerRepository = pageManufacturerRepository;
        _pageGroupRepository = pageGroupRepository;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _catalogSettings = catalogSettings;
        _cmsManagerSettings = cmsManagerSettings;
        _showDebugInfo = _cmsManagerSettings.showDebugInfo;
        _logger = allaVex;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Log debug message
    /// </summary>
    /// <param name="message">Message</param>
    private async Task LogDebugIfNeededAsync(string message)
    {
        if (_showDebugInfo)
        {
            await _logger.LogMessageAsync(message);
        }
    }

    /// <summary>
    /// Expand page group IDs, including all children IDs
    /// </summary>
    /// <param name="pageGroupIds">Page group IDs</param>
    /// <returns>List of page group ID with children ID</returns>
    private async Task<List<int>> ExpandPageGroupIdsAsync(List<int> pageGroupIds)
    {
        List<int> childGroupIds;
        if (pageGroupIds.Count == 1 && pageGroupIds[0] == 0)
        {
            childGroupIds = await (from p in _pageRepository.Table
                           where (!p.Deleted && p.Published && p.PageTypeId == (int)PageType.GroupedPage && p.ParentPageId == 0 && !p.HasPersonalTree)
                           select p.Id).ToListAsync();

            pageGroupIds = [];
        }
        else
        {
            childGroupIds = await (from p in _pageRepository.Table
                           where (!p.Deleted && p.Published && p.PageTypeId == (int)PageType.GroupedPage && pageGroupIds.Contains(p.ParentPageId))
                           select p.Id).ToListAsync();
        }

        if (childGroupIds.Any())
        {
            List<int> descendantGroupIds = await ExpandPageGroupIdsAsync(childGroupIds);
            pageGroupIds.AddRange(descendantGroupIds);
        }
        return pageGroupIds;
    }

    /// <summary>
    /// Gets all pages
    /// </summary>
    /// <param name="pageName">Page name</param>
    /// <param name="pageTypeId">Page type ID; 0 to load all records</param>
    /// <param name="parentPageId">Parent Page ID; 0 to load all records</param>
    /// <param name="groupPageId">Page group ID; 0 to load all records</param>
    /// <param name="productId">Product ID; 0 to load all records</param>
    /// <param name="categoryId">Category ID; 0 to load all records</param>
    /// <param name="manufacturerId">Manufacturer ID; 0 to load all records</param>
    /// <param name="storeId">Store ID; 0 to load all records</param>
    /// <param name="customer">Customer; Pass null to ignore ACL permissions</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <returns>Page collection</returns>
    public virtual async Task<IPagedList<CMSPage>> GetAllPagesAsync(
        string pageName = "", int pageTypeId = 0, int parentPageId = 0, int groupPageId = 0, int productId = 0, int categoryId = 0, int manufacturerId = 0,
        int pageIndex = 0, int pageSize = int.MaxValue - 1, int storeId = 0, Customer customer = null, bool showHidden = false)
    {
        if (pageSize == int.MaxValue)
            pageSize = int.MaxValue - 1;

        var query = _pageRepository.Table;

        if (!showHidden)
            query = query.Where(p => p.Published);

        if (pageTypeId > 0)
            query = query.Where(p => p.PageTypeId == pageTypeId);

        if (parentPageId > 0)
            query = query.Where(p => p.ParentPageId == parentPageId);

        if (!string.IsNullOrWhiteSpace(pageName))
            query = query.Where(p => p.Name.Contains(pageName));

        query = query.Where(p => !p.Deleted);

        // filter by product
        if (productId > 0)
        {
            var pageProductQuery =
                from pc in _pageProductRepository.Table
                where pc.ProductId == productId
                select pc;

            query =
                from p in query
                where pageProductQuery.Any(pc => pc.PageId == p.Id)
                select p;
        }

        // filter by category
        if (categoryId > 0)
        {
            var pageCategoryQuery =
                from pc in _pageCategoryRepository.Table
                where pc.CategoryId == categoryId
                select pc;

            query =
                from p in query
                where pageCategoryQuery.Any(pc => pc.PageId == p.Id)
                select p;
        }

        // filter by manufacturer
        if (manufacturerId > 0)
        {
            var pageManufacturerQuery =
                from pc in _pageManufacturerRepository.Table
                where pc.ManufacturerId == manufacturerId
                select pc;

            query =
                from p in query
                where pageManufacturerQuery.Any(pc => pc.PageId == p.Id)
                select p;
        }

        // filter by page group
        if (groupPageId > 0)
        {
            var pageGroupQuery =
                from pc in _pageGroupRepository.Table
                where pc.GroupId == groupPageId
                select pc;

            query =
                from p in query
                where pageGroupQuery.Any(pc => pc.PageId == p.Id)
                select p;
        }

        if ((storeId > 0 && !_catalogSettings.IgnoreStoreLimitations) ||
            (customer != null && !_catalogSettings.IgnoreAcl))
        {
            // ignore ACL and/or store mapping
            if (storeId > 0 && !_catalogSettings.IgnoreStoreLimitations)
            {
                query = await _storeMappingService.ApplyStoreMapping(query, storeId);
            }

            // apply ACL constraints
            if (customer != null && !_catalogSettings.IgnoreAcl)
            {
                query = await _aclService.ApplyAcl(query, customer);
            }
        }

        // apply sorting
        query = query.OrderByDescending(c => c.CreatedOnUtc)
            .ThenByDescending(p => p.Id);

        return await query.ToPagedListAsync(pageIndex, pageSize);
    }

    /// <summary>
    /// Gets grouped pages
    /// </summary>
    /// <param name="storeId">Store Id</param>
    /// <param name="customer">Customer</param>
    /// <returns>Grouped pages</returns>
    public virtual async Task<IList<CMSPage>> GetRootGroupedPagesAsync(int storeId = 0, Customer customer = null)
    {
        //load all pages
        var query = _pageRepository.Table;

        query = query.Where(p => !p.Deleted &&
            p.Published &&
            p.PageTypeId == (int)PageType.GroupedPage &&
            p.ParentPageId == 0 &&
            !p.HasPersonalTree);

        // apply store mapping
        if (storeId > 0 && !_catalogSettings.IgnoreStoreLimitations)
        {
            query = await _storeMappingService.ApplyStoreMapping(query, storeId);
        }

        // apply ACL constraints
        if (customer != null && !_catalogSettings.IgnoreAcl)
        {
            query = await _aclService.ApplyAcl(query, customer);
        }

        return await query.OrderBy(c => c.DisplayOrder).ThenBy(p => p.Id).ToListAsync();
    }

    /// <summary>
    /// Inserts a page
    /// </summary>
    /// <param name="page">Page</param>
    public virtual async Task InsertPageAsync(CMSPage page)
    {
        ArgumentNullException.ThrowIfNull(page);

        await _pageRepository.InsertAsync(page);
    }

    /// <summary>
    /// Gets a page
    /// </summary>
    /// <param name="pageId">Page identifier</param>
    /// <returns>Page</returns>
    public virtual async Task<CMSPage> GetPageByIdAsync(int pageId)
    {
        if (pageId == 0)
            return null;

        return await _pageRepository.GetByIdAsync(pageId, cache => null);
    }

    /// <summary>
    /// Gets pages
    /// </summary>
    /// <param name="pageIds">Pages identifiers</param>
    /// <returns>Pages</returns>
    public virtual async Task<IList<CMSPage>> GetPagesByIdsAsync(int[] pageIds)
    {
        return await _pageRepository.GetByIdsAsync(pageIds);
    }

    /// <summary>
    /// Updates the page
    /// </summary>
    /// <param name="page">Page</param>
    public virtual async Task UpdatePageAsync(CMSPage page)
    {
        ArgumentNullException.ThrowIfNull(page);

        await _pageRepository.UpdateAsync(page);
    }

    /// <summary>
    /// Deletes a page
    /// </summary>
    /// <param name="page">Page</param>
    public virtual async Task DeletePageAsync(CMSPage page)
    {
        ArgumentNullException.ThrowIfNull(page);

        //delete page group mappings
        await _pageGroupRepository.DeleteAsync(c => c.GroupId == page.Id);
        await _pageRepository.DeleteAsync(page);
    }

    /// <summary>
    /// Gets page products by page identifier
    /// </summary>
    /// <param name="pageId">Page identifier</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Page products</returns>
    public virtual async Task<IPagedList<CMSPageProduct>> GetPageProductsByPageIdAsync(int pageId, int pageIndex = 0,
        int pageSize = int.MaxValue - 1)
    {
        if (pageId == 0)
            return new PagedList<CMSPageProduct>(new List<CMSPageProduct>(), pageIndex, pageSize);

        if (pageSize == int.MaxValue)
            pageSize = int.MaxValue - 1;

        var query = _pageProductRepository.Table;

        query = query.Where(pc => pc.PageId == pageId);

        query = query.OrderBy(pc => pc.DisplayOrder).ThenBy(pc => pc.Id);

        return await query.ToPagedListAsync(pageIndex, pageSize);
    }

    /// <summary>
    /// Gets a page product
    /// </summary>
    /// <param name="pageProductId">Page product identifier</param>
    /// <returns>Page product</returns>
    public virtual async Task<CMSPageProduct> GetPageProductByIdAsync(int pageProductId)
    {
        if (pageProductId == 0)
            return null;

        return await _pageProductRepository.GetByIdAsync(pageProductId);
    }

    /// <summary>
    /// Deletes a page product
    /// </summary>
    /// <param name="pageProduct">Page product</param>
    public virtual async Task DeletePageProductAsync(CMSPageProduct pageProduct)
    {
        ArgumentNullException.ThrowIfNull(pageProduct);

        await _pageProductRepository.DeleteAsync(pageProduct);
    }

    /// <summary>
    /// Inserts a page product
    /// </summary>
    /// <param name="pageProduct">Page product</param>
    public virtual async Task InsertPageProductAsync(CMSPageProduct pageProduct)
    {
        ArgumentNullException.ThrowIfNull(pageProduct);

        await _pageProductRepository.InsertAsync(pageProduct);
    }

    /// <summary>
    /// Updates the page product
    /// </summary>
    /// <param name="pageProduct">Page product</param>
    public virtual async Task UpdatePageProductAsync(CMSPageProduct pageProduct)
    {
        ArgumentNullException.ThrowIfNull(pageProduct);

        await _pageProductRepository.UpdateAsync(pageProduct);
    }

    /// <summary>
    /// Gets page categories by page identifier
    /// </summary>
    /// <param name="pageId">PageCategory identifier</param>
    /// <returns>Page categories</returns>
    public virtual async Task<IList<CMSPageCategory>> GetPageCategoriesByPageIdAsync(int pageId)
    {
        if (pageId == 0)
            return new List<CMSPageCategory>();

        var query = _pageCategoryRepository.Table;

        query = query.Where(pc => pc.PageId == pageId);

        query = query.OrderBy(pc => pc.DisplayOrder).ThenBy(pc => pc.Id);

        return await query.ToListAsync();
    }

    /// <summary>
    /// Gets a page category
    /// </summary>
    /// <param name="pageCategoryId">Page category identifier</param>
    /// <returns>Page category</returns>
    public virtual async Task<CMSPageCategory> GetPageCategoryByIdAsync(int pageCategoryId)
    {
        if (pageCategoryId == 0)
            return null;

        return await _pageCategoryRepository.GetByIdAsync(pageCategoryId);
    }

    /// <summary>
    /// Deletes a page category
    /// </summary>
    /// <param name="pageCategory">Page category</param>
    public virtual async Task DeletePageCategoryAsync(CMSPageCategory pageCategory)
    {
        ArgumentNullException.ThrowIfNull(pageCategory);

        await _pageCategoryRepository.DeleteAsync(pageCategory);
    }

    /// <summary>
    /// Inserts a page category
    /// </summary>
    /// <param name="pageCategory">Page category</param>
    public virtual async Task InsertPageCategoryAsync(CMSPageCategory pageCategory)
    {
        ArgumentNullException.ThrowIfNull(pageCategory);

        await _pageCategoryRepository.InsertAsync(pageCategory);
    }

    /// <summary>
    /// Updates the page category
    /// </summary>
    /// <param name="pageCategory">Page category</param>
    public virtual async Task UpdatePageCategoryAsync(CMSPageCategory pageCategory)
    {
        ArgumentNullException.ThrowIfNull(pageCategory);

        await _pageCategoryRepository.UpdateAsync(pageCategory);
    }

    /// <summary>
    /// Gets page manufacturers by page identifier
    /// </summary>
    /// <param name="pageId">Page identifier</param>
    /// <returns>Page manufacturers</returns>
    public virtual async Task<IList<CMSPageManufacturer>> GetPageManufacturersByPageIdAsync(int pageId)
    {
        if (pageId == 0)
            return new List<CMSPageManufacturer>();

        var query = _pageManufacturerRepository.Table;

        query = query.Where(pc => pc.PageId == pageId);

        query = query.OrderBy(pc => pc.DisplayOrder).ThenBy(pc => pc.Id);

        return await query.ToListAsync();
    }

    /// <summary>
    /// Gets a page manufacturer
    /// </summary>
    /// <param name="pageManufacturerId">Page manufacturer identifier</param>
    /// <returns>Page manufacturer</returns>
    public virtual async Task<CMSPageManufacturer> GetPageManufacturerByIdAsync(int pageManufacturerId)
    {
        if (pageManufacturerId == 0)
            return null;

        return await _pageManufacturerRepository.GetByIdAsync(pageManufacturerId);
    }

    /// <summary>
    /// Deletes a page manufacturer
    /// </summary>
    /// <param name="pageManufacturer">Page manufacturer</param>
    public virtual async Task DeletePageManufacturerAsync(CMSPageManufacturer pageManufacturer)
    {
        ArgumentNullException.ThrowIfNull(pageManufacturer);

        await _pageManufacturerRepository.DeleteAsync(pageManufacturer);
    }

    /// <summary>
    /// Inserts a page manufacturer
    /// </summary>
    /// <param name="pageManufacturer">Page manufacturer</param>
    public virtual async Task InsertPageManufacturerAsync(CMSPageManufacturer pageManufacturer)
    {
        ArgumentNullException.ThrowIfNull(pageManufacturer);

        await _pageManufacturerRepository.InsertAsync(pageManufacturer);
    }

    /// <summary>
    /// Updates the page manufacturer
    /// </summary>
    /// <param name="pageManufacturer">Page manufacturer</param>
    public virtual async Task UpdatePageManufacturerAsync(CMSPageManufacturer pageManufacturer)
    {
        ArgumentNullException.ThrowIfNull(pageManufacturer);

        await _pageManufacturerRepository.UpdateAsync(pageManufacturer);
    }

    /// <summary>
    /// Gets page pageGroups by page identifier
    /// </summary>
    /// <param name="pageId">PageGroup identifier</param>
    /// <param name="storeId">Store Id</param>
    /// <param name="customer">Customer</param>
    /// <returns>Page pageGroups</returns>
    public virtual async Task<IList<CMSPageGroup>> GetPageGroupsByPageIdAsync(int pageId = 0, int storeId = 0, Customer customer = null)
    {
        var query = from pc in _pageGroupRepository.Table
                    join p in _pageRepository.Table on pc.GroupId equals p.Id
                    where pc.PageId == pageId && !p.Deleted
                    orderby pc.DisplayOrder
                    select pc;

        if ((storeId > 0 && !_catalogSettings.IgnoreStoreLimitations) ||
            (customer != null && !_catalogSettings.IgnoreAcl))
        {
            var filteredPageIds = new List<int>();

            var pages = await GetPagesByIdsAsync(query.Select(c => c.GroupId).ToArray());
            foreach (var page in pages)
            {
                // ignore Acl permission and/or store mapping
                if (storeId > 0 && !_catalogSettings.IgnoreStoreLimitations && !await _storeMappingService.AuthorizeAsync(page, storeId))
                    continue;

                if (customer != null && !_catalogSettings.IgnoreAcl && !await _aclService.AuthorizeAsync(page, customer))
                    continue;

                filteredPageIds.Add(page.Id);
            }

            query = from pc in query
                    where filteredPageIds.Contains(pc.GroupId)
                    select pc;
        }

        return await query.ToListAsync();
    }

    /// <summary>
    /// Gets a page group
    /// </summary>
    /// <param name="pageGroupId">Page group identifier</param>
    /// <returns>Page group</returns>
    public virtual async Task<CMSPageGroup> GetPageGroupByIdAsync(int pageGroupId)
    {
        if (pageGroupId == 0)
            return null;

        return await _pageGroupRepository.GetByIdAsync(pageGroupId);
    }

    /// <summary>
    /// Deletes a page group
    /// </summary>
    /// <param name="pageGroup">Page group</param>
    public virtual async Task DeletePageGroupAsync(CMSPageGroup pageGroup)
    {
        ArgumentNullException.ThrowIfNull(pageGroup);

        await _pageGroupRepository.DeleteAsync(pageGroup);
    }

    /// <summary>
    /// Updates the page group
    /// </summary>
    /// <param name="pageGroup">Page group</param>
    public virtual async Task UpdatePageGroupAsync(CMSPageGroup pageGroup)
    {
        ArgumentNullException.ThrowIfNull(pageGroup);

        await _pageGroupRepository.UpdateAsync(pageGroup);
    }

    /// <summary>
    /// Inserts a page group
    /// </summary>
    /// <param name="pageGroup">Page group</param>
    public virtual async Task InsertPageGroupAsync(CMSPageGroup pageGroup)
    {
        ArgumentNullException.ThrowIfNull(pageGroup);

        await _pageGroupRepository.InsertAsync(pageGroup);
    }
    /// <summary>
    /// Gets grouped pages by page group id
    /// </summary>
    /// <param name="pageGroupId">Page group id identifier</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Page groups</returns>
    public virtual async Task<IPagedList<CMSPageGroup>> GetPageGroupsByPageGroupIdAsync(int pageGroupId, int pageIndex = 0,
        int pageSize = int.MaxValue - 1)
    {
        if (pageGroupId == 0)
            return new PagedList<CMSPageGroup>(new List<CMSPageGroup>(), pageIndex, pageSize);

        if (pageSize == int.MaxValue)
            pageSize = int.MaxValue - 1;

        var query = from pc in _pageGroupRepository.Table
                    join p in _pageRepository.Table on pc.PageId equals p.Id
                    where pc.GroupId == pageGroupId && !p.Deleted
                    select pc;

        query = query.OrderBy(pc => pc.DisplayOrder);

        return await query.ToPagedListAsync(pageIndex, pageSize);
    }
    /// <summary>
    /// Gets all pages filtered by tag
    /// </summary>
    /// <param name="tag">Tag</param>
    /// <param name="storeId">Store</param>
    /// <param name="customer">Customer</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Pages</returns>
    public virtual async Task<IPagedList<CMSPage>> GetAllPagesByTagAsync(string tag = "", int storeId = 0, Customer customer = null,
        int pageIndex = 0, int pageSize = int.MaxValue)
    {
        tag = tag.Trim();

        var pages = await GetAllPagesAsync(storeId: storeId, customer: customer);
        var readyPages = new List<CMSPage>();
        foreach (var page in pages)
        {
            if (!string.IsNullOrEmpty(page.ParseTags().FirstOrDefault(t => t.Equals(tag, StringComparison.InvariantCultureIgnoreCase))))
                readyPages.Add(page);
        }

        return new PagedList<CMSPage>(readyPages, pageIndex, pageSize);
    }
    /// <summary>
    /// Gets all page tags
    /// </summary>
    /// <param name="storeId">Store ID</param>
    /// <param name="customer">Customer </param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>>
    /// <returns>Tags</returns>
    public virtual async Task<IList<PageTag>> GetAllPageTagsAsync(int storeId, Customer customer = null, bool showHidden = false)
    {
        var pageTags = new List<PageTag>();
        var pages = await GetAllPagesAsync(storeId: storeId, customer: customer, showHidden: showHidden, pageTypeId: (int)PageType.SimplePage);

        foreach (var page in pages)
        {
            var tags = page.ParseTags();
            foreach (var tag in tags)
            {
                var pageTag = pageTags.Find(bpt => bpt.Name.Equals(tag, StringComparison.InvariantCultureIgnoreCase));
                if (pageTag == null)
                {
                    pageTag = new PageTag
                    {
                        Name = tag,
                        PageCount = 1
                    };
                    pageTags.Add(pageTag);
                }
                else
                    ++pageTag.PageCount;
            }
        }

        return pageTags;
    }
    /// <summary>
    /// Search pages
    /// </summary>
    /// <param name="keywords">Keywords</param>
    /// <param name="searchDescriptions">A value indicating whether to search by a specified "keyword" in page description</param>
    /// <param name="pageGroupIds">Page group identifiers</param>
    /// <param name="languageId">Language identifier; 0 if you want to get all records</param>
    /// <param name="storeId">Store identifier; 0 to load all records</param>
    /// <param name="customer">Customer; Pass null to ignore ACL permissions</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="orderBy">Order pages</param>
    /// <returns>Pages</returns>
    public virtual async Task<IPagedList<CMSPage>> SearchPagesAsync(
        string keywords = "",
        bool searchDescriptions = false, List<int> pageGroupIds = null,
        int languageId = 0, int storeId = 0, Customer customer = null,
        int pageIndex = 0, int pageSize = int.MaxValue - 1,
        PageSortingEnum orderBy = PageSortingEnum.Default)
    {
        if (pageSize == int.MaxValue)
            pageSize = int.MaxValue - 1;

        await LogDebugIfNeededAsync($"Searching pages: keywords={keywords}, pageGroupIds={string.Join(',', pageGroupIds ?? new List<int>())}, searchDescriptions={searchDescriptions}, languageId={languageId}, storeId={storeId}");

        var query = _pageRepository.Table;

        query = query.Where(p => !p.Deleted && p.Published && p.PageTypeId == (int)PageType.SimplePage);

        if (!string.IsNullOrWhiteSpace(keywords))
        {
            if (searchDescriptions)
                query = query.Where(c => c.Name.Contains(keywords) || c.FullDescription.Contains(keywords));
            else
                query = query.Where(c => c.Name.Contains(keywords));
        }

        if (pageGroupIds != null && pageGroupIds.Any())
        {
            pageGroupIds = await ExpandPageGroupIdsAsync(pageGroupIds);

            await LogDebugIfNeededAsync("Searching pages: exparded pageGroupIds=" + string.Join(',', pageGroupIds));

            query = from c in query
                    join pc in _pageGroupRepository.Table on c.Id equals pc.PageId
                    where pageGroupIds.Contains(pc.GroupId)
                    orderby pc.DisplayOrder, c.Id descending
                    select c;

            query = query.Distinct();
        }

        if ((storeId > 0 && !_catalogSettings.IgnoreStoreLimitations) ||
            (customer != null && !_catalogSettings.IgnoreAcl))
        {
            // ignore ACL and/or store mapping
            if (storeId > 0 && !_catalogSettings.IgnoreStoreLimitations)
            {
                query = await _storeMappingService.ApplyStoreMapping(query, storeId);
            }

            // apply ACL constraints
            if (customer != null && !_catalogSettings.IgnoreAcl)
            {
                query = await _aclService.ApplyAcl(query, customer);
            }
        }

        switch (orderBy)
        {
            case PageSortingEnum.Default:
                query = query
                    .OrderBy(c => c.DisplayOrder)
                    .ThenByDescending(c => c.UpdatedOnUtc)
                    .ThenByDescending(p => p.Id);
                break;
            case PageSortingEnum.PublishedDesc:
                query = query
                    .OrderByDescending(c => c.DateUtc)
                    .ThenByDescending(p => p.Id);
                break;
            case PageSortingEnum.NameAsc:
                query = query
                    .OrderBy(c => c.Name)
                    .ThenByDescending(p => p.Id);
                break;
            case PageSortingEnum.NameDesc:
                query = query
                    .OrderByDescending(c => c.Name)
                    .ThenByDescending(p => p.Id);
                break;
            case PageSortingEnum.PublishedAsc:
                query = query
                    .OrderBy(c => c.DateUtc)
                    .ThenByDescending(p => p.Id);
                break;
            default:
                break;
        }

        return await query.ToPagedListAsync(pageIndex, pageSize);
    }
    #endregion
}
