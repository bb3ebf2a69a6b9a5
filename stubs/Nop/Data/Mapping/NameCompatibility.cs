// Stand-in for nopCommerce 4.90 (served by no package registry): table/column names from INameCompatibility and the linq2db mapping.
using System.Collections.Concurrent;
using System.Reflection;
using LinqToDB.Mapping;
using LinqToDB.Metadata;
using Nop.Core;

namespace Nop.Data.Mapping;

public interface INameCompatibility
{
    Dictionary<Type, string> TableNames { get; }
    Dictionary<(Type, string), string> ColumnName { get; }
}

/// <summary>Names of tables and columns: INameCompatibility implementations of the loaded assemblies, else the type/property name.</summary>
public static class NameCompatibilityManager
{
    private static readonly ConcurrentDictionary<Type, string> _tableNames = new();
    private static readonly ConcurrentDictionary<(Type, string), string> _columnNames = new();
    private static readonly HashSet<Type> _seen = new();
    private static int _assemblyCount;

    private static void Refresh()
    {
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        lock (_seen)
        {
            if (assemblies.Length == _assemblyCount)
                return;
            _assemblyCount = assemblies.Length;
            foreach (var type in assemblies.Where(a => !a.IsDynamic).SelectMany(GetTypes)
                         .Where(t => typeof(INameCompatibility).IsAssignableFrom(t) && t is { IsClass: true, IsAbstract: false }))
            {
                if (!_seen.Add(type) || Activator.CreateInstance(type) is not INameCompatibility names)
                    continue;
                foreach (var pair in names.TableNames)
                    _tableNames[pair.Key] = pair.Value;
                foreach (var pair in names.ColumnName)
                    _columnNames[pair.Key] = pair.Value;
            }
        }
    }

    internal static IEnumerable<Type> GetTypes(Assembly assembly)
    {
        try { return assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }

    public static string GetTableName(Type type)
    {
        Refresh();
        return _tableNames.TryGetValue(type, out var name) ? name : type.Name;
    }

    public static string GetColumnName(Type type, string propertyName)
    {
        Refresh();
        return _columnNames.TryGetValue((type, propertyName), out var name) ? name : propertyName;
    }

    /// <summary>Public read/write properties of simple types: the columns of an entity (Id first).</summary>
    public static IEnumerable<PropertyInfo> GetColumnProperties(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType))
            .OrderBy(p => p.Name == nameof(BaseEntity.Id) ? 0 : 1);

    public static bool IsSimple(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
            || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan);
    }
}

/// <summary>linq2db metadata: BaseEntity types map to their table; simple properties to columns, Id the identity key.</summary>
public class NopMetadataReader : IMetadataReader
{
    public static MappingSchema MappingSchema { get; } = CreateMappingSchema();

    private static MappingSchema CreateMappingSchema()
    {
        var schema = new MappingSchema("Nop");
        schema.AddMetadataReader(new NopMetadataReader());
        return schema;
    }

    public MappingAttribute[] GetAttributes(Type type) =>
        typeof(BaseEntity).IsAssignableFrom(type)
            ? new MappingAttribute[] { new TableAttribute(NameCompatibilityManager.GetTableName(type)) { IsColumnAttributeRequired = true } }
            : Array.Empty<MappingAttribute>();

    public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
    {
        if (!typeof(BaseEntity).IsAssignableFrom(type) || memberInfo is not PropertyInfo property)
            return Array.Empty<MappingAttribute>();
        if (!NameCompatibilityManager.GetColumnProperties(type).Any(p => p.Name == property.Name))
            return new MappingAttribute[] { new NotColumnAttribute() };
        var isId = property.Name == nameof(BaseEntity.Id);
        var propertyType = property.PropertyType;
        return new MappingAttribute[]
        {
            new ColumnAttribute(NameCompatibilityManager.GetColumnName(type, property.Name))
            {
                IsPrimaryKey = isId,
                IsIdentity = isId,
                CanBeNull = !propertyType.IsValueType || Nullable.GetUnderlyingType(propertyType) != null
            }
        };
    }

    public MemberInfo[] GetDynamicColumns(Type type) => Array.Empty<MemberInfo>();

    public string GetObjectID() => "." + nameof(NopMetadataReader) + ".";
}
