using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core.Domain.Seo;
using Nop.Data;
using Nop.Services.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace MelveVo.Plugin.Misc.CMSManager.Tests;

[Collection(nameof(HostCollection))]
public class InstallTests(HostFixture host)
{
    [Fact]
    public async Task FirstStartInstallsTablesSettingsTemplatesAndRootSlug()
    {
        await host.WithServicesAsync(async sp =>
        {
            Assert.Equal(2, sp.GetRequiredService<IRepository<CMSPageTemplate>>().Table.Count(t => t.Name == "Common"));
            Assert.Empty(sp.GetRequiredService<IRepository<CMSPage>>().Table);
            var settings = await sp.GetRequiredService<ISettingService>().LoadSettingAsync<CMSManagerSettings>();
            Assert.Equal(109, settings.Version);
            Assert.Contains(sp.GetRequiredService<IRepository<UrlRecord>>().Table, u => u.EntityName == nameof(CMSPageRoot) && u.Slug == "pages");
            return 0;
        });
    }
}
