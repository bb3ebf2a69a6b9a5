/*
 * Renders a CMS tab on the admin product, category or manufacturer details page. After a
 * permission check, the widget zone name decides which admin model additionalData must be. That
 * model's id, the matching entity group and the form id go into a TabContentSearchModel, which is
 * passed to the plugin's CMSManagerPageTabAdminContent view. Any failed check returns empty
 * content, so the zone renders nothing.
 */
using MelveVo.Plugin.Misc.CMSManager.Infrastructure;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Components;

/// <summary>
/// Represents the view component to add tabContent on product/category/manufacturer details pages
/// </summary>
[ViewComponent(Name = "CMSManagerPageAdmin")]
public class CMSManagerPageAdminViewComponent : NopViewComponent
{
    #region Fields

    private readonly IPermissionService _permissionService;

    #endregion

    #region Ctor

    public CMSManagerPageAdminViewComponent(IPermissionService permissionService)
    {
        _permissionService = permissionService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Same path shape as the comment component; for example, "CMSManagerPageTabAdminContent"
    /// becomes Folder + "Components/CMSManagerPageTabAdminContent/Default.cshtml".
    /// </summary>
    private string GetCMSManagerViewComponentPath(string componentName) =>
        PluginLog.Folder + $"Components/{componentName}/Default.cshtml";

    /// <summary>
    /// Invoke view component
    /// </summary>
    /// <param name="widgetZone">Widget zoon name</param>
    /// <param name="additionalData">Additional data</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
    {
        // The permission gate runs first, so unauthorized users get empty content whatever the
        // zone.
        if (!await _permissionService.AuthorizeAsync(CMSManagerDefaults.AccessAdminAreaPermission))
            return Content("");

        var model = new TabContentSearchModel();

        // Each branch pairs one zone with one model type, entity group and form id. A model of the
        // wrong type or with id 0 returns at once, so the later checks see only a valid id.
        if (widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock))
        {
            if (additionalData is not ProductModel productModel)
                return Content("");

            var productId = productModel.Id;
            if (productId == 0)
                return Content("");

            model.EntityGroup = CMSManagerDefaults.EntityGroupProduct;
            model.EntityId = productId;
            model.FormId = CMSManagerDefaults.ProductPageFormId;
        }
        else if (widgetZone.Equals(AdminWidgetZones.CategoryDetailsBlock))
        {
            if (additionalData is not CategoryModel categoryModel)
                return Content("");

            var categoryId = categoryModel.Id;
            if (categoryId == 0)
                return Content("");

            model.EntityGroup = CMSManagerDefaults.EntityGroupCategory;
            model.EntityId = categoryId;
            model.FormId = CMSManagerDefaults.CategoryPageFormId;
        }
        else if (widgetZone.Equals(AdminWidgetZones.ManufacturerDetailsBlock))
        {
            if (additionalData is not ManufacturerModel manufacturerModel)
                return Content("");

            var manufacturerId = manufacturerModel.Id;
            if (manufacturerId == 0)
                return Content("");

            model.EntityGroup = CMSManagerDefaults.EntityGroupManufacturer;
            model.EntityId = manufacturerId;
            model.FormId = CMSManagerDefaults.ManufacturerPageFormId;
        }

        // This catches a widget zone that matched none of the three branches, where EntityId was
        // never assigned. The branches already returned on their own zero ids.
        if (model.EntityId == 0)
            return Content("");

        return View(GetCMSManagerViewComponentPath("CMSManagerPageTabAdminContent"), model);
    }

    #endregion
}
