using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager.Tests;

/// <summary>
/// The stand-in host started in-process on its own temporary SQLite file, with the plugin installed.
/// </summary>
public class HostFixture : WebApplicationFactory<Program>
{
    private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"cmsmanager-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseContentRoot(AppContext.BaseDirectory);
        builder.UseSetting("ConnectionStrings:Nop", $"Data Source={_databasePath}");
    }

    /// <summary>A client with its own cookies: a guest, or the administrator when signedIn.</summary>
    public HttpClient Client(bool signedIn = false)
    {
        var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, HandleCookies = true });
        if (signedIn)
            client.GetAsync("/login").GetAwaiter().GetResult();
        return client;
    }

    /// <summary>Runs code against the host's services in a scope of their own.</summary>
    public async Task<T> WithServicesAsync<T>(Func<IServiceProvider, Task<T>> action)
    {
        using var scope = Services.CreateScope();
        return await action(scope.ServiceProvider);
    }

    /// <summary>Reads a table of the host's database.</summary>
    public Task<TResult> QueryAsync<T, TResult>(Func<IQueryable<T>, TResult> query) where T : Nop.Core.BaseEntity =>
        WithServicesAsync(sp => Task.FromResult(query(sp.GetRequiredService<Nop.Data.IRepository<T>>().Table)));

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_databasePath);
    }
}

[CollectionDefinition(nameof(HostCollection))]
public class HostCollection : ICollectionFixture<HostFixture>;
