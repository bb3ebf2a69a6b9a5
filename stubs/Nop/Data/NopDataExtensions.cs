// Stand-in for nopCommerce 4.90 (served by no package registry): registration of the data layer and creation of the host's tables.
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Data.Mapping;
using Nop.Services.Events;

namespace Nop.Data;

public class NopDataOptions
{
    public NopDataOptions(string connectionString)
    {
        ConnectionString = new SqliteConnectionStringBuilder(connectionString) { ForeignKeys = true }.ToString();
        DataOptions = new DataOptions().UseSQLite(ConnectionString, SQLiteProvider.Microsoft).UseMappingSchema(NopMetadataReader.MappingSchema);
    }

    public string ConnectionString { get; }
    public DataOptions DataOptions { get; }
}

public static class NopDataExtensions
{
    /// <summary>Registers the repositories (and, if missing, the static cache and the event publisher).</summary>
    public static IServiceCollection AddNopData(this IServiceCollection services, string connectionString)
    {
        services.AddSingleton(new NopDataOptions(connectionString));
        services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));
        services.TryAddSingleton<IStaticCacheManager, MemoryCacheManager>();
        services.TryAddScoped<IEventPublisher, EventPublisher>();
        return services;
    }

    /// <summary>Creates the table of each given entity type if it does not exist.</summary>
    public static void CreateTablesIfMissing(string connectionString, params Type[] entityTypes)
    {
        var options = new NopDataOptions(connectionString);
        using var db = new DataConnection(options.DataOptions);
        var create = typeof(NopDataExtensions).GetMethod(nameof(CreateTableIfMissing), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        foreach (var type in entityTypes)
            create.MakeGenericMethod(type).Invoke(null, new object[] { db });
    }

    private static void CreateTableIfMissing<T>(DataConnection db) where T : class =>
        db.CreateTable<T>(tableOptions: TableOptions.CreateIfNotExists);

    /// <summary>Creates every host entity table (all entities of Nop.Core.Domain) if missing.</summary>
    public static void CreateHostTables(string connectionString) =>
        CreateTablesIfMissing(connectionString, typeof(BaseEntity).Assembly.GetTypes()
            .Where(t => t is { IsClass: true, IsAbstract: false } && typeof(BaseEntity).IsAssignableFrom(t) && t.Namespace?.StartsWith("Nop.Core.Domain") == true)
            .ToArray());
}
