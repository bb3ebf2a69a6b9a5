/*
 * Builds the admin view models for CMS pages: search forms, paged grids of pages, grids of a
 * page's product, category, manufacturer and group mappings, the add pop-up, and the full edit
 * form. Each grid method first fetches one page of entities or mappings from IPageService, then
 * hands PrepareToGridAsync a SelectAwait projection that builds one row model per item. Both page
 * list methods preload every grouped page once and pass each row to PreparePageModelAsync with
 * excludeProperties true, which fills only the grid fields; with false it fills the edit form's
 * select lists, tags and locales instead. The only mutable state is showDebugInfo, which the
 * constructor reads once from the settings.
 */
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Menus;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Extensions;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

/// <summary>
/// Represents the page model factory
/// </summary>
public class PageModelFactory : IPageModelFactory
{
    #region Fields
    private readonly IBaseAdminModelFactory _baseAdminModelFactory;
    private readonly ILocalizedModelFactory _localizedModelFactory;
    private readonly IAclSupportedModelFactory _aclSupportedModelFactory;
    private readonly IStoreMappingSupportedModelFactory _storeMappingSupportedModelFactory;
    private readonly IPageService _pageService;
    private readonly IMenuService _menuService;
    private readonly IPageProcessingService _pageProcessingService;
    private readonly IPageTemplateService _pageTemplateService;
    private readonly IStoreService _storeService;
    private readonly ICustomerService _customerService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IProductService _productService;
    private readonly ICategoryService _categoryService;
    private readonly IManufacturerService _manufacturerService;
    private readonly ILocalizationService _localizationService;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly CatalogSettings _catalogSettings;
    private readonly CMSManagerSettings _cmsManagerSettings;
    private readonly AllaVex _allaVex;
    /// <summary>
    /// Copied from CMSManagerSettings in the constructor and never reread, so changing the setting
    /// later has no effect on an instance that already exists.
    /// </summary>
    private bool showDebugInfo;
    #endregion

    #region Ctor
    public PageModelFactory(IBaseAdminModelFactory baseAdminModelFactory,
        ILocalizedModelFactory localizedModelFactory,
        IAclSupportedModelFactory aclSupportedModelFactory,
        IStoreMappingSupportedModelFactory storeMappingSupportedModelFactory,
        IPageService pageService,
        IMenuService menuService,
        IPageProcessingService pageProcessingService,
        IPageTemplateService pageTemplateService,
        IStoreService storeService,
        ICustomerService customerService,
        IUrlRecordService urlRecordService,
        IProductService productService,
        ICategoryService categoryService,
        IManufacturerService manufacturerService,
        ILocalizationService localizationService,
        IAclService aclService,
        IStoreMappingService storeMappingService,
        CatalogSettings catalogSettings,
        CMSManagerSettings cmsManagerSettings,
        AllaVex allaVex)
    {
        _baseAdminModelFactory = baseAdminModelFactory;
        _localizedModelFactory = localizedModelFactory;
        _aclSupportedModelFactory = aclSupportedModelFactory;
        _storeMappingSupportedModelFactory = storeMappingSupportedModelFactory;
        _pageService = pageService;
        _menuService = menuService;
        _pageProcessingService = pageProcessingService;
        _pageTemplateService = pageTemplateService;
        _storeService = storeService;
        _customerService = customerService;
        _urlRecordService = urlRecordService;
        _productService = productService;
        _categoryService = categoryService;
        _manufacturerService = manufacturerService;
        _localizationService = localizationService;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _catalogSettings = catalogSettings;
        _cmsManagerSettings = cmsManagerSettings;
        // Read once here; LogAsync checks this copy rather than the settings object.
        showDebugInfo = _cmsManagerSettings.showDebugInfo;
        _allaVex = allaVex;
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Logs a message when debug info is enabled
    /// </summary>
    /// <param name="message">Message</param>
    /// <returns>A <see cref="Task"/> that represents the asynchronous operation</returns>
    private async Task LogAsync(string message)
    {
        // When debug info is off, the message is dropped and nothing is passed to _allaVex.
        if (showDebugInfo)
        {
            await _allaVex.LogMessageAsync(message);
        }
    }

    /// <summary>
    /// The same as in nop and added default Value
    /// </summary>
    private async Task PrepareDefaultItemAsync(IList<SelectListItem> items, bool withSpecialDefaultItem, string defaultItemText = null)
    {
        // The list is changed in place: the default entry is inserted into the caller's collection
        // rather than into a new list.
        ArgumentNullException.ThrowIfNull(items);

        // Without the flag the list is left exactly as the caller built it.
        if (!withSpecialDefaultItem)
            return;

        //prepare item text
        defaultItemText ??= await _localizationService.GetResourceAsync("Admin.Catalog.Categories.Fields.Parent.None");

        //insert this default item at first
        items.Insert(0, new SelectListItem { Text = defaultItemText, Value = "0" });
    }

    /// <summary>
    /// The same as in nop.Web.Framework.Factories.AbstractModelFactory
    /// </summary>
    private async Task PreparePageTypeSelectListAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
    {
        // Fills the caller's list in place, so calling it twice on the same list adds every entry
        // twice.
        ArgumentNullException.ThrowIfNull(items);

        // SimplePage only picks the PageType enum; the extension lists every PageType value, and
        // false keeps SimplePage from being marked as selected.
        foreach (var item in await PageType.SimplePage.ToSelectListAsync(false))
        {
            items.Add(item);
        }

        // The default entry goes in after the enum values but is inserted at index 0, so it still
        // ends up first.
        await PrepareDefaultItemAsync(items, withSpecialDefaultItem, defaultItemText);
    }

    /// <summary>
    /// Prepare simple page search model
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <param name="cmsPage">CMS page</param>
    protected virtual void PreparePageSearchModel(PageSearchModel searchModel, CMSPage cmsPage)
    {
        // Both arguments are required because the page's Id is copied onto the nested search
        // model.
        ArgumentNullException.ThrowIfNull(searchModel);
        ArgumentNullException.ThrowIfNull(cmsPage);

        // The nested search model carries the page id, so the grids on the edit form query by this
        // page.
        searchModel.PageId = cmsPage.Id;

        //prepare page size
        searchModel.SetGridPageSize();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Prepare page search model
    /// </summary>
    /// <param name="searchModel">Page search model</param>
    /// <returns>Page search model</returns>
    public virtual async Task<PageSearchModel> PreparePageSearchModelAsync(PageSearchModel searchModel)
    {
        // Fills the list search form: grid page size, store choices, page type choices, and
        // whether to show the store filter.
        ArgumentNullException.ThrowIfNull(searchModel);

        //prepare page size
        searchModel.SetGridPageSize();

        //prepare available stores
        await _baseAdminModelFactory.PrepareStoresAsync(searchModel.AvailableStores);

        // true adds a leading default entry with value "0" ahead of the page types.
        await PreparePageTypeSelectListAsync(searchModel.AvailablePageTypes, true);

        // The store filter is hidden when store limits are ignored globally or when the store list
        // leaves nothing to choose.
        searchModel.HideStoresList = _catalogSettings.IgnoreStoreLimitations || searchModel.AvailableStores.SelectionIsNotPossible();

        return searchModel;
    }

    /// <summary>
    /// Prepare paged simple page list model
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <returns>Simple page list model</returns>
    public virtual async Task<PageListModel> PreparePageListModelAsync(PageSearchModel searchModel)
    {
        // Grid pages are 1-based and the service's page index is 0-based: Page 3 with PageSize 15
        // gives index 2, that is rows 31 to 45.
        ArgumentNullException.ThrowIfNull(searchModel);

        //get simple pages
        var pages = await _pageService.GetAllPagesAsync(searchModel.SearchPageName, searchModel.SearchPageTypeId,
            0, 0, 0, 0, 0,
            searchModel.Page - 1, searchModel.PageSize, searchModel.SearchStoreId, null, true);

        // Every grouped page is loaded once in a single page of size int.MaxValue - 1 and shared
        // by all rows, so breadcrumbs in PrepareGridPageNameAsync come from this list instead of
        // one lookup per group.
        var allGroupedPages = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0,
            0, int.MaxValue - 1, 0, null, true);
        //prepare list model
        return await new PageListModel().PrepareToGridAsync(searchModel, pages, () =>
        {
            // The rows are built only when PrepareToGridAsync runs the delegate; each page is
            // mapped and then completed with the grid-only fields.
            return pages.SelectAwait(async x =>
            {
                //fill in model values from the entity
                var pageModel = x.ToModel<PageModel>();

                //prepare common model fields
                return await PreparePageModelAsync(pageModel, x, true, allGroupedPages);
            });
        });
    }

    /// <summary>
    /// Prepare page model
    /// </summary>
    /// <param name="model">Page model</param>
    /// <param name="cmsPage">Page</param>
    /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
    /// <param name="allGroupedPages">All grouped pages</param>
    /// <returns>Page model</returns>
    public virtual async Task<PageModel> PreparePageModelAsync(PageModel model,
        CMSPage cmsPage, bool excludeProperties, IList<CMSPage> allGroupedPages = null)
    {
        // Stays null when there is no entity, so PrepareLocalizedModelsAsync gets no callback and
        // the locale models receive no stored translations.
        Func<PageLocalizedModel, int, Task> localizedModelConfiguration = null;

        // A model passed in by the caller is kept as it is, for example one posted back after a
        // failed validation; only when none is given is one built from the entity or left blank.
        if (model == null)
        {
            if (cmsPage == null)
            {
                model = new PageModel();
            }
            else
            {
                model = cmsPage.ToModel<PageModel>();
            }
        }

        // false fills the edit form (select lists, tags, locales, ACL and stores); true fills only
        // the grid fields Name, PageTypeName and Description.
        if (!excludeProperties)
        {
            // These steps need a stored page; for a new page they are skipped and only the shared
            // lists below are filled.
            if (cmsPage != null)
            {
                // Links the nested grids on the edit form to this page and sets their page size.
                PreparePageSearchModel(model.PageSearchModel, cmsPage);

                //prepare localized models
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    // The two false arguments return an empty value when a language has no
                    // translation instead of the default-language text, so untranslated fields
                    // show empty in the editor.
                    locale.Name = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.Name, languageId, false, false);
                    locale.Author = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.Author, languageId, false, false);
                    locale.ShortDescription = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.ShortDescription, languageId, false, false);
                    locale.FullDescription = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.FullDescription, languageId, false, false);
                    locale.MetaKeywords = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.MetaKeywords, languageId, false, false);
                    locale.MetaDescription = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.MetaDescription, languageId, false, false);
                    locale.MetaTitle = await _localizationService.GetLocalizedAsync(cmsPage, entity => entity.MetaTitle, languageId, false, false);
                    // The SE name uses the same rule, empty when this language has no URL record
                    // of its own.
                    locale.SeName = await _urlRecordService.GetSeNameAsync(cmsPage, languageId, false, false);
                };

                // Language 0 with the default fallback allowed gives the page's standard SE name.
                model.SeName = await _urlRecordService.GetSeNameAsync(cmsPage, 0, true, false);

                //page templates
                model.SimplePageTemplateId = cmsPage.PageTemplateId;
                // Both template fields get the same stored PageTemplateId; which of them the form
                // uses depends on the page type.
                model.GroupedPageTemplateId = cmsPage.PageTemplateId;

                //page menu item
                var topMenuItem = await _menuService.GetPageMenuItemAsync(cmsPage);
                // When no menu item points to this page, TopMenuItemId keeps whatever value the
                // model already had.
                if (topMenuItem != null)
                    model.TopMenuItemId = topMenuItem.Id;

                //Add to TopMenu
                model.AddToTopMenu = model.TopMenuItemId != 0;
            }

            // Tags are emitted as a JavaScript array literal for the tag editor; two tags "News"
            // and "Tips" give var initialPageTags = ["News", "Tips"]; and no tags give var
            // initialPageTags = [];.
            var allPageTags = await _pageService.GetAllPageTagsAsync(0, null, true);
            var sbPageTags = new StringBuilder();
            sbPageTags.Append("var initialPageTags = [");
            for (var i = 0; i < allPageTags.Count; i++)
            {
                var pageTag = allPageTags[i];
                sbPageTags.Append('\"');
                // Encoding escapes quotes and other special characters in a tag name so it cannot
                // end the string literal early.
                sbPageTags.Append(JavaScriptEncoder.Default.Encode(pageTag.Name));
                sbPageTags.Append('\"');
                // The separator is written after every tag but the last, so the array has no
                // trailing comma.
                if (i != allPageTags.Count - 1)
                    sbPageTags.Append(", ");
            }

            sbPageTags.Append("];");

            // This field is set for new and existing pages alike, since the tag list does not
            // depend on the page.
            model.InitialPageTags = sbPageTags.ToString();

            //prepare localized models
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            //prepare available page templates
            model.NumberOfAvailableGroups = (await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0, 0, 1, 0, null, true)).TotalCount;
            var templates = await _pageTemplateService.GetAllPageTemplatesAsync();

            foreach (var template in templates)
            {
                // Any template whose PageType is not SimplePage is offered in the grouped template
                // list.
                if (template.PageType == PageType.SimplePage)
                {
                    model.AvailableSimplePageTemplates.Add(new SelectListItem
                    {
                        Text = template.Name,
                        Value = template.Id.ToString()
                    });
                }
                else
                {
                    model.AvailableGroupedPageTemplates.Add(new SelectListItem
                    {
                        Text = template.Name,
                        Value = template.Id.ToString()
                    });
                }
            }

            //prepare available parent pages
            var allParentPages = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0, 0, int.MaxValue - 1, 0, null, true);

            // Every grouped page becomes a parent choice, labelled with its breadcrumb built from
            // the same preloaded list.
            foreach (var parentPage in allParentPages)
            {
                // The page being edited is left out so it cannot be picked as its own parent; for
                // a new page nothing is excluded.
                if (cmsPage == null || parentPage.Id != cmsPage.Id)
                {
                    model.AvailableParentPages.Add(new SelectListItem
                    {
                        Value = parentPage.Id.ToString(),
                        Text = await _pageProcessingService.GetFormattedBreadCrumbAsync(parentPage, allParentPages)
                    });
                }
            }
            var pageName = await _localizationService.GetResourceAsync("Admin.ContentManagement.Page.PageName");
            // The "no parent" entry has value "0" and is inserted first, labelled with the
            // page-name resource text.
            await PrepareDefaultItemAsync(model.AvailableParentPages, true, pageName);

            //prepare model admin customer roles
            await _aclSupportedModelFactory.PrepareModelCustomerRolesAsync(model, nameof(CMSPage));

            //prepare model stores
            await _storeMappingSupportedModelFactory.PrepareModelStoresAsync(model, cmsPage, excludeProperties);

            //prepare available categories
            var allCategories = await _categoryService.GetAllCategoriesAsync(showHidden: true);
            // The count is taken from the full list before the options are built, so it matches
            // the number of category options.
            model.NumberOfAvailableCategories = allCategories.Count;
            // Each category is labelled with its breadcrumb, resolved against the already loaded
            // list.
            foreach (var category in allCategories)
            {
                model.AvailableCategories.Add(new SelectListItem
                {
                    Value = category.Id.ToString(),
                    Text = await _categoryService.GetFormattedBreadCrumbAsync(category, allCategories)
                });
            }

            //prepare available manufacturers
            var allManufacturers = await _manufacturerService.GetAllManufacturersAsync(showHidden: true);
            // As with categories, the count and the options come from one list of all
            // manufacturers, hidden ones included.
            model.NumberOfAvailableManufacturers = allManufacturers.Count;
            foreach (var manufacturer in allManufacturers)
            {
                // Manufacturers are shown by plain name, without a breadcrumb.
                model.AvailableManufacturers.Add(new SelectListItem
                {
                    Value = manufacturer.Id.ToString(),
                    Text = manufacturer.Name
                });
            }
        }
        else
        {
            // Both strings stay empty when there is no entity, when the page has no store or ACL
            // limits, or when no mappings exist.
            var commaSeparatedStores = "";
            var commaSeparatedRoles = "";
            if (cmsPage != null)
            {
                //prepare HTML encoded page name
                model.PageName = await PrepareGridPageNameAsync(cmsPage, allGroupedPages);

                //prepare page type name
                model.PageTypeName = await _localizationService.GetLocalizedEnumAsync(cmsPage.PageType);

                // Store names are collected only when the page is limited to stores; otherwise the
                // "all stores" text is used below.
                if (cmsPage.LimitedToStores)
                {
                    var existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(cmsPage);
                    if (existingStoreMappings.Count > 0)
                    {
                        for (var i = 0; i < existingStoreMappings.Count; i++)
                        {
                            var store = await _storeService.GetStoreByIdAsync(existingStoreMappings[i].StoreId);
                            // A mapping whose store no longer exists adds no name, but the
                            // separator is still written after it.
                            commaSeparatedStores += store?.Name;
                            if (i != existingStoreMappings.Count - 1)
                                commaSeparatedStores += ", ";
                        }
                    }
                }

                // Roles are listed only when the page is subject to ACL; with no roles the access
                // line is left out of the description.
                if (cmsPage.SubjectToAcl)
                {
                    var roles = await _aclService.GetAclRecordsAsync(cmsPage);
                    if (roles.Count() > 0)
                    {
                        for (var i = 0; i < roles.Count; i++)
                        {
                            var role = await _customerService.GetCustomerRoleByIdAsync(roles[i].CustomerRoleId);
                            commaSeparatedRoles += role?.Name;
                            if (i != roles.Count - 1)
                                commaSeparatedRoles += ", ";
                        }
                    }
                }
            }

            // An empty store list means the page shows in every store, so the "all stores"
            // resource text is shown.
            if (string.IsNullOrWhiteSpace(commaSeparatedStores))
            {
                commaSeparatedStores = await _localizationService.GetResourceAsync("Admin.Configuration.Settings.StoreScope.AllStores");
            }

            // The description is HTML for the grid: always a store line, then a "<br />" and an
            // access line only when roles were found, for example "Store: Main, Outlet<br />Access
            // control: Guests".
            var description = new StringBuilder();
            description.Append(await _localizationService.GetResourceAsync("Admin.Common.Store")).Append(": ").Append(commaSeparatedStores);
            if (!string.IsNullOrWhiteSpace(commaSeparatedRoles))
            {
                description.Append("<br />").Append(await _localizationService.GetResourceAsync("Admin.Common.AccessControl")).Append(": ").Append(commaSeparatedRoles);
            }
            model.Description = description.ToString();
        }

        return model;
    }

    /// <summary>
    /// Prepares HTML encoded page name for grid
    /// </summary>
    /// <returns>The HTML encoded page name</returns>
    protected virtual async Task<string> PrepareGridPageNameAsync(CMSPage cmsPage, IList<CMSPage> allGroupedPages)
    {
        // A grouped page is shown by its own breadcrumb, built from the preloaded grouped pages
        // and HTML encoded.
        if (cmsPage.PageType == PageType.GroupedPage)
        {
            return WebUtility.HtmlEncode(await _pageProcessingService.GetFormattedBreadCrumbAsync(cmsPage, allGroupedPages));
        }

        // A simple page is shown once for each group it belongs to, so the same page can fill
        // several lines of one cell.
        var pageGroupMappings = await _pageService.GetPageGroupsByPageIdAsync(cmsPage.Id);

        var pageNamesInGroups = new List<string>();
        foreach (var mapping in pageGroupMappings)
        {
            // The group is looked up in the preloaded list first and fetched from the service only
            // when that list is null or does not contain it.
            var group = allGroupedPages?.FirstOrDefault(g => g.Id == mapping.GroupId)
                        ?? await _pageService.GetPageByIdAsync(mapping.GroupId);
         
            // Mappings whose group no longer exists are skipped.
            if (group != null)
            {
                var groupBreadcrumb = await _pageProcessingService.GetFormattedBreadCrumbAsync(group, allGroupedPages);
                // Each line is encoded on its own, so names cannot inject markup while the "<br/>"
                // joins added below stay markup.
                pageNamesInGroups.Add(WebUtility.HtmlEncode($"{groupBreadcrumb} -> {cmsPage.Name}"));
            }
        }

        // A page in groups G1 and G2 gives "G1 -> Name<br/>G2 -> Name" with each group shown by
        // its breadcrumb; a page in no group gives just its encoded name.
        return pageNamesInGroups.Any() ? string.Join("<br/>", pageNamesInGroups) : WebUtility.HtmlEncode(cmsPage.Name);
    }

    /// <summary>
    /// Prepare paged simple page product list model
    /// </summary>
    /// <param name="searchModel">Simple page product search model</param>
    /// <returns>Simple page product list model</returns>
    public virtual async Task<PageProductListModel> PreparePageProductListModelAsync(PageProductSearchModel searchModel)
    {
        //get simple page products
        var productPages = await _pageService.GetPageProductsByPageIdAsync(searchModel.PageId,
            searchModel.Page - 1, searchModel.PageSize);

        //prepare list model
        return await new PageProductListModel().PrepareToGridAsync(searchModel, productPages, () =>
        {
            // Each mapping row looks up its product; a missing product shows as "Unknown" and
            // unpublished.
            return productPages.SelectAwait(async x =>
            {
                var product = await _productService.GetProductByIdAsync(x.ProductId);

                return new PageProductModel
                {
                    Id = x.Id,
                    PageId = x.PageId,
                    ProductId = x.ProductId,
                    ProductName = product?.Name ?? "Unknown",
                    Published = product?.Published ?? false,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare paged simple page category list model
    /// </summary>
    /// <param name="searchModel">Simple page category search model</param>
    /// <returns>Simple page category list model</returns>
    public virtual async Task<PageCategoryListModel> PreparePageCategoryListModelAsync(PageCategorySearchModel searchModel)
    {
        //get simple page categories
        var pageCategories = (await _pageService.GetPageCategoriesByPageIdAsync(searchModel.PageId)).ToPagedList(searchModel);

        //prepare list model
        return await new PageCategoryListModel().PrepareToGridAsync(searchModel, pageCategories, () =>
        {
            // All category mappings are loaded and then paged in memory by ToPagedList, unlike the
            // product grid, which the service pages.
            return pageCategories.SelectAwait(async x =>
            {
                var category = await _categoryService.GetCategoryByIdAsync(x.CategoryId);
                // The breadcrumb is built only for a category that still exists; a mapping to a
                // deleted category shows "Unknown" and unpublished.
                var categoryBreadcrumb = category != null
                    ? await _categoryService.GetFormattedBreadCrumbAsync(
                        await _categoryService.GetCategoryByIdAsync(x.CategoryId))
                    : "Unknown";

                return new PageCategoryModel
                {
                    Id = x.Id,
                    PageId = x.PageId,
                    CategoryId = x.CategoryId,
                    Category = categoryBreadcrumb,
                    Published = category?.Published ?? false,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare paged simple page manufacturer list model
    /// </summary>
    /// <param name="searchModel">Simple page manufacturer search model</param>
    /// <returns>Simple page manufacturer list model</returns>
    public virtual async Task<PageManufacturerListModel> PreparePageManufacturerListModelAsync(PageManufacturerSearchModel searchModel)
    {
        //get simple page manufacturers
        var pageManufacturers = (await _pageService.GetPageManufacturersByPageIdAsync(searchModel.PageId)).ToPagedList(searchModel);

        //prepare list model
        return await new PageManufacturerListModel().PrepareToGridAsync(searchModel, pageManufacturers, () =>
        {
            // Mappings are loaded in full and paged in memory; a missing manufacturer shows as
            // "Unknown" and unpublished.
            return pageManufacturers.SelectAwait(async x =>
            {
                var manufacturer = await _manufacturerService.GetManufacturerByIdAsync(x.ManufacturerId);

                return new PageManufacturerModel
                {
                    Id = x.Id,
                    PageId = x.PageId,
                    ManufacturerId = x.ManufacturerId,
                    Manufacturer = manufacturer?.Name ?? "Unknown",
                    Published = manufacturer?.Published ?? false,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare paged simple page list model by page group Id
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <returns>Simple page list model</returns>
    public virtual async Task<ChildSimplePageListModel> PrepareChildSimplePageListModelAsync(ChildSimplePageSearchModel searchModel)
    {
        //get simple page group mappings
        var pageGroups = await _pageService.GetPageGroupsByPageGroupIdAsync(searchModel.PageId,
            searchModel.Page - 1, searchModel.PageSize);

        //prepare list model
        return await new ChildSimplePageListModel().PrepareToGridAsync(searchModel, pageGroups, () =>
        {
            // searchModel.PageId is the group here; each mapping row loads its member page, and a
            // missing page leaves Name and AdminComment null and Published false.
            return pageGroups.SelectAwait(async x =>
            {
                var page = await _pageService.GetPageByIdAsync(x.PageId);

                return new ChildSimplePageModel
                {
                    Id = x.Id,
                    GroupId = x.GroupId,
                    PageId = x.PageId,
                    Name = page?.Name,
                    AdminComment = page?.AdminComment,
                    Published = page?.Published ?? false,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare paged child grouped page list model by parent Id
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <returns>Simple page list model</returns>
    public virtual async Task<ChildGroupedPageListModel> PrepareChildGroupedPageListModelAsync(ChildGroupedPageSearchModel searchModel)
    {
        //get childs
        var childPages = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, searchModel.PageId, 0, 0, 0, 0,
            searchModel.Page - 1, searchModel.PageSize, 0, null, false);

        //prepare list model
        return await new ChildGroupedPageListModel().PrepareToGridAsync(searchModel, childPages, () =>
        {
            return childPages.SelectAwait(async x =>
            {
                var fname = x.Name;
   
                if (x.PageType == PageType.GroupedPage)
                {
                    // No preloaded list is given, so the breadcrumb is built without the shared
                    // grouped-page list used by the main grid.
                    fname = await _pageProcessingService.GetFormattedBreadCrumbAsync(x, null);
                }

                return new ChildGroupedPageModel
                {
                    Id = x.Id,
                    Name = fname,
                    AdminComment = x.AdminComment,
                    Published = x.Published,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare paged parent grouped page list model
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <returns>Simple page list model</returns>
    public virtual async Task<ParentGroupedPageListModel> PrepareParentGroupedPageListModelAsync(ParentGroupedPageSearchModel searchModel)
    {
        //get simple page group mappings
        var pageGroups = (await _pageService.GetPageGroupsByPageIdAsync(searchModel.PageId)).ToPagedList(searchModel);

        //prepare list model
        return await new ParentGroupedPageListModel().PrepareToGridAsync(searchModel, pageGroups, () =>
        {
            // searchModel.PageId is the member page here; each row shows the group that the
            // mapping's GroupId points to.
            return pageGroups.SelectAwait(async x =>
            {
                //fill in model values from the entity
                var page = await _pageService.GetPageByIdAsync(x.GroupId);

                var fname = page?.Name;

                // A missing group leaves fname null, and the null-conditional test keeps that case
                // out of the breadcrumb branch.
                if (page?.PageType == PageType.GroupedPage)
                {
                    fname = await _pageProcessingService.GetFormattedBreadCrumbAsync(page, null);
                }

                return new ParentGroupedPageModel
                {
                    Id = x.Id,
                    Name = fname,
                    GroupId = x.GroupId,
                    PageId = x.PageId,
                    AdminComment = page?.AdminComment,
                    Published = page?.Published ?? false,
                    DisplayOrder = x.DisplayOrder
                };
            });
        });
    }

    /// <summary>
    /// Prepare simple page search model for add popup view
    /// </summary>
    /// <param name="searchModel">Simple page search model</param>
    /// <returns>Simple page search model</returns>
    public virtual async Task<AddPopUpPageModel> PrepareAddPopUpPageModelAsync(AddPopUpPageModel searchModel)
    {
        // Fills the search form of the add pop-up, which offers exactly one page type.
        ArgumentNullException.ThrowIfNull(searchModel);

        //prepare page size
        searchModel.SetGridPageSize();

        //prepare available stores
        await _baseAdminModelFactory.PrepareStoresAsync(searchModel.AvailableStores);

        searchModel.HideStoresList = _catalogSettings.IgnoreStoreLimitations || searchModel.AvailableStores.SelectionIsNotPossible();

        var pageType = PageType.SimplePage;

        // The two grouped-page entity groups search for grouped pages; any other value, null
        // included, keeps SimplePage.
        if (searchModel.EntityGroup == "groupedpageparents" || searchModel.EntityGroup == "groupedpagechildren") 
        {
            pageType = PageType.GroupedPage;
        }

        // Only the one chosen type is added, labelled with its localized enum name.
        searchModel.AvailablePageTypes.Add(new SelectListItem
            {
                Value = ((int)pageType).ToString(),
                Text = await _localizationService.GetLocalizedEnumAsync(pageType)
            }
        );
        // true whenever the list holds just this one entry, so the type filter is hidden and the
        // user cannot switch type.
        searchModel.HidePageTypesList = searchModel.AvailablePageTypes.Count() == 1;

        return searchModel;
    }

    /// <summary>
    /// Prepare tab content search model
    /// </summary>
    /// <param name="searchModel">Page search model</param>
    /// <returns>Page search model</returns>
    public virtual Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel)
    {
        // Only the grid page size is set; nothing else on the model is filled.
        ArgumentNullException.ThrowIfNull(searchModel);

        //prepare page size
        searchModel.SetGridPageSize();
        return Task.FromResult(searchModel);
    }

    /// <summary>
    /// Prepare paged simple page list model in tab content
    /// </summary>
    /// <param name="searchModel">Tab content search model</param>
    /// <returns>Simple page list model</returns>
    public virtual async Task<PageListModel> PreparePageListModelAsync(TabContentSearchModel searchModel)
    {
        ArgumentNullException.ThrowIfNull(searchModel);


        // Each id stays 0 unless EntityGroup names it; the page query uses them as filters.
        var productId = 0;
        var categoryId = 0;
        var manufacturerId = 0;
        var groupedPageId = 0;

        // EntityGroup must not be null, since Equals is called on it; matching ignores case, so
        // "Product" and "product" both select the product filter.
        if (searchModel.EntityGroup.Equals("product", StringComparison.InvariantCultureIgnoreCase))
        {
            productId = searchModel.EntityId;
        }

        if (searchModel.EntityGroup.Equals("manufacturer", StringComparison.InvariantCultureIgnoreCase))
        {
            manufacturerId = searchModel.EntityId;
        }

        if (searchModel.EntityGroup.Equals("category", StringComparison.InvariantCultureIgnoreCase))
        {
            categoryId = searchModel.EntityId;
        }

        // "pageparent" filters by grouped page; a string can equal at most one of these four
        // names, so no more than one id is ever set.
        if (searchModel.EntityGroup.Equals("pageparent", StringComparison.InvariantCultureIgnoreCase))
        {
            groupedPageId = searchModel.EntityId;
        }

        // An unknown or empty entity group, or an EntityId of 0, gives an empty list model instead
        // of listing every page.
        if (productId == 0 && categoryId == 0 && manufacturerId == 0 && groupedPageId == 0)
        {
            return new PageListModel();   
        }

        //get simple pages
        var pages = await _pageService.GetAllPagesAsync(groupPageId: groupedPageId, productId: productId, categoryId: categoryId, manufacturerId: manufacturerId,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize, showHidden: true);

        // As in the main page list, all grouped pages are preloaded once so each row's breadcrumb
        // name avoids its own lookups.
        var allGroupedPages = await _pageService.GetAllPagesAsync("", (int)PageType.GroupedPage, 0, 0, 0, 0, 0,
            0, int.MaxValue - 1, 0, null, true);

        //prepare list model
        return await new PageListModel().PrepareToGridAsync(searchModel, pages, () =>
        {
            // Rows are built the same way as in the main page grid, so both grids show the same
            // name, type and description fields.
            return pages.SelectAwait(async x =>  
            {
                //fill in model values from the entity
                var pageModel = x.ToModel<PageModel>();

                //prepare common model fields
                return await PreparePageModelAsync(pageModel, x, true, allGroupedPages);
            });
        });
    }
    #endregion
}
