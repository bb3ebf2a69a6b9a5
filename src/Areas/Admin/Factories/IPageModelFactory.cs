using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

/// <summary>
/// Represents the page model factory interface
/// </summary>
public partial interface IPageModelFactory
{
    #region Pages

    /// <summary>
    /// Prepare page search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page search model</returns>
    Task<PageSearchModel> PreparePageSearchModelAsync(PageSearchModel searchModel);

    /// <summary>
    /// Prepare paged page list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page list model</returns>
    Task<PageListModel> PreparePageListModelAsync(PageSearchModel searchModel);

    /// <summary>
    /// Prepare page model
    /// </summary>
    /// <param name="model">Page model</param>
    /// <param name="cmsPage">Page</param>
    /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
    /// <param name="allGroupedPages">List of all grouped pages</param>
    /// <returns>Page model</returns>
    Task<PageModel> PreparePageModelAsync(PageModel model, CMSPage cmsPage, bool excludeProperties,
        IList<CMSPage> allGroupedPages = null);

    /// <summary>
    /// Prepare page product list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page product list model</returns>
    Task<PageProductListModel> PreparePageProductListModelAsync(PageProductSearchModel searchModel);

    /// <summary>
    /// Prepare page category list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page category list model</returns>
    Task<PageCategoryListModel> PreparePageCategoryListModelAsync(PageCategorySearchModel searchModel);

    /// <summary>
    /// Prepare page manufacturer list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page manufacturer list model</returns>
    Task<PageManufacturerListModel> PreparePageManufacturerListModelAsync(PageManufacturerSearchModel searchModel);

    /// <summary>
    /// Prepare child simple page list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Child simple page list model</returns>
    Task<ChildSimplePageListModel> PrepareChildSimplePageListModelAsync(ChildSimplePageSearchModel searchModel);

    /// <summary>
    /// Prepare child grouped page list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Child grouped page list model</returns>
    Task<ChildGroupedPageListModel> PrepareChildGroupedPageListModelAsync(ChildGroupedPageSearchModel searchModel);

    /// <summary>
    /// Prepare parent grouped page list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Parent grouped page list model</returns>
    Task<ParentGroupedPageListModel> PrepareParentGroupedPageListModelAsync(ParentGroupedPageSearchModel searchModel);

    /// <summary>
    /// Prepare add page pop-up model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Add page pop-up model</returns>
    Task<AddPopUpPageModel> PrepareAddPopUpPageModelAsync(AddPopUpPageModel searchModel);

    //prepare tab content model
    /// <summary>
    /// Prepare page search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page search model</returns>
    Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel);

    /// <summary>
    /// Prepare paged page list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page list model</returns>
    Task<PageListModel> PreparePageListModelAsync(TabContentSearchModel searchModel);
    #endregion
}
