// Stand-in for nopCommerce 4.90 (served by no package registry): TableFor<T> and ForeignKey<T> for FluentMigrator migrations.
using System.Data;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using Nop.Core;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;

namespace Nop.Data.Extensions;

public static class FluentMigratorExtensions
{
    /// <summary>Creates the table of the entity: Id identity key, the columns of its NopEntityBuilder, then every other simple property.</summary>
    public static void TableFor<TEntity>(this ICreateExpressionRoot expressionRoot) where TEntity : BaseEntity
    {
        var type = typeof(TEntity);
        var builder = (CreateTableExpressionBuilder)expressionRoot.Table(NameCompatibilityManager.GetTableName(type));
        builder.WithColumn(NameCompatibilityManager.GetColumnName(type, nameof(BaseEntity.Id))).AsInt32().NotNullable().PrimaryKey().Identity();

        var entityBuilderType = new[] { type.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
            .Where(a => !a.IsDynamic).SelectMany(NameCompatibilityManager.GetTypes)
            .FirstOrDefault(t => t is { IsClass: true, IsAbstract: false } && typeof(NopEntityBuilder<TEntity>).IsAssignableFrom(t));
        if (entityBuilderType != null)
            ((IEntityBuilder)Activator.CreateInstance(entityBuilderType)).MapEntity(builder);

        foreach (var property in NameCompatibilityManager.GetColumnProperties(type))
        {
            var name = NameCompatibilityManager.GetColumnName(type, property.Name);
            if (builder.Expression.Columns.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                continue;
            var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var column = builder.WithColumn(name);
            ICreateTableColumnOptionOrWithColumnSyntax typed = propertyType switch
            {
                _ when propertyType.IsEnum => column.AsInt32(),
                _ when propertyType == typeof(bool) => column.AsBoolean(),
                _ when propertyType == typeof(byte) => column.AsByte(),
                _ when propertyType == typeof(short) => column.AsInt16(),
                _ when propertyType == typeof(int) => column.AsInt32(),
                _ when propertyType == typeof(long) => column.AsInt64(),
                _ when propertyType == typeof(decimal) => column.AsDecimal(18, 4),
                _ when propertyType == typeof(double) => column.AsDouble(),
                _ when propertyType == typeof(float) => column.AsFloat(),
                _ when propertyType == typeof(DateTime) => column.AsDateTime2(),
                _ when propertyType == typeof(DateTimeOffset) => column.AsDateTimeOffset(),
                _ when propertyType == typeof(Guid) => column.AsGuid(),
                _ when propertyType == typeof(TimeSpan) => column.AsTime(),
                _ => column.AsString(int.MaxValue)
            };
            if (!property.PropertyType.IsValueType || propertyType != property.PropertyType)
                typed.Nullable();
            else
                typed.NotNullable();
        }
    }

    /// <summary>A foreign key of the column to the primary entity's table (its Id column by default).</summary>
    public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(this ICreateTableColumnOptionOrWithColumnSyntax column,
        string primaryTableName = null, string primaryColumnName = null, Rule onDelete = Rule.Cascade) where TPrimary : BaseEntity
    {
        primaryTableName ??= NameCompatibilityManager.GetTableName(typeof(TPrimary));
        primaryColumnName ??= NameCompatibilityManager.GetColumnName(typeof(TPrimary), nameof(BaseEntity.Id));
        return column.ForeignKey(primaryTableName, primaryColumnName).OnDelete(onDelete);
    }
}
