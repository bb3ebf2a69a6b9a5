/*
 * Admin MVC controller for CMS pages: it lists, creates, edits and deletes pages, and manages the
 * links from a page to products, categories, manufacturers and other pages. Create and Edit share
 * one sequence: map the model onto the entity, pick the template by page type, save, then write
 * the slug, locales, picture SEO name, ACL, store mappings and menu item, save again, log the
 * activity and notify. Grid actions return JSON built by the page model factory, and popup and tab
 * views are resolved under the plugin folder through GetViewPath. While the license is not
 * registered, Create refuses new pages once 25 exist.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using Nop.Core.Domain.Media;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin;

public class CMSPageAdminController : BaseAdminController
{
    #region Logger
    /// <summary>
    /// Copied from the settings once in the constructor; ShowDebugAsync checks this copy, not the
    /// settings object.
    /// </summary>
    bool showDebugInfo;
    /// <summary>
    /// Receives the messages that ShowDebugAsync lets through.
    /// </summary>
    private readonly AllaVex _allaVex;
    #endregion
    #region Fields

    private readonly IPageModelFactory _pageModelFactory;
    private readonly Nop.Web.Areas.Admin.Factories.ICategoryModelFactory _categoryModelFactory;
    private readonly IPageService _pageService;
    private readonly Nop.Services.Menus.IMenuService _menuService;
    private readonly ILocalizationService _localizationService;
    private readonly INotificationService _notificationService;
    private readonly ICustomerActivityService _customerActivityService;
    private readonly IProductService _productService;
    private readonly ICustomerService _customerService;
    private readonly IPictureService _pictureService;
    private readonly IStoreService _storeService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly Nop.Services.Localization.ILanguageService _languageService;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IPageTemplateService _pageTemplateService;
    private readonly CMSManagerSettings _cmsManagerSettings;
    /// <summary>
    /// Asked for the license status (the page limit in Create) and for a license message
    /// (PreparePosibleLicense).
    /// </summary>
    private readonly TestDataPlugin _testData;
    #endregion

    #region Ctor

    public CMSPageAdminController(IPageModelFactory pageModelFactory,
        Nop.Web.Areas.Admin.Factories.ICategoryModelFactory categoryModelFactory,
        IPageService pageService,
        Nop.Services.Menus.IMenuService menuService,
        Nop.Services.Localization.ILocalizationService localizationService,
        Nop.Services.Messages.INotificationService notificationService,
        Nop.Services.Logging.ICustomerActivityService customerActivityService,
        Nop.Services.Catalog.IProductService productService,
        Nop.Services.Customers.ICustomerService customerService,
        Nop.Services.Media.IPictureService pictureService,
        Nop.Services.Stores.IStoreService storeService,
        Nop.Services.Localization.ILocalizedEntityService localizedEntityService,
        Nop.Services.Localization.ILanguageService languageService,
        Nop.Services.Security.IAclService aclService,
        Nop.Services.Stores.IStoreMappingService storeMappingService,
        Nop.Services.Seo.IUrlRecordService urlRecordService,
        IPageTemplateService pageTemplateService,
        CMSManagerSettings cmsManagerSettings,
        TestDataPlugin testData,
        AllaVex allaVex)
    {
        _pageModelFactory = pageModelFactory;
        _categoryModelFactory = categoryModelFactory;
        _pageService = pageService;
        _menuService = menuService;
        _localizationService = localizationService;
        _notificationService = notificationService;
        _customerActivityService = customerActivityService;
        _productService = productService;
        _customerService = customerService;
        _pictureService = pictureService;
        _storeService = storeService;
        _localizedEntityService = localizedEntityService;
        _languageService = languageService;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _urlRecordService = urlRecordService;
        _pageTemplateService = pageTemplateService;
        _cmsManagerSettings = cmsManagerSettings;
        _testData = testData;

        // Debug output depends on this flag taken at construction time.
        showDebugInfo = _cmsManagerSettings.showDebugInfo;
        _allaVex = allaVex;
    }
    #endregion
    /// <summary>
    /// Forwards a message to _allaVex only when debug info was enabled in the settings; otherwise
    /// it completes without doing anything.
    /// </summary>
    private async Task ShowDebugAsync(string message)
    {
        if (showDebugInfo)
            await _allaVex.LogMessageAsync(message);
    }
    #region Utilities
    /// <summary>
    /// Both notification wrappers pass the encode flag through unchanged, with true as the default.
    /// </summary>
    private void ErrorNotification(string message, bool encode = true)
    {
        _notificationService.ErrorNotification(message, encode);
    }
    private void SuccessNotification(string message, bool encode = true)
    {
        _notificationService.SuccessNotification(message, encode);
    }
    /// <summary>
    /// Syncs the page's ACL records with the roles selected in the model. Every role returned by
    /// GetAllCustomerRolesAsync(true) is checked: a selected role without a record gets one, and an
    /// unselected role with a record loses it. For example, existing {1,3} and selected {1,2}
    /// inserts 2, deletes 3 and keeps 1. SubjectToAcl is set only on the entity, so callers must
    /// persist the page afterwards, as Create and Edit do with their final UpdatePageAsync.
    /// </summary>
    private async Task UpdatePageAclsAsync(CMSPage page, PageModel model)
    {
        // An empty selection turns ACL off for the page. The loop below then deletes every record
        // for the listed roles.
        page.SubjectToAcl = model.SelectedCustomerRoleIds.Any();

        var existingAclRecords = await _aclService.GetAclRecordsAsync(page);
        var allCustomerRoles = await _customerService.GetAllCustomerRolesAsync(true);
        foreach (var customerRole in allCustomerRoles)
        {
            if (model.SelectedCustomerRoleIds.Contains(customerRole.Id))
            {
                //new role
                if (existingAclRecords.Count(acl => acl.CustomerRoleId == customerRole.Id) == 0)
                    await _aclService.InsertAclRecordAsync(page, customerRole.Id);
            }
            else
            {
                //remove role
                var aclRecordToDelete = existingAclRecords.FirstOrDefault(acl => acl.CustomerRoleId == customerRole.Id);
                // Only an existing record is deleted; an unselected role that never had one needs
                // no work.
                if (aclRecordToDelete != null)
                    await _aclService.DeleteAclRecordAsync(aclRecordToDelete);
            }
        }
    }
    /// <summary>
    /// For each locale, saves the seven localized text properties and a per-language slug. An empty
    /// Locales collection writes nothing.
    /// </summary>
    private async Task UpdateLocalesAsync(CMSPage page, PageModel model)
    {
        foreach (var localized in model.Locales)
        {
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.Name, localized.Name, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.Author, localized.Author, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.ShortDescription, localized.ShortDescription, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.FullDescription, localized.FullDescription, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.MetaKeywords, localized.MetaKeywords, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.MetaDescription, localized.MetaDescription, localized.LanguageId);
            await _localizedEntityService.SaveLocalizedValueAsync(page, x => x.MetaTitle, localized.MetaTitle, localized.LanguageId);

            //search engine name
            var seName = await _urlRecordService.ValidateSeNameAsync(page, localized.SeName, localized.Name, false);
            await _urlRecordService.SaveSlugAsync(page, seName, localized.LanguageId);
        }
    }
    /// <summary>
    /// Renames the page's picture file for SEO using a name derived from the page name. When no
    /// picture is found for PictureId, nothing changes.
    /// </summary>
    private async Task UpdatePictureSeoNamesAsync(CMSPage page)
    {
        var picture = await _pictureService.GetPictureByIdAsync(page.PictureId);
        if (picture != null)
            await _pictureService.SetSeoFilenameAsync(picture.Id, await _pictureService.GetPictureSeNameAsync(page.Name));
    }

    /// <summary>
    /// Builds a view path inside the plugin folder, e.g. "Edit" becomes PluginLog.Folder +
    /// "Views/CMSPage/Edit.cshtml".
    /// </summary>
    private string GetViewPath(string action)
    {
        return PluginLog.Folder + $"Views/CMSPage/{action+".cshtml"}";
    }

    /// <summary>
    /// Shows the license message as an error notification. An empty or null message shows nothing.
    /// Only the GET actions call this.
    /// </summary>
    private async Task PreparePosibleLicense()
    {
        string license = await _testData.GetMessageAboutLicenceAsync();
        if (!string.IsNullOrEmpty(license))
            ErrorNotification(license);
    }
    #endregion

    #region Methods

    #region Grid (list) pages

    /// <summary>
    /// Renders the list page from a fresh, empty search model; the grid then fetches rows through
    /// the POST overload.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> List()
    {
        //prepare model
        var model = await _pageModelFactory.PreparePageSearchModelAsync(new PageSearchModel());
        await PreparePosibleLicense();

        return View(GetViewPath("_List"), model);
    }

    /// <summary>
    /// Grid data endpoint: returns the factory's page list as JSON for the given paging and filter
    /// values.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> List(PageSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PreparePageListModelAsync(searchModel);

        return Json(model);
    }

    #endregion

    #region Create / Edit / Delete

    /// <summary>
    /// Defaults for a new page: simple page type, included in the sitemap, dated now in UTC.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Create()
    {
        //prepare model
        var model = new PageModel { PageTypeId = (int)PageType.SimplePage, IncludeInSitemap = true, DateUtc = DateTime.UtcNow };
        // No entity exists yet, so null is passed. The POST path passes true instead of false when
        // it redisplays the form.
        model = await _pageModelFactory.PreparePageModelAsync(model, null, false);
        await PreparePosibleLicense();
        return View(GetViewPath("Create"), model);
    }

    [HttpPost]
    [ParameterBasedOnFormName("save-continue", "continueEditing")]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Create(PageModel model, bool continueEditing)
    {
        // An invalid model skips all saving and falls through to redisplay the form with its
        // errors.
        if (ModelState.IsValid)
        {
            //free 25 pages limit
            int countPages=0;
            var licenseStatus = await _testData.GetLicenseStatusAsync();
            bool isRegisted = licenseStatus == LicenseStatus.Registered;
            
            if (!isRegisted)
            {
                // Counts pages with every filter id set to 0 and showHidden true.
                var pages = await _pageService.GetAllPagesAsync(groupPageId: 0, pageTypeId: 0, parentPageId: 0,
                    productId: 0,
                        categoryId: 0,
                        manufacturerId: 0,
                        showHidden: true);
                countPages = pages.Count();
            }
            // Registered licenses are never limited. Otherwise 24 existing pages still allow a new
            // one (24 < 25), while 25 do not.
            if (isRegisted || countPages < 25 )
            {
                var page = model.ToEntity<CMSPage>();
                page.CreatedOnUtc = DateTime.UtcNow;
                page.UpdatedOnUtc = DateTime.UtcNow;
                // Any page type other than SimplePage takes the grouped-page template.
                if (page.PageType == PageType.SimplePage)
                {
                    page.PageTemplateId = model.SimplePageTemplateId;
                }
                else // (page.PageType == PageType.GroupedPage)
                {
                    page.PageTemplateId = model.GroupedPageTemplateId;
                }
                // Inserted first so the page has an Id before the slug, localized values, ACL and
                // store records that refer to it are written.
                await _pageService.InsertPageAsync(page);

                //search engine name
                model.SeName = await _urlRecordService.ValidateSeNameAsync(page, model.SeName, page.Name, true);
                await _urlRecordService.SaveSlugAsync(page, model.SeName, 0);
                //locales
                await UpdateLocalesAsync(page, model);
                //picture seo names
                await UpdatePictureSeoNamesAsync(page);
                //ACL (customer roles)
                await UpdatePageAclsAsync(page, model);
                //stores
                await SaveStoreMappingsAsync(page, model);
                //menu item
                if (model.AddToTopMenu)
                {
                    await _menuService.CreatePageMenuItemAsync(page);
                }
                // Second save persists SubjectToAcl and LimitedToStores, which the ACL and store
                // helpers set only on the entity.
                await _pageService.UpdatePageAsync(page);

                //activity log
                await _customerActivityService.InsertActivityAsync("AddNewPage", string.Format(await _localizationService.GetResourceAsync("ActivityLog.AddNewPage"), page.Name), page);

                SuccessNotification(await _localizationService.GetResourceAsync("Plugins.CMS.Page.Added"));

                // continueEditing is true when the form was posted with the "save-continue"
                // button, as mapped by ParameterBasedOnFormName.
                return continueEditing ? RedirectToAction("Edit", new { id = page.Id }) : RedirectToAction("List");
            }
            else
            {
                // Limit reached: the error is added both to the model state and as a notification,
                // and the form is shown again.
                ModelState.AddModelError(string.Empty,"A free licensed  plugin allows to create up to 25 pages.");
                ErrorNotification(await _localizationService.GetResourceAsync("Plugins.CMS.LimitO 25.Error"));
            }
        }
        // Rebuilds the lists the view needs from the posted values, with true as the third
        // argument.
        model = await _pageModelFactory.PreparePageModelAsync(model, null, true);

        return View(GetViewPath("Create"), model);
    }
    /// <summary>
    /// Same sync pattern as UpdatePageAclsAsync, applied to store mappings: inserts missing
    /// mappings for selected stores and deletes mappings for unselected ones. LimitedToStores must
    /// be saved by the caller's later UpdatePageAsync.
    /// </summary>
    protected async Task SaveStoreMappingsAsync(CMSPage page, PageModel model)
    {
        // No selected store means the page is not limited to any store.
        page.LimitedToStores = model.SelectedStoreIds.Any();
        var existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(page);
        var allStores = await _storeService.GetAllStoresAsync();
        foreach (var store in allStores)
        {
            if (model.SelectedStoreIds.Contains(store.Id))
            {
                //new store
                if (existingStoreMappings.Count(sm => sm.StoreId == store.Id) == 0)
                    await _storeMappingService.InsertStoreMappingAsync(page, store.Id);
            }
            else
            {
                //remove store
                var storeMappingToDelete = existingStoreMappings.FirstOrDefault(sm => sm.StoreId == store.Id);
                // Stores that are neither selected nor mapped are left alone.
                if (storeMappingToDelete != null)
                    await _storeMappingService.DeleteStoreMappingAsync(storeMappingToDelete);
            }
        }
    }

    /// <summary>
    /// Shows the edit form for an existing page.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Edit(int id)
    {
        //try to get a page with the specified id
        var page = await _pageService.GetPageByIdAsync(id);
        // Missing and soft-deleted pages both send the user back to the list.
        if (page == null || page.Deleted)
            return RedirectToAction("List");

        //prepare model
        var model = page.ToModel<PageModel>();
        model = await _pageModelFactory.PreparePageModelAsync(model, page, false);
        await PreparePosibleLicense();

        return View(GetViewPath("Edit"), model);
    }

    [HttpPost]
    [ParameterBasedOnFormName("save-continue", "continueEditing")]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Edit(PageModel model, bool continueEditing)
    {
        //try to get a page with the specified id
        var page = await _pageService.GetPageByIdAsync(model.Id);
        // Same guard as the GET action, applied before any posted values are used.
        if (page == null || page.Deleted)
            return RedirectToAction("List");

        if (ModelState.IsValid)
        {
            // Captured before the mapping below overwrites PictureId, so a replaced picture can be
            // detected.
            var prevPictureId = page.PictureId;
            // Maps the posted values onto the tracked entity rather than creating a new one.
            page = model.ToEntity(page);
            page.UpdatedOnUtc = DateTime.UtcNow;
            // Same template choice as Create: only SimplePage uses the simple template.
            if (page.PageType == PageType.SimplePage)
            {
                page.PageTemplateId = model.SimplePageTemplateId;
            }
            else // (page.PageType == PageType.GroupedPage)
            {
                page.PageTemplateId = model.GroupedPageTemplateId;
            }
            // The slug, locales and picture steps below work on the saved page.
            await _pageService.UpdatePageAsync(page);

            //search engine name
            model.SeName = await _urlRecordService.ValidateSeNameAsync(page, model.SeName, page.Name, true);
            await _urlRecordService.SaveSlugAsync(page, model.SeName, 0);

            //locales
            await UpdateLocalesAsync(page, model);
            // The old picture is deleted only if there was one and it changed. With previous 12
            // and new 15, picture 12 is deleted; with 12 and 12, or a previous id of 0, nothing is
            // deleted.
            if (prevPictureId > 0 && prevPictureId != page.PictureId)
            {
                var prevPicture = await _pictureService.GetPictureByIdAsync(prevPictureId);
                if (prevPicture != null)
                    await _pictureService.DeletePictureAsync(prevPicture);
            }
            //picture seo names
            await UpdatePictureSeoNamesAsync(page);
            //ACL (customer roles)
            await UpdatePageAclsAsync(page, model);
            //stores
            await SaveStoreMappingsAsync(page, model);
            //menu item
            if (!model.AddToTopMenu)
            {
                if (model.TopMenuItemId > 0)
                {
                    var topMenuItem = await _menuService.GetMenuItemByIdAsync(model.TopMenuItemId);
                    if (topMenuItem != null)
                        await _menuService.DeleteMenuItemAsync(topMenuItem);
                }
            }
            else
            {
                if (model.TopMenuItemId == 0)
                {
                    await _menuService.CreatePageMenuItemAsync(page);
                }
            }
            // Second save persists the flags set by the ACL and store helpers.
            await _pageService.UpdatePageAsync(page);

            //activity log
            await _customerActivityService.InsertActivityAsync("EditPage", string.Format(await _localizationService.GetResourceAsync("ActivityLog.EditPage"), page.Name), page);

            SuccessNotification(await _localizationService.GetResourceAsync("Plugins.CMS.Page.Updated"));

            return continueEditing ? RedirectToAction("Edit", new { id = page.Id }) : RedirectToAction("List");
        }
        // Validation failed: rebuild the form for the existing page and show the errors.
        model = await _pageModelFactory.PreparePageModelAsync(model, page, true);

        return View(GetViewPath("Edit"), model);
    }

    /// <summary>
    /// Deletes the page together with its picture, then logs and notifies. Unlike Edit, this does
    /// not check the Deleted flag.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> Delete(int id)
    {
        //try to get a page with the specified id
        var page = await _pageService.GetPageByIdAsync(id);
        if (page == null)
            return RedirectToAction("List");

        // The picture is removed before the page itself.
        var picture = await _pictureService.GetPictureByIdAsync(page.PictureId);
        if (picture != null)
            await _pictureService.DeletePictureAsync(picture);

        // The page object stays in memory after this call, so its name can still be used in the
        // activity log below.
        await _pageService.DeletePageAsync(page);

        //activity log
        await _customerActivityService.InsertActivityAsync("DeletePage", string.Format(await _localizationService.GetResourceAsync("ActivityLog.DeletePage"), page.Name), page);

        SuccessNotification(await _localizationService.GetResourceAsync("Plugins.CMS.Page.Deleted"));

        return RedirectToAction("List");
    }

    #endregion

    #region Products

    /// <summary>
    /// Grid data for the products linked to a page.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ProductList(PageProductSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PreparePageProductListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Removes one page-product link by its own id; the product itself is untouched.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ProductDelete(int id)
    {
        //try to get a product with the specified id
        var pageProduct = await _pageService.GetPageProductByIdAsync(id) ?? throw new ArgumentException("No product found with the specified id");

        await _pageService.DeletePageProductAsync(pageProduct);

        // The grid only needs a success response with no content.
        return new NullJsonResult();
    }

    /// <summary>
    /// Only DisplayOrder is taken from the posted row; every other field of the link is kept.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ProductUpdate(PageProductModel model)
    {
        //try to get a product with the specified id
        var pageProduct = await _pageService.GetPageProductByIdAsync(model.Id) ?? throw new ArgumentException("No product found with the specified id");

        pageProduct.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageProductAsync(pageProduct);

        return new NullJsonResult();
    }

    /// <summary>
    /// Reuses the admin category "add product" search model to drive the product picker popup.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ProductAddPopup(int pageId)
    {
        var categorySearchModel = await _categoryModelFactory.PrepareAddProductToCategorySearchModelAsync(new Nop.Web.Areas.Admin.Models.Catalog.AddProductToCategorySearchModel());

        return View(GetViewPath("ProductAddPopup"), categorySearchModel);
    }

    /// <summary>
    /// Runs only when the form contains a "save" value. It links each selected, existing product to
    /// the page unless a link already exists, so posting the same product twice adds one link.
    /// </summary>
    [HttpPost]
    [FormValueRequired("save")]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ProductAddPopup(Nop.Web.Areas.Admin.Models.Catalog.AddProductToCategoryModel model, int pageId)
    {
        // A post with no selection only refreshes the popup.
        if (model.SelectedProductIds != null)
        {
            foreach (var id in model.SelectedProductIds)
            {
                var product = await _productService.GetProductByIdAsync(id);
                if (product != null)
                {
                    // The page's links are fetched again for each product, and this search decides
                    // whether the link exists.
                    var existingPageProduct =  (await _pageService.GetPageProductsByPageIdAsync(pageId)).FindPageProduct(id, pageId);
                    if (existingPageProduct == null)
                    {
                        var pageProduct = new CMSPageProduct { PageId = pageId, ProductId = id };
                        await _pageService.InsertPageProductAsync(pageProduct);
                    }
                }
            }
        }

        // Set for the popup view after the links are saved.
        ViewBag.RefreshPage = true;

        return View(GetViewPath("ProductAddPopup"), new Nop.Web.Areas.Admin.Models.Catalog.AddProductToCategorySearchModel());
    }

    #endregion

    #region Category

    /// <summary>
    /// Grid data for the categories linked to a page.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> CategoryList(PageCategorySearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PreparePageCategoryListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Removes one page-category link by its id; an unknown id throws.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> CategoryDelete(int id)
    {
        //try to get a category with the specified id
        var pageCategory = await _pageService.GetPageCategoryByIdAsync(id) ?? throw new ArgumentException("No category found with the specified id");

        await _pageService.DeletePageCategoryAsync(pageCategory);

        return new NullJsonResult();
    }

    /// <summary>
    /// Only the link's DisplayOrder changes.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> CategoryUpdate(PageCategoryModel model)
    {
        //try to get a category with the specified id
        var pageCategory = await _pageService.GetPageCategoryByIdAsync(model.Id) ?? throw new ArgumentException("No category found with the specified id");

        pageCategory.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageCategoryAsync(pageCategory);

        return new NullJsonResult();
    }

    /// <summary>
    /// Adds a page-category link unless the page already has one for that category. The response is
    /// success either way, so repeated calls do nothing more.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> CategoryInsert(PageCategoryModel model)
    {
        var existingPageCategory = (await _pageService.GetPageCategoriesByPageIdAsync(model.PageId)).FindPageCategory(model.CategoryId, model.PageId);
        if (existingPageCategory == null)
        {
            var pageCategory = new CMSPageCategory { PageId = model.PageId, CategoryId = model.CategoryId, DisplayOrder = model.DisplayOrder };
            await _pageService.InsertPageCategoryAsync(pageCategory);
        }

        return Json(new { success = true });
    }

    #endregion

    #region Manufacturer

    /// <summary>
    /// Grid data for the manufacturers linked to a page.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ManufacturerList(PageManufacturerSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PreparePageManufacturerListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Removes one page-manufacturer link by its id; an unknown id throws.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ManufacturerDelete(int id)
    {
        //try to get a manufacturer with the specified id
        var pageManufacturer = await _pageService.GetPageManufacturerByIdAsync(id) ?? throw new ArgumentException("No category found with the specified id");

        await _pageService.DeletePageManufacturerAsync(pageManufacturer);

        return new NullJsonResult();
    }

    /// <summary>
    /// Only the link's DisplayOrder changes.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ManufacturerUpdate(PageManufacturerModel model)
    {
        //try to get a manufacturer with the specified id
        var pageManufacturer = await _pageService.GetPageManufacturerByIdAsync(model.Id) ?? throw new ArgumentException("No category found with the specified id");

        pageManufacturer.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageManufacturerAsync(pageManufacturer);

        return new NullJsonResult();
    }

    /// <summary>
    /// Adds a page-manufacturer link unless one already exists for that manufacturer. The result is
    /// success either way.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ManufacturerInsert(PageManufacturerModel model)
    {
        var existingPageManufacturer = (await _pageService.GetPageManufacturersByPageIdAsync(model.PageId)).FindPageManufacturer(model.ManufacturerId, model.PageId);
        if (existingPageManufacturer == null)
        {
            var pageManufacturer = new CMSPageManufacturer { PageId = model.PageId, ManufacturerId = model.ManufacturerId, DisplayOrder = model.DisplayOrder };
            await _pageService.InsertPageManufacturerAsync(pageManufacturer);
        }

        return Json(new { success = true });
    }

    #endregion
    #region Childs for SinglePage
    /// <summary>
    /// Grid data for the simple pages grouped under a page, stored as CMSPageGroup records.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildSimplePageList(ChildSimplePageSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PrepareChildSimplePageListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Deletes the CMSPageGroup record with this id; both pages remain.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildSimplePageDelete(int id)
    {
        var pageChildSimple = await _pageService.GetPageGroupByIdAsync(id);
        if (pageChildSimple == null)
            throw new ArgumentException("No category found with the specified id");
        await _pageService.DeletePageGroupAsync(pageChildSimple);
        return new NullJsonResult();
    }

    /// <summary>
    /// Changes the order of a grouped child by updating DisplayOrder on the group record, not on
    /// the page.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildSimplePageUpdate(ChildSimplePageModel model)
    {
        var pageChildSimple = await _pageService.GetPageGroupByIdAsync(model.Id);
        if (pageChildSimple == null)
            throw new ArgumentException("No category found with the specified id");
        pageChildSimple.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageGroupAsync(pageChildSimple);
        return new NullJsonResult();
    }

    //childs for pagegroup
    //ChildGroupedPageList
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildGroupedPageList(ChildGroupedPageSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PrepareChildGroupedPageListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Detaches a child by resetting its ParentPageId to 0; no record is deleted. The id here is
    /// the child page's id.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildGroupedPageDelete(int id)
    {
        var page = await _pageService.GetPageByIdAsync(id);
        if (page == null)
            throw new ArgumentException("No simple page found with the specified id");
        page.ParentPageId = 0;
        await _pageService.UpdatePageAsync(page);
        return new NullJsonResult();
    }
    /// <summary>
    /// Unlike ChildSimplePageUpdate, this changes DisplayOrder on the child page itself, because
    /// the relation lives on the page.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ChildGroupedPageUpdate(ChildGroupedPageModel model)
    {
        var page = await _pageService.GetPageByIdAsync(model.Id);
        if (page == null)
            throw new ArgumentException("No simple page found with the specified id");
        page.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageAsync(page);
        return new NullJsonResult();
    }
  
    /// <summary>
    /// Grid data for the grouped pages that list this page among their group records.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ParentGroupedPageList(ParentGroupedPageSearchModel searchModel)
    {
        //prepare model
        var model = await _pageModelFactory.PrepareParentGroupedPageListModelAsync(searchModel);

        return Json(model);
    }

    /// <summary>
    /// Deletes the CMSPageGroup record that ties the page to a parent.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ParentGroupedPageDelete(int id)
    {
        var pageParent = await _pageService.GetPageGroupByIdAsync(id);
        if (pageParent == null)
            throw new ArgumentException("No parent page found with the specified id");
        await _pageService.DeletePageGroupAsync(pageParent);
        return new NullJsonResult();
    }

    /// <summary>
    /// Reorders the parent relation through DisplayOrder on the group record.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> ParentGroupedPageUpdate(ChildGroupedPageModel model)
    {
        var pageParent = await _pageService.GetPageGroupByIdAsync(model.Id);
        if (pageParent == null)
            throw new ArgumentException("No parent page found with the specified id");
        pageParent.DisplayOrder = model.DisplayOrder;
        await _pageService.UpdatePageGroupAsync(pageParent);
        return new NullJsonResult();
    }


    #endregion
    #region Admin
    #region TabStrip Content

    /// <summary>
    /// Renders the tab of linked pages for another admin entity, e.g. a product edit page. A blank
    /// group or an entity id of 0 renders nothing.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> AdminTabStripContent(string entitygroup="", int entityid=0)
    {
        if (string.IsNullOrWhiteSpace(entitygroup) || entityid == 0)
        {
            return new EmptyResult();
        }

        var searchModel = new TabContentSearchModel { EntityGroup = entitygroup, EntityId = entityid };
        // The factory may fill in or change EntityGroup, so FormId is built from its result.
        searchModel = await _pageModelFactory.PrepareTabContentSearchModelAsync(searchModel);
        //FormId should be lower case 
        if (!string.IsNullOrWhiteSpace(searchModel.EntityGroup))
            searchModel.FormId = $"{searchModel.EntityGroup.ToLower()}form";

        return View(GetViewPath("_AdminTabStripContent"), searchModel);
    }

    /// <summary>
    /// Grid data for the pages linked to the given entity. A blank group or id returns an empty
    /// JSON result instead of a list.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<ActionResult> AdminTabStripContentList(TabContentSearchModel searchModel)
    {
        //handle empty content
        if (string.IsNullOrWhiteSpace(searchModel.EntityGroup) || searchModel.EntityId == 0)
        {
            return new NullJsonResult();
        }

        var model = await _pageModelFactory.PreparePageListModelAsync(searchModel);
        return Json(model);
    }

    /// <summary>
    /// Unlinks one page from the entity shown in the tab; the page itself is not deleted. The group
    /// name, compared case-insensitively, decides which of the three link kinds is removed.
    /// </summary>
    [HttpPost]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<ActionResult> AdminTabStripContentDelete(int id, string entitygroup="", int entityid=0)
    {
        var page = await _pageService.GetPageByIdAsync(id);
        // An unknown page returns an empty result instead of an error.
        if (page == null)
        {
            return new NullJsonResult();
        }
        int productId = 0;
        int categoryId = 0;
        int manufacturerId = 0;
        // The group name sets exactly one of the three ids; any other name leaves all at 0, so
        // nothing is deleted.
        if (entitygroup.Equals("Product", StringComparison.InvariantCultureIgnoreCase))
        {
            productId = entityid;
        }
        if (entitygroup.Equals("Category", StringComparison.InvariantCultureIgnoreCase))
        {
            categoryId = entityid;
        }
        if (entitygroup.Equals("Manufacturer", StringComparison.InvariantCultureIgnoreCase))
        {
            manufacturerId = entityid;
        }

        // E.g. group "product" with entity id 7 removes this page's link to product 7, if the page
        // has one.
        if (productId > 0)
        {
            var pageProducts = await _pageService.GetPageProductsByPageIdAsync(page.Id);
            // Only the first matching link is removed.
            var pageProduct = pageProducts.FirstOrDefault(p => p.ProductId == productId);
            if (pageProduct != null)
                await _pageService.DeletePageProductAsync(pageProduct);
        }

        if (categoryId > 0)
        {
            var pcs = await _pageService.GetPageCategoriesByPageIdAsync(page.Id);
            var pc = pcs.FirstOrDefault(p => p.CategoryId == categoryId);
            if (pc != null)
                await _pageService.DeletePageCategoryAsync(pc);
        }

        if (manufacturerId > 0)
        {
            var pms = await _pageService.GetPageManufacturersByPageIdAsync(page.Id);
            var pm = pms.FirstOrDefault(p => p.ManufacturerId == manufacturerId);
            if (pm != null)
                await _pageService.DeletePageManufacturerAsync(pm);
        }
        return new NullJsonResult();
    }

    #endregion

    #region PageAddPopup

    /// <summary>
    /// Opens the popup for picking pages to link to the given entity group and id.
    /// </summary>
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> PageAddPopup(string entitygroup="", int entityid=0)
    {
        var searchModel = new AddPopUpPageModel { EntityGroup =entitygroup, EntityId = entityid };
        searchModel = await _pageModelFactory.PrepareAddPopUpPageModelAsync(searchModel);
       
        return View(GetViewPath("_PageAddPopup"), searchModel);
    }

    /// <summary>
    /// Links each selected, existing page to the entity named by EntityGroup and EntityId, skipping
    /// links that already exist. ChildGroupedPage sets the selected page's ParentPageId to the
    /// entity id, and only when CanAddParentPageIdsAsync allows it; every other group inserts a
    /// link record.
    /// </summary>
    [HttpPost]
    [FormValueRequired("save")]
    [CheckPermission("MelveVo.CMSManager")]
    public async Task<IActionResult> PageAddPopup(AddPopUpPageModel model)
    {
        if (model.SelectedPageIds != null)
        {
            int productId = 0;
            int categoryId = 0;
            int manufacturerId = 0;
            int childSimplePageId = 0;
            int childGroupedPageId = 0;
            int parentGroupedPageId = 0;

            // The else-if chain sets at most one id. An unmatched group sets none, so the loop
            // below adds nothing.
            if (model.EntityGroup.Equals("Product", StringComparison.InvariantCultureIgnoreCase))
                productId = model.EntityId;
            else if (model.EntityGroup.Equals("Category", StringComparison.InvariantCultureIgnoreCase))
                categoryId = model.EntityId;
            else if (model.EntityGroup.Equals("manufacturer", StringComparison.InvariantCultureIgnoreCase))
                manufacturerId = model.EntityId;
            else if (model.EntityGroup.Equals("ChildSimplePage", StringComparison.InvariantCultureIgnoreCase))
                childSimplePageId = model.EntityId;
            else if (model.EntityGroup.Equals("ChildGroupedPage", StringComparison.InvariantCultureIgnoreCase))
                childGroupedPageId = model.EntityId;
            else if (model.EntityGroup.Equals("ParentGroupedPage", StringComparison.InvariantCultureIgnoreCase))
                parentGroupedPageId = model.EntityId;

            foreach (var id in model.SelectedPageIds)
            {
                var page = await _pageService.GetPageByIdAsync(id);
                // Unknown page ids are skipped silently.
                if (page != null)
                {
                    if (productId > 0)
                    {
                        var existingPageProduct = (await _pageService.GetPageProductsByPageIdAsync(page.Id)).FindPageProduct(productId, id);
                        if (existingPageProduct == null)
                        {
                            var pageProduct = new CMSPageProduct { PageId = page.Id, ProductId = productId };
                            await _pageService.InsertPageProductAsync(pageProduct);
                        }
                    }
                    if (categoryId > 0)
                    {
                        var existingPageCategory = (await _pageService.GetPageCategoriesByPageIdAsync(page.Id)).FindPageCategory(categoryId, id);
                        if (existingPageCategory == null)
                        {
                            var pageCategory = new CMSPageCategory { PageId = page.Id, CategoryId = categoryId };
                            await _pageService.InsertPageCategoryAsync(pageCategory);
                        }
                    }
                    if (manufacturerId > 0)
                    {
                        var existingPageManufacturer = (await _pageService.GetPageManufacturersByPageIdAsync(page.Id)).FindPageManufacturer(manufacturerId, id);
                        if (existingPageManufacturer == null)
                        {
                            var pageManufacturer = new CMSPageManufacturer { PageId = page.Id, ManufacturerId = manufacturerId };
                            await _pageService.InsertPageManufacturerAsync(pageManufacturer);
                        }
                    }
                    // E.g. entity 5 as ChildSimplePage with selected page 9 stores a group record
                    // with PageId 9 and GroupId 5.
                    if (childSimplePageId > 0)
                    {
                        var existingPageChildSimplePage = (await _pageService.GetPageGroupsByPageIdAsync(page.Id)).FindPageGroup(childSimplePageId, id);
                        if (existingPageChildSimplePage == null)
                        {
                            var pageChildSimple = new CMSPageGroup { PageId = page.Id, GroupId = childSimplePageId };
                            await _pageService.InsertPageGroupAsync(pageChildSimple);
                        }
                    }
                    // Here the relation is a field on the page, so the page itself is updated and
                    // no link record is inserted.
                    if (childGroupedPageId > 0)
                    {
                        if (await _pageService.CanAddParentPageIdsAsync(page,childGroupedPageId))
                        {
                            page.ParentPageId = childGroupedPageId;
                            await _pageService.UpdatePageAsync(page);
                        }
                    }
                    // Reverse of the ChildSimplePage case: entity 5 with selected page 9 stores
                    // PageId 5 and GroupId 9.
                    if (parentGroupedPageId > 0)
                    {
                        var existingPageParentGroupedPage = (await _pageService.GetPageGroupsByPageIdAsync(parentGroupedPageId)).FindPageGroup(id, parentGroupedPageId);
                        if (existingPageParentGroupedPage == null)
                        {
                            var pageParentGroup = new CMSPageGroup { PageId = parentGroupedPageId, GroupId = page.Id };
                            await _pageService.InsertPageGroupAsync(pageParentGroup);
                        }
                    }
                }
            }
        }

        // Set for the popup view; the posted model is shown again after saving.
        ViewBag.RefreshPage = true;

        return View(GetViewPath("_PageAddPopup"), model);
    }

    #endregion

    #endregion

    #endregion
}
