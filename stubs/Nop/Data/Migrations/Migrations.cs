// Stand-in for nopCommerce 4.90 (served by no package registry): migration attribute and the runner applying a plug-in's migrations.
using System.Globalization;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Data.Migrations;

public enum MigrationProcessType
{
    NoMatter = 0,
    Installation = 5,
    Update = 10,
    NoDependencies = 15
}

public class NopMigrationAttribute : MigrationAttribute
{
    /// <summary>
    /// This stub parses only the yyyy/MM/dd HH:mm:ss:fffffff form and throws on any other, unlike
    /// nopCommerce, which accepts several date formats.
    /// </summary>
    public NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess = MigrationProcessType.NoMatter)
        : base(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks, description)
    {
        TargetMigrationProcess = targetMigrationProcess;
    }

    public MigrationProcessType TargetMigrationProcess { get; }
}

/// <summary>Applies (up) or reverts (down) the FluentMigrator migrations of an assembly on the SQLite database.</summary>
public static class MigrationManager
{
    /// <summary>
    /// This stub runs the migrations on SQLite only, unlike nopCommerce, which runs them through
    /// its configured data provider (SQL Server, MySQL or PostgreSQL).
    /// </summary>
    private static ServiceProvider CreateRunnerServices(Assembly assembly, string connectionString) =>
        new ServiceCollection()
            .AddFluentMigratorCore()
            .ConfigureRunner(rb => rb.AddSQLite().WithGlobalConnectionString(new NopDataOptions(connectionString).ConnectionString)
                .ScanIn(assembly).For.Migrations())
            .BuildServiceProvider(false);

    /// <summary>Applies the not yet applied migrations for this process type (and those marked NoMatter), oldest first.</summary>
    public static void ApplyUpMigrations(Assembly assembly, string connectionString, MigrationProcessType processType = MigrationProcessType.Installation)
    {
        using var services = CreateRunnerServices(assembly, connectionString);
        using var scope = services.CreateScope();
        var runner = (MigrationRunner)scope.ServiceProvider.GetRequiredService<IMigrationRunner>();
        foreach (var migration in runner.MigrationLoader.LoadMigrations().Values.OrderBy(m => m.Version))
        {
            var type = migration.Migration.GetType().GetCustomAttribute<NopMigrationAttribute>()?.TargetMigrationProcess ?? MigrationProcessType.NoMatter;
            if ((type == processType || type == MigrationProcessType.NoMatter) && !runner.VersionLoader.VersionInfo.HasAppliedMigration(migration.Version))
                runner.ApplyMigrationUp(migration, true);
        }
    }

    /// <summary>Reverts every applied migration of the assembly, newest first.</summary>
    public static void ApplyDownMigrations(Assembly assembly, string connectionString)
    {
        using var services = CreateRunnerServices(assembly, connectionString);
        using var scope = services.CreateScope();
        var runner = (MigrationRunner)scope.ServiceProvider.GetRequiredService<IMigrationRunner>();
        foreach (var migration in runner.MigrationLoader.LoadMigrations().Values.OrderByDescending(m => m.Version))
        {
            if (runner.VersionLoader.VersionInfo.HasAppliedMigration(migration.Version))
                runner.ApplyMigrationDown(migration, true);
        }
    }
}
