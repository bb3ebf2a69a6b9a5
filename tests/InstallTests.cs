/*
 * Checks plugin install, uninstall and update against the host shared by the collection. It reads
 * the database both directly and through the host's services, and it posts the admin plugin
 * actions with the signed-in client. InstalledPartsAsync folds every checked piece into one line,
 * so a whole install state is compared against the Installed or Removed text in a single
 * assertion. The other tests of the collection use the same database, so the uninstall test
 * installs the plugin again before it ends.
 */
using System.Net;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Data;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Tests;

[Collection(nameof(HostCollection))]
public class InstallTests(HostFixture host)
{
    private const string Installed = "7 tables, 2 templates, settings True, widget True, 2 message templates, resources True, permission True, root slug True, comment count INTEGER";
    // The root slug stays: uninstall looks it up by the hidden PluginLog.Folder entity name.
    private const string Removed = "0 tables, 0 templates, settings False, widget False, 0 message templates, resources False, permission False, root slug True, comment count ";

    /// <summary>What install leaves in the database, in one line.</summary>
    private Task<string> InstalledPartsAsync() => host.WithServicesAsync(async sp =>
    {
        await using var connection = new SqliteConnection(sp.GetRequiredService<IConfiguration>().GetConnectionString("Nop"));
        await connection.OpenAsync();
        // One command is reused, so each query replaces CommandText before it runs.
        var command = connection.CreateCommand();
        command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name IN ('CMSPage', 'CMSPageProduct', 'CMSPageCategory', " +
            "'CMSPageManufacturer', 'CMSPageComment', 'CMSPageTemplate', 'CMSPageGroup')";
        var tables = Convert.ToInt32(await command.ExecuteScalarAsync());
        command.CommandText = "SELECT type FROM pragma_table_info('CMSPage') WHERE name = 'CommentCount'";
        var commentCount = await command.ExecuteScalarAsync();
        // Template rows are counted only when all seven tables exist, since a repository query on
        // a dropped CMSPageTemplate table would fail.
        var templates = tables == 7 ? sp.GetRequiredService<IRepository<CMSPageTemplate>>().Table.Count(t => t.Name == "Common") : 0;
        var widget = (await sp.GetRequiredService<ISettingService>().LoadSettingAsync<WidgetSettings>()).ActiveWidgetSystemNames.Contains("MelveVo.CMSManager");
        var messageTemplates = sp.GetRequiredService<IRepository<MessageTemplate>>().Table
            .Count(t => t.Name == PluginMessageTemplateNames.ContentNotFound || t.Name == CMSManagerDefaults.PAGE_COMMENT_NOTIFICATION_TEMPLATE_SYSTEM_NAME);
        return $"{tables} tables, {templates} templates, " +
            $"settings {sp.GetRequiredService<IRepository<Setting>>().Table.Any(s => s.Name.StartsWith("cmsmanagersettings."))}, widget {widget}, " +
            $"{messageTemplates} message templates, " +
            $"resources {sp.GetRequiredService<IRepository<LocaleStringResource>>().Table.Any(r => r.ResourceName == "Plugins.MelveVo.CMSManager.Admin.Menu.Header")}, " +
            $"permission {sp.GetRequiredService<IRepository<PermissionRecord>>().Table.Any(p => p.SystemName == "MelveVo.CMSManager")}, " +
            $"root slug {sp.GetRequiredService<IRepository<UrlRecord>>().Table.Any(u => u.EntityName == nameof(CMSPageRoot) && u.Slug == "pages")}, comment count {commentCount}";
    });

    private Task<CMSManagerSettings> LoadSettingsAsync() =>
        host.WithServicesAsync(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<CMSManagerSettings>());

    [Fact]
    public async Task FirstStartInstallsTablesSettingsTemplatesResourcesPermissionAndRootSlug()
    {
        Assert.Equal(Installed, await InstalledPartsAsync());
        // Version is the settings' data version, and a fresh install is expected to write 109.
        Assert.Equal(109, (await LoadSettingsAsync()).Version);
    }

    [Fact]
    public async Task UninstallRemovesWhatInstallAddedAndInstallBringsItBack()
    {
        var admin = host.Client(signedIn: true);

        // The admin client does not follow redirects, so a finished plugin action shows as a 302.
        // Once the permission record is gone, the Configure page answers 403.
        Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync("/Admin/Plugin/Uninstall", null)).StatusCode);
        Assert.Equal(Removed, await InstalledPartsAsync());
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.GetAsync("/Admin/CMSManagerSettings/Configure")).StatusCode);

        // Installing again restores what the other tests in the collection rely on.
        Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync("/Admin/Plugin/Install", null)).StatusCode);
        Assert.Equal(Installed, await InstalledPartsAsync());
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/Admin/CMSManagerSettings/Configure")).StatusCode);
    }

    [Fact]
    public async Task UpdateBringsSettingsOfAnOlderVersionUpTo109()
    {
        // Settings are rewound to version 108 with ShowGroupedPagesOnRootPage set, so the update
        // has something to change. WithServicesAsync needs a result, hence the 0.
        await host.WithServicesAsync(async sp =>
        {
            var settingService = sp.GetRequiredService<ISettingService>();
            var settings = await settingService.LoadSettingAsync<CMSManagerSettings>();
            settings.Version = 108;
            settings.ShowGroupedPagesOnRootPage = true;
            await settingService.SaveSettingAsync(settings);
            return 0;
        });

        // The response is not checked: the reloaded settings show whether the update ran.
        await host.Client(signedIn: true).PostAsync("/Admin/Plugin/Update", null);

        var updated = await LoadSettingsAsync();
        // The update is expected to raise the version to 109 and reset ShowGroupedPagesOnRootPage
        // to false.
        Assert.Equal((109, false), (updated.Version, updated.ShowGroupedPagesOnRootPage));
    }
}
