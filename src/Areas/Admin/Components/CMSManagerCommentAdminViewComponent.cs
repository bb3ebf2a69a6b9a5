/*
 * Renders a comments tab on the admin customer details page. After a permission check, it takes
 * the customer model passed as widget data and fills a TabContentSearchModel with the customer
 * entity group, the customer id and the comments form id. It then returns the plugin's
 * Default.cshtml view for that tab, and any failed check returns empty content so the zone shows
 * nothing.
 */
using MelveVo.Plugin.Misc.CMSManager.Infrastructure;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Customers;
using Nop.Web.Framework.Components;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Components;

/// <summary>
/// Represents the widget on the customer details page to add tabContent of comments
/// </summary>
[ViewComponent(Name = "CMSManagerCommentAdmin")]
public class CMSManagerCommentAdminViewComponent : NopViewComponent
{
    #region Fields

    private readonly IPermissionService _permissionService;

    #endregion

    #region Ctor

    public CMSManagerCommentAdminViewComponent(IPermissionService permissionService)
    {
        _permissionService = permissionService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds Folder + "Components/&lt;name&gt;/Default.cshtml"; for example,
    /// "CMSManagerCommentTabAdminContent" becomes Folder +
    /// "Components/CMSManagerCommentTabAdminContent/Default.cshtml".
    /// </summary>
    private string GetCMSManagerViewComponentPath(string componentName) =>
       PluginLog.Folder + "Components/" + componentName + "/Default.cshtml";

    /// <summary>
    /// Invoke view component
    /// </summary>
    /// <param name="widgetZone">Widget zoon name</param>
    /// <param name="additionalData">Additional data</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
    {

        // Without the admin-area permission, empty content is returned before any model is built.
        if (!await _permissionService.AuthorizeAsync(CMSManagerDefaults.AccessAdminAreaPermission))
            return Content("");

        var model = new TabContentSearchModel();

        // The widget data must be a CustomerModel; any other type or null returns empty content.
        if (additionalData is not CustomerModel customerModel)
            return Content("");

        var customerId = customerModel.Id;
        // An id of 0 returns empty content, so the tab appears only for a customer with a nonzero
        // id.
        if (customerId == 0)
            return Content("");

        model.EntityGroup = CMSManagerDefaults.EntityGroupCustomer;
        model.EntityId = customerId;
        model.FormId = CMSManagerDefaults.CommentsPageFormId;

        return View(GetCMSManagerViewComponentPath("CMSManagerCommentTabAdminContent"), model);
    }

    #endregion
}
