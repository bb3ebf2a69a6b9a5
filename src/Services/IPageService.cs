/*
 * Declares the asynchronous contract for CMS pages, for the records that link a page to products,
 * categories, manufacturers and page groups, and for page tags. Each link type gets the same five
 * operations: list by the owning page id, fetch one by its own id, insert, update and delete.
 * Listing methods return IPagedList where paging parameters are offered and IList otherwise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;
using Nop.Core.Domain.Customers;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

public interface IPageService
{
    /// <summary>
    /// Every filter is optional, and omitted arguments arrive as empty string, zero, null or false.
    /// The default pageSize of int.MaxValue - 1 with pageIndex 0 requests a single page big enough
    /// to hold any realistic result set.
    /// </summary>
    Task<IPagedList<CMSPage>> GetAllPagesAsync(string pageName = "", int pageTypeId = 0, int parentPageId = 0, int groupPageId = 0,
        int productId = 0, int categoryId = 0, int manufacturerId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1, int storeId = 0,
        Customer customer = null, bool showHidden = false);

    Task<IList<CMSPage>> GetRootGroupedPagesAsync(int storeId = 0, Customer customer = null);

    /// <summary>
    /// An omitted pageGroupIds arrives as null, not an empty list, and orderBy falls back to
    /// PageSortingEnum.Default.
    /// </summary>
    Task<IPagedList<CMSPage>> SearchPagesAsync(
        string keywords = "",
        bool searchDescriptions = false,
        List<int> pageGroupIds = null,
        int languageId = 0,
        int storeId= 0,
        Customer customer = null,
        int pageIndex = 0,
        int pageSize = int.MaxValue - 1,
        PageSortingEnum orderBy = PageSortingEnum.Default);

    Task InsertPageAsync(CMSPage page);

    Task<CMSPage> GetPageByIdAsync(int pageId);

    /// <summary>
    /// Takes several ids at once as an array and returns a plain list with no paging.
    /// </summary>
    Task<IList<CMSPage>> GetPagesByIdsAsync(int[] pageIds);

    Task UpdatePageAsync(CMSPage page);

    Task DeletePageAsync(CMSPage page);

    Task<IPagedList<CMSPageProduct>> GetPageProductsByPageIdAsync(int pageId, int pageIndex = 0, int pageSize = int.MaxValue - 1);

    Task<CMSPageProduct> GetPageProductByIdAsync(int pageProductId);

    Task DeletePageProductAsync(CMSPageProduct pageProduct);

    Task InsertPageProductAsync(CMSPageProduct pageProduct);

    Task UpdatePageProductAsync(CMSPageProduct pageProduct);


    Task<IList<CMSPageCategory>> GetPageCategoriesByPageIdAsync(int pageId);

    Task<CMSPageCategory> GetPageCategoryByIdAsync(int pageCategoryId);

    Task DeletePageCategoryAsync(CMSPageCategory pageCategory);

    Task InsertPageCategoryAsync(CMSPageCategory pageCategory);

    Task UpdatePageCategoryAsync(CMSPageCategory pageCategory);


    Task<IList<CMSPageManufacturer>> GetPageManufacturersByPageIdAsync(int pageId);

    Task<CMSPageManufacturer> GetPageManufacturerByIdAsync(int pageManufacturerId);

    Task DeletePageManufacturerAsync(CMSPageManufacturer pageManufacturer);

    Task InsertPageManufacturerAsync(CMSPageManufacturer pageManufacturer);

    Task UpdatePageManufacturerAsync(CMSPageManufacturer pageManufacturer);

    /// <summary>
    /// Unlike the product, category and manufacturer link lookups, this one also takes an optional
    /// store id and customer.
    /// </summary>
    Task<IList<CMSPageGroup>> GetPageGroupsByPageIdAsync(int pageId, int storeId = 0, Customer customer = null);

    Task<CMSPageGroup> GetPageGroupByIdAsync(int pageGroupId);

    Task DeletePageGroupAsync(CMSPageGroup pageGroup);

    Task InsertPageGroupAsync(CMSPageGroup pageGroup);

    Task UpdatePageGroupAsync(CMSPageGroup pageGroup);

    Task<IPagedList<CMSPageGroup>> GetPageGroupsByPageGroupIdAsync(int pageGroupId, int pageIndex = 0, int pageSize = int.MaxValue - 1);

    /// <summary>
    /// The default pageSize here is int.MaxValue, one more than the other paged methods use.
    /// </summary>
    Task<IPagedList<CMSPage>> GetAllPagesByTagAsync(string tag = "", int storeId = 0, Customer customer = null,
            int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// storeId has no default, so every caller must pass it.
    /// </summary>
    Task<IList<PageTag>> GetAllPageTagsAsync(int storeId, Customer customer = null, bool showHidden = false);
}
