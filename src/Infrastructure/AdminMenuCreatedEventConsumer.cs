/*
 * Adds this plugin's entries to the admin sidebar each time the admin menu is built. The handler
 * acts only when the event carries a root node and the current user holds the plugin's manage
 * permission. It looks for the standard Plugins node among the root's children and, if there is
 * none, creates and appends a MelveVo node. It then puts one plugin node under that parent with
 * four linked children. Titles come from localized resources, so the sibling sort follows the
 * translated header text.
 */
using MelveVo.Plugin.Misc.CMSManager.Security;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Menu;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CMSManager.Infrastructure;

public class AdminMenuCreatedEventConsumer : IConsumer<AdminMenuCreatedEvent>
{
    #region Fields

    private readonly ILocalizationService _localizationService;
    private readonly IPermissionService _permissionService;
    #endregion

    #region Ctor

    public AdminMenuCreatedEventConsumer(ILocalizationService localizationService,
        IPermissionService permissionService)
    {
        _localizationService = localizationService;
        _permissionService = permissionService;
    }

    #endregion

    public async Task HandleEventAsync(AdminMenuCreatedEvent eventMessage)
    {
        // With no root there is nothing to attach to, so the menu is left unchanged.
        if (eventMessage.RootMenuItem == null)
            return;

        // The permission check runs before any node is created, so users without the permission
        // get no entries and no empty parent node.
        if(!await _permissionService.AuthorizeAsync(CMSManagerPermission.PLUGIN_MANAGE))
            return;

        var menuItem = eventMessage.RootMenuItem;
        // Only the root's direct children are searched; a Plugins node nested deeper is not found,
        // and a new node is appended instead.
        var companyNode = menuItem.ChildNodes.FirstOrDefault(x => x.SystemName == StandardMenuSystemNames.Plugins);
        if (companyNode == null)
        {
            companyNode = new AdminMenuItem
            {
                Visible = true,
                SystemName = "MelveVo",
                Title = "MelveVo",
                IconClass = "far fa-circle"
            };
            menuItem.ChildNodes.Add(companyNode);
        }

        var pluginMenuItem = new AdminMenuItem
        {
            Title = await _localizationService.GetResourceAsync("Plugins.MelveVo.CMSManager.Admin.Menu.Header"),
            Visible = true,
            SystemName = "ZENDATRA.CMSManager",
            IconClass = "fas fa-dot-circle",
        };

        companyNode.ChildNodes.Add(pluginMenuItem);
        // The plugin node is added before sorting so it lands in title order among its siblings.
        // The child list is replaced with a new sorted list, and OrderBy is stable, so equal
        // titles keep their earlier order.
        companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();

        // This code adds the four children in the order Pages, Templates, Comments, Configure and
        // does not sort them.
        pluginMenuItem.ChildNodes.Add(new AdminMenuItem
        {
            Title = await _localizationService.GetResourceAsync("Plugins.MelveVo.CMSManager.Admin.Menu.Pages"),
            Url = "/Admin/CMSPageAdmin/List",
            Visible = true,
            SystemName = "ZENDATRA.CMSManager.Pages",
            IconClass = "far fa-dot-circle"
        });


        pluginMenuItem.ChildNodes.Add(new AdminMenuItem
        {
            Title = await _localizationService.GetResourceAsync("Plugins.MelveVo.CMSManager.Admin.Menu.Templates"),
            Url = "/Admin/CMSPageTemplate/List",
            Visible = true,
            SystemName = "ZENDATRA.CMSManager.Templates",
            IconClass = "far fa-dot-circle"
        });

        pluginMenuItem.ChildNodes.Add(new AdminMenuItem
        {
            Title = await _localizationService.GetResourceAsync("Plugins.MelveVo.CMSManager.Admin.Menu.Comments"),
            Url = "/Admin/CMSPageCommentAdmin/List",
            Visible = true,
            SystemName = "ZENDATRA.CMSManager.Comments",
            IconClass = "far fa-dot-circle"
        });

        pluginMenuItem.ChildNodes.Add(new AdminMenuItem
        {
            Title = await _localizationService.GetResourceAsync("Plugins.MelveVo.CMSManager.Admin.Menu.Configure"),
            Url = "/Admin/CMSManagerSettings/Configure",
            Visible = true,
            SystemName = "ZENDATRA.CMSManager.Configure",
            IconClass = "far fa-dot-circle"
        });

    }
}
