/*
 * Serves the admin screens for page comments. The GET List builds a search model from optional
 * page and customer ids and renders the list view, and the POST List returns the grid rows as JSON
 * from the comment factory. Deleting a comment, one at a time or in bulk, removes it through the
 * comment service and then lowers CommentCount on the page it belonged to, which keeps that
 * counter in step with deletions. A second pair of actions feeds a comment tab shown inside
 * another entity's admin page, keyed by an entity group and id. Every action requires the plugin's
 * permission.
 */
using MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.Mvc.ModelBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin
{
    public class CMSPageCommentAdminController : BaseAdminController
    {
        private readonly IPageCommentFactory _pageCommentFactory;
        private readonly IPageCommentService _pageCommentService;
        private readonly IPageService _pageService;
        private readonly INotificationService _notificationService;
        private readonly ILocalizationService _localizationService;
        private readonly TestDataPlugin _licence;
        /// <summary>
        /// Copied from settings once, in the constructor, so a settings change is not seen by a
        /// controller that already exists.
        /// </summary>
        private bool _debug;
        private readonly AllaVex _allaVex;

        public CMSPageCommentAdminController(IPageCommentFactory pageCommentFactory,
            IPageCommentService pageCommentService,
            IPageService pageService,
            INotificationService notificationService,
            ILocalizationService localizationService,
            CMSManagerSettings cmsManagerSettings,
            TestDataPlugin licence,
            AllaVex allaVex)
        {
            _pageCommentFactory = pageCommentFactory;
            _pageCommentService = pageCommentService;
            _pageService = pageService;
            _notificationService = notificationService;
            _localizationService = localizationService;
            _licence = licence;
            _debug = cmsManagerSettings.showDebugInfo;
            _allaVex = allaVex;
        }

        /// <summary>
        /// Writes the message through _allaVex only when the debug setting was on at construction;
        /// otherwise it does nothing.
        /// </summary>
        private async Task ShowDebugInfo(string message)
        {
            if (_debug)
                await _allaVex.LogMessageAsync(message);
        }

        private void ShowError(string message, bool encode = true)
        {
            _notificationService.ErrorNotification(message: message, encode: encode);
        }

        private void ShowSuccess(string message, bool encode = true)
        {
            _notificationService.SuccessNotification(message, encode);
        }

        /// <summary>
        /// Prefixes the plugin folder and appends the extension, so "/Comment/List" becomes
        /// PluginLog.Folder + "Admin//Comment/List.cshtml".
        /// </summary>
        private string GetViewPath(string viewName)
        {
            return $"{PluginLog.Folder}Admin/{viewName}.cshtml";
        }

        /// <summary>
        /// Shows the message from _licence as an HTML-encoded error notification; a null or empty
        /// message adds no notification.
        /// </summary>
        private async Task ShowLicenceMessageAsync()
        {
            var LicenceMessage = await _licence.GetMessageAboutLicenceAsync();

            if (!string.IsNullOrEmpty(LicenceMessage))
            {
                ShowError(LicenceMessage, true);
            }
        }

        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> List(int pageId = 0, int customerId = 0)
        {
            // When the query string leaves out pageId or customerId, the value defaults to 0.
            var model = new Models.Admin.PageCommentSearchModel
            {
                PageId = pageId,
                CustomerId = customerId,
            };

            var ds = await _pageCommentFactory.PreparePageCommentSearchModelAsync(model);
            
            return View(GetViewPath("/Comment/List"), ds);
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> List(Models.Admin.PageCommentSearchModel searchModel)
        {
            var dataset = await _pageCommentFactory.PreparePageCommentListModelAsync(searchModel);

            return Json(dataset);
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> CommentDelete(int id)
        {
            var comment = await _pageCommentService.GetPageCommentByIdAsync(id);
            // An unknown id throws instead of returning a JSON error, so the grid call fails.
            if (comment == null)
                throw new ArgumentException("Page comment not found");

            // The page id is read before the delete, so the page lookup below does not use the
            // deleted entity.
            var pageId = comment.PageId;
            await _pageCommentService.DeletePageCommentAsync(comment);

            var page = await _pageService.GetPageByIdAsync(pageId);
            // If the page no longer exists, the counter step is skipped, but the comment stays
            // deleted.
            if (page != null)
            {
                // For example, a page with CommentCount 5 is saved with 4.
                page.CommentCount--;
                await _pageService.UpdatePageAsync(page);
            }

            return new NullJsonResult();
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> DeleteSelectedComments(ICollection<int> selectedIds)
        {
            // A null or empty selection returns 204 without calling any service.
            if (selectedIds == null || !selectedIds.Any())
                return NoContent();

            // Only the comments that the service returns for these ids are deleted and counted.
            var comments = await _pageCommentService.GetPageCommentsByIdsAsync(selectedIds.ToArray());
            foreach (var comment in comments)
            {
                var pageId = comment.PageId;
                await _pageCommentService.DeletePageCommentAsync(comment);

                // Each comment gets its own page lookup, decrement and update. Three selected
                // comments on one page therefore make three separate updates.
                var page = await _pageService.GetPageByIdAsync(pageId);
                if (page != null)
                {
                    page.CommentCount--;
                    await _pageService.UpdatePageAsync(page);
                }
            }

            return Json(new { Result = true });
        }

        #region Subform 4 Customer details page

        /// <summary>
        /// Both permission attributes apply, so the caller needs the plugin permission and the
        /// customer create/edit/delete permission.
        /// </summary>
        [CheckPermission("MelveVo.CMSManager")]
        [CheckPermission(StandardPermission.Customers.CUSTOMERS_CREATE_EDIT_DELETE)]
        public async Task<IActionResult> AdminTabStripContentCustomer(string entitygroup = "", int entityid = 0)
        {
            // With no entity id there is nothing to show, so the tab renders empty.
            if (entityid == 0)
            {
                return new EmptyResult();
            }
            // FormId is derived from the group; for example, entitygroup "Customer" gives
            // "CustomerPageComment-edit".
            var model = new Models.Admin.TabContentSearchModel()
            {
                EntityGroup = entitygroup,
                EntityId = entityid,
                FormId = entitygroup + "PageComment-edit"
            };

            var ds = await _pageCommentFactory.PrepareTabContentSearchModelAsync(model);
            return View(GetViewPath("/Comment/AdminTabStripContentCustomer"), ds);
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> AdminTabStripContentCustomerList(Models.Admin.TabContentSearchModel searchModel)
        {
            // A blank group or a zero id returns an empty JSON result instead of querying
            // comments.
            if (string.IsNullOrWhiteSpace(searchModel.EntityGroup) || searchModel.EntityId == 0)
            {
                return new NullJsonResult();
            }

            var model = await _pageCommentFactory.PreparePageCommentListModelAsync(searchModel);

            return Json(model);
        }

        #endregion
    }
}
