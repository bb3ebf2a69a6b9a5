/*
 * Private helpers for the admin settings controller: optional debug logging, and showing a
 * returned licence message as an error notification.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Mvc.Filters;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin;

public partial class CMSManagerSettingsController : BaseAdminController
{
    private async Task LogMessageAsync(string message)
    {
        // Messages are dropped entirely unless the debug flag is set.
        if (_showDebugInfo)
            await _allaVex.LogMessageAsync(message);
    }

    private async Task CheckLicenceAsync()
    {
        var message = await _testDataPlugin.GetMessageAboutLicenceAsync();

        // A null or empty message means there is nothing to report, so no notification is shown.
        if (!string.IsNullOrEmpty(message))
            _notificationService.ErrorNotification(message, true);
    }
}
