using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

/// <summary>
/// Represents a page service
/// </summary>
public partial interface IPageProcessingService
{
    /// <summary>
    /// Returns a list of related products
    /// </summary>
    /// <param name="pageId">Page ID</param>
    /// <returns>A task that represents the asynchronous operation The task result contains the list of related products</returns>
    Task<IList<Product>> GetRelatedProductsByPageIdAsync(int pageId);

    /// <summary>
    /// Gets the pages designated to display in the top menu
    /// </summary>
    /// <param name="storeId">Store identifier; pass 0 to load all records</param>
    /// <param name="customer">Customer</param>
    /// <returns>Pages</returns>
    Task<IList<CMSPage>> GetPagesForTopMenuAsync(int storeId, Customer customer);

    /// <summary>
    /// Gets pages designated to display on the home page
    /// </summary>
    /// <param name="storeId">Store identifier; pass 0 to load all records</param>
    /// <param name="customer">Customer</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="orderBy">Sorting</param>
    /// <returns>Pages</returns>
    Task<IPagedList<CMSPage>> GetPagesDisplayedOnHomePageAsync(int storeId, Customer customer, int pageIndex = 0, int pageSize = int.MaxValue - 1, PageSortingEnum orderBy = default);

    /// <summary>
    /// Get related pages with shown on product details page
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <param name="storeId">Store identifier</param>
    /// <param name="customer">Customer</param>
    /// <returns>Pages</returns>
    Task<IList<CMSPage>> GetRelatedPagesByProductIdAsync(int productId, int storeId, Customer customer);

    /// <summary>
    /// Gets the first page id
    /// </summary>
    /// <param name="page">Page object</param>
    /// <param name="storeId">Store identifier</param>
    /// <param name="customer">Customer</param>
    /// <returns>Page id for page template</returns>
    Task<int> GetDefaultPageGroupAsync(CMSPage page, int storeId, Customer customer);

    /// <summary>
    /// Get a formatted breadcrumb for a page
    /// </summary>
    /// <param name="page">The page</param>
    /// <param name="allPages">All pages</param>
    /// <param name="separator">The separation characters used to separate page names</param>
    /// <param name="languageId">Language identifier for localization</param>
    /// <returns>Formatted breadcrumb</returns>
    Task<string> GetFormattedBreadCrumbAsync(CMSPage page,
        IList<CMSPage> allPages = null,
        string separator = ">>",
        int languageId = 0);

    /// <summary>
    /// Get the page breadcrumb
    /// </summary>
    /// <param name="page">The page</param>
    /// <param name="allPages">All pages</param>
    /// <param name="showHidden">A value indicating whether to load hidden records</param>
    /// <returns>Page breadcrumb</returns>
    Task<IList<CMSPage>> GetPageBreadCrumbAsync(CMSPage page, IList<CMSPage> allPages = null, bool showHidden = false);

    /// <summary>
    /// Get the URL path for a page
    /// </summary>
    /// <param name="page">The page</param>
    /// <param name="storeId">Store identifier</param>
    /// <param name="customer">Customer</param>
    /// <param name="languageId">Language identifier</param>
    /// <returns>URL path</returns>
    Task<string> GetPageUrlPathAsync(CMSPage page, int storeId,
        Customer customer,
        int? languageId = null);

    /// <summary>
    /// Gets the current root page title
    /// </summary>
    /// <param name="fallbackToResource">Fallback to resource lookup if title is not defined</param>
    /// <returns>Root page title or resource</returns>
    Task<string> GetRootPageTitleAsync(bool fallbackToResource = true);

    /// <summary>
    /// Gets the current root page description
    /// </summary>
    /// <returns>Root page description</returns>
    Task<string> GetRootPageDescriptionAsync();

    /// <summary>
    /// Gets the current root page meta keywords
    /// </summary>
    /// <returns>Root page meta keywords</returns>
    Task<string> GetRootPageMetaKeywordsAsync();

    /// <summary>
    /// Gets the current root page meta description
    /// </summary>
    /// <returns>Root page meta description</returns>
    Task<string> GetRootPageMetaDescriptionAsync();

    /// <summary>
    /// Gets the current root page meta title
    /// </summary>
    /// <returns>Root page meta title</returns>
    Task<string> GetRootPageMetaTitleAsync();

    /// <summary>
    /// Gets the current root page search engine friendly name (SEO name)
    /// Returns language SEO name or default one (if language is not being specified)
    /// </summary>
    /// <param name="languageId">Language identifier; pass 0 to load standard value instead of language specified</param>
    /// <returns>SE name</returns>
    Task<string> GetRootSeNameAsync(int? languageId = null);

    /// <summary>
    /// Save root page SE name
    /// </summary>
    /// <param name="seName">SE name</param>
    /// <param name="languageId">Language identifier; pass 0 to save standard value instead of language specified</param>
    Task<string> SaveRootSeNameAsync(string seName, int languageId);
}
