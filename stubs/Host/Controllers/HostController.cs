// Stand-in for nopCommerce 4.90's own pages where the plugin shows: home page, HTML sitemap, sitemap.xml, llms.txt,
// the admin index (menu, system warnings, configure link, install/uninstall/update), the sign-in stand-in and the
// licence-server stand-in.
using System.Text;
using System.Xml;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Framework;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Menu;
using Nop.Web.Models.Sitemap;

namespace Nop.Web.Controllers;

public class HostController : Controller
{
    private readonly PluginHost _pluginHost;
    private readonly IEventPublisher _eventPublisher;
    private readonly IStoreContext _storeContext;
    private readonly IWorkContext _workContext;

    public HostController(PluginHost pluginHost, IEventPublisher eventPublisher, IStoreContext storeContext, IWorkContext workContext)
    {
        _pluginHost = pluginHost;
        _eventPublisher = eventPublisher;
        _storeContext = storeContext;
        _workContext = workContext;
    }

    [HttpGet("/", Name = "Homepage")]
    public IActionResult Index() => View("~/Views/Host/Index.cshtml");

    [HttpGet("/sitemap", Name = "Sitemap")]
    public IActionResult Sitemap() => View("~/Views/Host/Sitemap.cshtml");

    /// <summary>
    /// Unlike nopCommerce's sitemap.xml, which also lists the store's own pages, this stub writes
    /// only the URLs that handlers of the published event add.
    /// </summary>
    [HttpGet("/sitemap.xml", Name = "sitemap.xml")]
    public async Task<IActionResult> SitemapXml()
    {
        var sitemapEvent = new SitemapCreatedEvent(new List<SitemapUrlModel>());
        await _eventPublisher.PublishAsync(sitemapEvent);
        var xml = new MemoryStream();
        using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
        {
            writer.WriteStartElement("urlset", "http://www.sitemaps.org/schemas/sitemap/0.9");
            foreach (var url in sitemapEvent.SitemapUrls)
            {
                writer.WriteStartElement("url");
                writer.WriteElementString("loc", url.Location);
                writer.WriteElementString("changefreq", url.UpdateFrequency.ToString().ToLowerInvariant());
                writer.WriteElementString("lastmod", url.UpdatedOn.ToString("yyyy-MM-dd"));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        return File(xml.ToArray(), "text/xml; charset=utf-8");
    }

    [HttpGet("/llms.txt")]
    public async Task<IActionResult> LlmsTxt([FromServices] ILLMsTXTExportService exportService)
    {
        var store = await _storeContext.GetCurrentStoreAsync();
        var language = await _workContext.GetWorkingLanguageAsync();
        return Content(await exportService.GetPagesForLLMsTXTAsync(store.Id, language.Id), "text/plain");
    }

    /// <summary>
    /// Unlike nopCommerce's sign-in, which checks credentials, this route takes no input and signs
    /// the visitor in as the customer whose SystemName is Administrator by writing that customer's
    /// GUID into the customer cookie.
    /// </summary>
    [HttpGet("/login")]
    public IActionResult Login([FromServices] IRepository<Customer> customerRepository)
    {
        var admin = customerRepository.Table.First(c => c.SystemName == "Administrator");
        Response.Cookies.Append(WebWorkContext.CustomerCookieName, admin.CustomerGuid.ToString());
        return Redirect("/Admin");
    }

    [HttpGet("/logout")]
    public IActionResult Logout()
    {
        Response.Cookies.Delete(WebWorkContext.CustomerCookieName);
        return Redirect("/");
    }

    [HttpGet("/Admin")]
    public async Task<IActionResult> Admin([FromServices] IPermissionService permissionService)
    {
        if (!await permissionService.AuthorizeAsync(StandardPermission.Security.ACCESS_ADMIN_PANEL))
            return Redirect("/login");
        var menu = new AdminMenuItem { SystemName = "Home", Title = "Admin" };
        menu.ChildNodes.Add(new AdminMenuItem { SystemName = StandardMenuSystemNames.Plugins, Title = "Plugins" });
        await _eventPublisher.PublishAsync(new AdminMenuCreatedEvent(menu));
        var warnings = new SystemWarningCreatedEvent();
        if (_pluginHost.Descriptor.Installed)
            await _eventPublisher.PublishAsync(warnings);
        ViewBag.Warnings = warnings.SystemWarnings;
        ViewBag.ConfigurationUrl = _pluginHost.Descriptor.Installed ? _pluginHost.GetPlugin(HttpContext.RequestServices).GetConfigurationPageUrl() : null;
        return View("~/Views/Host/Admin.cshtml", menu);
    }

    /// <summary>
    /// nopCommerce applies install and uninstall only after the application restarts; here each
    /// operation runs at once, and a request that does not fit the current state does nothing.
    /// </summary>
    [HttpPost("/Admin/Plugin/{operation}")]
    public async Task<IActionResult> Plugin(string operation, [FromServices] IPermissionService permissionService)
    {
        if (!await permissionService.AuthorizeAsync(StandardPermission.Security.ACCESS_ADMIN_PANEL))
            return Redirect("/login");
        await (operation switch
        {
            "Install" when !_pluginHost.Descriptor.Installed => _pluginHost.InstallAsync(),
            "Uninstall" when _pluginHost.Descriptor.Installed => _pluginHost.UninstallAsync(),
            "Update" when _pluginHost.Descriptor.Installed => _pluginHost.UpdateAsync(),
            _ => Task.CompletedTask
        });
        return Redirect("/Admin");
    }

    /// <summary>Stand-in for the plugin's licence server: it always refuses.</summary>
    [HttpPost("/licence-server")]
    public IActionResult LicenceServer() => Json(new { Status = "Refused", Error = "The licence server refuses this serial number." });
}
