/*
 * Manages page templates in the admin area through a grid. The GET List renders the search view,
 * the POST List returns grid rows as JSON, and three grid endpoints update, add and delete a
 * single template through the template service. Update and add first check the bound model and, if
 * it is invalid, reply with the serialized ModelState errors. Update and delete throw when the id
 * matches no template. Every action requires the plugin's permission.
 */
using MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Messages;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.Mvc.ModelBinding;
using System;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin
{
    public class CMSPageTemplateController : BaseAdminController
    {
        private readonly IPageTemplateFactory _pageTemplateFactory;
        private readonly IPageTemplateService _pageTemplateService;
        private readonly INotificationService _notificationService;
        private readonly TestDataPlugin _licence;
        /// <summary>
        /// Taken from settings in the constructor; later changes to the setting do not reach this
        /// instance.
        /// </summary>
        private bool _debug;
        private readonly AllaVex _allaVex;

        public CMSPageTemplateController(IPageTemplateFactory pageTemplateFactory,
            IPageTemplateService pageTemplateService,
            INotificationService notificationService,
            CMSManagerSettings cmsManagerSettings,
            TestDataPlugin licence,
            AllaVex allaVex)
        {
            _pageTemplateFactory = pageTemplateFactory;
            _pageTemplateService = pageTemplateService;
            _notificationService = notificationService;
            _licence = licence;
            _debug = cmsManagerSettings.showDebugInfo;
            _allaVex = allaVex;
        }

        /// <summary>
        /// Logs through _allaVex only when the debug setting was on at construction.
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
        /// For example, "/PageTemplate/List" becomes PluginLog.Folder +
        /// "Admin//PageTemplate/List.cshtml".
        /// </summary>
        private string GetViewPath(string viewName)
        {
            return $"{PluginLog.Folder}Admin/{viewName}.cshtml";
        }

        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> List()
        {
            // The search model starts with no values set before the factory prepares it for the
            // view.
            var model = new Models.Admin.PageTemplateSearchModel
            {
            };

            var ds = await _pageTemplateFactory.PreparePageTemplateSearchModelAsync(model);
            return View(GetViewPath("/PageTemplate/List"), ds);
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> List(Models.Admin.PageTemplateSearchModel searchModel)
        {
            var dataset = await _pageTemplateFactory.PreparePageTemplateListModelAsync(searchModel);

            return Json(dataset);
        }
        #region Abasic admin grid Create/Update/Delete

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> PageTemplateUpdate(Models.Admin.PageTemplateModel model)
        {
            // An invalid model returns the errors as JSON and leaves the stored template
            // unchanged.
            if (!ModelState.IsValid)
                return ErrorJson(ModelState.SerializeErrors());

            // The stored entity is loaded first, so the posted values are mapped onto an existing
            // row and not onto a new one.
            var entity = await _pageTemplateService.GetPageTemplateByIdAsync(model.Id);
            if (entity == null)
                throw new ArgumentException("PageTemplate not found");

            // The stored PageTypeId is saved here because the mapping below overwrites the
            // entity's fields from the model. It is restored afterwards, so a grid edit cannot
            // change a template's page type.
            var pageTypeId = entity.PageTypeId;

            entity = model.ToEntity(entity);
            entity.PageTypeId = pageTypeId;
            await _pageTemplateService.UpdatePageTemplateAsync(entity);

            return new NullJsonResult();
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> PageTemplateAdd(Models.Admin.PageTemplateModel model)
        {
            if (!ModelState.IsValid)
                return ErrorJson(ModelState.SerializeErrors());

            // A new entity is filled from the model. Unlike update, the model's PageTypeId is used
            // as posted.
            var entity = new Domain.CMSPageTemplate();

            entity = model.ToEntity(entity);

            await _pageTemplateService.InsertPageTemplateAsync(entity);

            // Returns a result object, while update and delete return an empty JSON result.
            return Json(new { Result = true });
        }

        [HttpPost]
        [CheckPermission("MelveVo.CMSManager")]
        public async Task<IActionResult> PageTemplateDelete(int id)
        {
            var entity = await _pageTemplateService.GetPageTemplateByIdAsync(id);
            // An id with no matching template throws instead of returning a JSON error.
            if (entity == null)
                throw new ArgumentException("PageTemplate not found");

            await _pageTemplateService.DeletePageTemplateAsync(entity);

            return new NullJsonResult();
        }

        #endregion
    }
}
