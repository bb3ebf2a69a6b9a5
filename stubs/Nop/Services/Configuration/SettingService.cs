// Stand-in for nopCommerce 4.90 (served by no package registry): settings per store with fallback to store 0.
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;

namespace Nop.Services.Configuration;

public interface ISettingService
{
    Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
    Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);
    Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
    Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
    Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
        bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();
    Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
    Task DeleteSettingAsync<T>() where T : ISettings, new();
    Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
    Task SetSettingAsync<T>(string key, T value, int storeId = 0, bool clearCache = true);
    Task<Setting> GetSettingAsync(string key, int storeId = 0, bool loadSharedValueIfNotFound = false);
    string GetSettingKey<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new();
    Task ClearCacheAsync();
}

public class SettingService : ISettingService
{
    private const string CachePrefix = "Nop.setting.";
    private static readonly CacheKey AllSettingsKey = new("Nop.setting.all", CachePrefix);
    private readonly IRepository<Setting> _settingRepository;
    private readonly IStaticCacheManager _staticCacheManager;

    public SettingService(IRepository<Setting> settingRepository, IStaticCacheManager staticCacheManager)
    {
        _settingRepository = settingRepository;
        _staticCacheManager = staticCacheManager;
    }

    public static bool IsPlainType(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        // Unlike nopCommerce, which registers list type converters so that lists such as List<int>
        // are stored as comma-separated text, this stub treats every enumerable except string as
        // non-plain, so such values go through JSON (a list of 1, 2 and 3 is saved as "[1,2,3]"
        // rather than "1,2,3").
        if (type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
            return false;
        var converter = TypeDescriptor.GetConverter(type);
        return converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string));
    }

    public static string ConvertToString(object value)
    {
        if (value == null)
            return null;
        return IsPlainType(value.GetType())
            ? TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value)
            : JsonConvert.SerializeObject(value);
    }

    public static object ConvertFromString(string value, Type type)
    {
        if (value == null)
            return null;
        if (type == typeof(string))
            return value;
        if (IsPlainType(type))
        {
            if (value.Length == 0 && Nullable.GetUnderlyingType(type) != null)
                return null;
            return TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(type) ?? type).ConvertFromInvariantString(value);
        }
        return JsonConvert.DeserializeObject(value, type);
    }

    public static T ConvertFromString<T>(string value) => (T)ConvertFromString(value, typeof(T));

    private static PropertyInfo Property<T, TPropType>(Expression<Func<T, TPropType>> keySelector)
    {
        var body = keySelector.Body is UnaryExpression u ? u.Operand : keySelector.Body;
        if (body is not MemberExpression member || member.Member is not PropertyInfo property)
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");
        return property;
    }

    private static IEnumerable<PropertyInfo> SettingProperties(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);

    private static string Key(Type type, string propertyName) => $"{type.Name}.{propertyName}".Trim().ToLowerInvariant();

    public string GetSettingKey<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new() =>
        Key(typeof(T), Property(keySelector).Name);

    private async Task<IList<Setting>> AllSettingsAsync() =>
        await _staticCacheManager.GetAsync(AllSettingsKey, () => (IList<Setting>)_settingRepository.Table.ToList());

    public async Task<Setting> GetSettingAsync(string key, int storeId = 0, bool loadSharedValueIfNotFound = false)
    {
        if (string.IsNullOrEmpty(key))
            return null;
        key = key.Trim().ToLowerInvariant();
        var settings = (await AllSettingsAsync()).Where(s => s.Name.ToLowerInvariant() == key).ToList();
        return settings.FirstOrDefault(s => s.StoreId == storeId)
            ?? (loadSharedValueIfNotFound && storeId > 0 ? settings.FirstOrDefault(s => s.StoreId == 0) : null);
    }

    public async Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
    {
        var settings = (ISettings)Activator.CreateInstance(type);
        foreach (var prop in SettingProperties(type))
        {
            var setting = await GetSettingAsync(Key(type, prop.Name), storeId, true);
            if (setting?.Value == null)
                continue;
            try
            {
                prop.SetValue(settings, ConvertFromString(setting.Value, prop.PropertyType));
            }
            catch (Exception)
            {
                //keep the default value when the stored one does not convert
            }
        }
        return settings;
    }

    public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() =>
        (T)await LoadSettingAsync(typeof(T), storeId);

    public async Task SetSettingAsync<T>(string key, T value, int storeId = 0, bool clearCache = true)
    {
        key = key.Trim().ToLowerInvariant();
        var valueStr = ConvertToString(value) ?? string.Empty;
        var setting = _settingRepository.Table.Where(s => s.StoreId == storeId).ToList().FirstOrDefault(s => s.Name.ToLowerInvariant() == key);
        if (setting != null)
        {
            setting.Value = valueStr;
            await _settingRepository.UpdateAsync(setting);
        }
        else
            await _settingRepository.InsertAsync(new Setting { Name = key, Value = valueStr, StoreId = storeId });
        if (clearCache)
            await ClearCacheAsync();
    }

    public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        foreach (var prop in SettingProperties(typeof(T)))
            await SetSettingAsync(Key(typeof(T), prop.Name), prop.GetValue(settings), storeId, false);
        await ClearCacheAsync();
    }

    public async Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new()
    {
        var prop = Property(keySelector);
        await SetSettingAsync(Key(typeof(T), prop.Name), prop.GetValue(settings), storeId, clearCache);
    }

    public async Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
        bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
    {
        if (overrideForStore || storeId == 0)
            await SaveSettingAsync(settings, keySelector, storeId, clearCache);
        else if (storeId > 0)
            await DeleteSettingAsync(settings, keySelector, storeId);
    }

    public async Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
        await GetSettingAsync(GetSettingKey(settings, keySelector), storeId) != null;

    public async Task DeleteSettingAsync<T>() where T : ISettings, new()
    {
        var keys = SettingProperties(typeof(T)).Select(p => Key(typeof(T), p.Name)).ToList();
        var toDelete = _settingRepository.Table.ToList().Where(s => keys.Contains(s.Name.ToLowerInvariant())).ToList();
        if (toDelete.Any())
            await _settingRepository.DeleteAsync(toDelete);
        await ClearCacheAsync();
    }

    public async Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
    {
        var setting = await GetSettingAsync(GetSettingKey(settings, keySelector), storeId);
        if (setting == null)
            return;
        await _settingRepository.DeleteAsync(setting);
        await ClearCacheAsync();
    }

    public async Task ClearCacheAsync() => await _staticCacheManager.RemoveByPrefixAsync(CachePrefix);
}
