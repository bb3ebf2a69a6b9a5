// Stand-in for nopCommerce 4.90's plugin manager and installation: reads plugin.json, seeds the host's data,
// installs, uninstalls and updates the plugin (its migrations, then its own InstallAsync/UninstallAsync/UpdateAsync).
using System.Reflection;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Configuration;
using Nop.Services.Plugins;
using Nop.Services.Security;

namespace Nop.Web;

public class PluginHost
{
    /// <summary>
    /// nopCommerce records installed plugins in its plugins file; this stub instead keeps the
    /// installed version in a setting under this key, and StartAsync treats the setting's presence
    /// as installed.
    /// </summary>
    private const string InstalledKey = "host.installedplugin.version";
    private readonly string _connectionString;

    private PluginHost(PluginDescriptor descriptor, Assembly assembly, string connectionString)
    {
        Descriptor = descriptor;
        Assembly = assembly;
        _connectionString = connectionString;
    }

    public PluginDescriptor Descriptor { get; }
    public Assembly Assembly { get; }

    public static PluginHost Load(string contentRoot, string connectionString)
    {
        var descriptor = JsonConvert.DeserializeObject<PluginDescriptor>(File.ReadAllText(Path.Combine(contentRoot, "plugin.json")));
        var assembly = Assembly.LoadFrom(Path.Combine(contentRoot, descriptor.FileName));
        descriptor.PluginType = assembly.GetTypes().Single(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
        return new PluginHost(descriptor, assembly, connectionString);
    }

    public IPlugin GetPlugin(IServiceProvider services)
    {
        var plugin = (IPlugin)services.GetRequiredService(Descriptor.PluginType);
        plugin.PluginDescriptor = Descriptor;
        return plugin;
    }

    /// <summary>Creates and seeds the database on the first start, then installs the plugin if it is not installed.</summary>
    public async Task StartAsync(IServiceProvider services)
    {
        NopDataExtensions.CreateHostTables(_connectionString);
        using var scope = services.CreateScope();
        var sp = scope.ServiceProvider;
        if (!sp.GetRequiredService<IRepository<Store>>().Table.Any())
            await SeedAsync(sp);
        if (await GetInstalledVersionAsync() is null)
            await InstallAsync();
        else
        {
            Descriptor.Installed = true;
            MigrationManager.ApplyUpMigrations(Assembly, _connectionString, MigrationProcessType.Update);
        }
    }

    public async Task<string> GetInstalledVersionAsync() =>
        (await EngineContext.Current.Resolve<ISettingService>().GetSettingAsync(InstalledKey))?.Value;

    /// <summary>
    /// Unlike nopCommerce, this runs at once with no restart. Both migration passes run first, then
    /// the plugin's own InstallAsync. Next come permission configs for each non-abstract
    /// IPermissionConfigManager type in the plugin assembly, each built through its parameterless
    /// constructor.
    /// </summary>
    public async Task InstallAsync()
    {
        Descriptor.Installed = true;
        MigrationManager.ApplyUpMigrations(Assembly, _connectionString);
        MigrationManager.ApplyUpMigrations(Assembly, _connectionString, MigrationProcessType.Update);
        await RunInScopeAsync(async sp =>
        {
            await GetPlugin(sp).InstallAsync();
            foreach (var type in Assembly.GetTypes().Where(t => typeof(IPermissionConfigManager).IsAssignableFrom(t) && !t.IsAbstract))
                await sp.GetRequiredService<IPermissionService>().InsertPermissionConfigsAsync((IPermissionConfigManager)Activator.CreateInstance(type));
            await sp.GetRequiredService<ISettingService>().SetSettingAsync(InstalledKey, Descriptor.Version);
        });
    }

    /// <summary>
    /// Like install, uninstall runs at once rather than after a restart. The plugin's
    /// UninstallAsync and the version setting's removal come before the down migrations, and the
    /// static cache is cleared after each step.
    /// </summary>
    public async Task UninstallAsync()
    {
        await RunInScopeAsync(async sp =>
        {
            await GetPlugin(sp).UninstallAsync();
            var setting = await sp.GetRequiredService<ISettingService>().GetSettingAsync(InstalledKey);
            if (setting != null)
                await sp.GetRequiredService<IRepository<Nop.Core.Domain.Configuration.Setting>>().DeleteAsync(setting);
        });
        MigrationManager.ApplyDownMigrations(Assembly, _connectionString);
        Descriptor.Installed = false;
        await RunInScopeAsync(sp => sp.GetRequiredService<IStaticCacheManager>().ClearAsync());
    }

    public async Task UpdateAsync()
    {
        await RunInScopeAsync(async sp =>
        {
            var installedVersion = await GetInstalledVersionAsync();
            await GetPlugin(sp).UpdateAsync(installedVersion, Descriptor.Version);
            await sp.GetRequiredService<ISettingService>().SetSettingAsync(InstalledKey, Descriptor.Version);
        });
    }

    private static async Task RunInScopeAsync(Func<IServiceProvider, Task> action)
    {
        await action(EngineContext.Current.Resolve<IServiceProvider>());
        await EngineContext.Current.Resolve<IStaticCacheManager>().ClearAsync();
    }

    private static async Task SeedAsync(IServiceProvider sp)
    {
        async Task<T> InsertAsync<T>(T entity) where T : BaseEntity
        {
            await sp.GetRequiredService<IRepository<T>>().InsertAsync(entity);
            return entity;
        }

        var language = await InsertAsync(new Language { Name = "English", LanguageCulture = "en-US", UniqueSeoCode = "en", Published = true, DisplayOrder = 1 });
        await InsertAsync(new Store { Name = "Demo store", Url = "http://127.0.0.1:5080/", Hosts = "127.0.0.1,localhost", DefaultLanguageId = language.Id });
        var now = DateTime.UtcNow;
        var admin = await InsertAsync(new Customer { CustomerGuid = Guid.NewGuid(), Username = "admin", Email = "admin@example.com", FirstName = "Store", LastName = "Administrator", SystemName = "Administrator", Active = true, CreatedOnUtc = now, LastActivityDateUtc = now });
        var customer = await InsertAsync(new Customer { CustomerGuid = Guid.NewGuid(), Username = "jane", Email = "jane@example.com", FirstName = "Jane", LastName = "Doe", Active = true, CreatedOnUtc = now, LastActivityDateUtc = now });
        foreach (var roleName in new[] { NopCustomerDefaults.AdministratorsRoleName, NopCustomerDefaults.RegisteredRoleName, NopCustomerDefaults.GuestsRoleName })
        {
            var role = await InsertAsync(new CustomerRole { Name = roleName, SystemName = roleName, Active = true, IsSystemRole = true });
            if (roleName != NopCustomerDefaults.GuestsRoleName)
                await InsertAsync(new CustomerCustomerRoleMapping { CustomerId = admin.Id, CustomerRoleId = role.Id });
            if (roleName == NopCustomerDefaults.RegisteredRoleName)
                await InsertAsync(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = role.Id });
        }
        await sp.GetRequiredService<IPermissionService>().InsertPermissionConfigsAsync(new StandardPermissionConfigManager());

        var emailAccount = await InsertAsync(new EmailAccount { Email = "store@example.com", DisplayName = "Demo store", Host = "localhost", Port = 25 });
        var settingService = sp.GetRequiredService<ISettingService>();
        await settingService.SaveSettingAsync(new EmailAccountSettings { DefaultEmailAccountId = emailAccount.Id });
        await InsertAsync(new Menu { Name = "Main menu", MenuType = MenuType.Main, Published = true });

        var categories = new List<Category>();
        foreach (var name in new[] { "Books", "Computers", "Garden" })
            categories.Add(await InsertAsync(new Category { Name = name, Description = $"All about {name.ToLowerInvariant()}.", Published = true, CreatedOnUtc = now, UpdatedOnUtc = now }));
        var manufacturers = new List<Manufacturer>();
        foreach (var name in new[] { "Acme", "Globex" })
            manufacturers.Add(await InsertAsync(new Manufacturer { Name = name, Description = $"{name} products.", Published = true, CreatedOnUtc = now, UpdatedOnUtc = now }));
        var index = 0;
        foreach (var name in new[] { "Garden hose", "Laptop 14", "Cook book", "Desk lamp", "Mouse" })
        {
            var product = await InsertAsync(new Product { Name = name, ShortDescription = $"A {name.ToLowerInvariant()}.", Price = 10 + index * 5, Published = true, VisibleIndividually = true, CreatedOnUtc = now, UpdatedOnUtc = now });
            await InsertAsync(new ProductCategory { ProductId = product.Id, CategoryId = categories[index % categories.Count].Id });
            await InsertAsync(new ProductManufacturer { ProductId = product.Id, ManufacturerId = manufacturers[index % manufacturers.Count].Id });
            index++;
        }
    }
}
