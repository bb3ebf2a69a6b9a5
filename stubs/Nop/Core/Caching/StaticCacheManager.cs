// Stand-in for nopCommerce 4.90 (served by no package registry): cache keys and the in-memory static cache.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;

namespace Nop.Core.Caching;

public class CacheKey
{
    public CacheKey(string key, params string[] prefixes)
    {
        Key = key;
        Prefixes.AddRange(prefixes.Where(p => !string.IsNullOrEmpty(p)));
    }

    public string Key { get; protected set; }
    public List<string> Prefixes { get; protected set; } = new();
    public int CacheTime { get; set; } = 60;

    public virtual CacheKey Create(Func<object, object> createCacheKeyParameters, params object[] keyObjects)
    {
        var values = keyObjects.Select(createCacheKeyParameters).ToArray();
        var key = new CacheKey(values.Length > 0 ? string.Format(Key, values) : Key) { CacheTime = CacheTime };
        key.Prefixes.AddRange(Prefixes.Where(p => !string.IsNullOrEmpty(p)).Select(p => values.Length > 0 ? string.Format(p, values) : p));
        return key;
    }
}

public interface IStaticCacheManager
{
    CacheKey PrepareKey(CacheKey cacheKey, params object[] cacheKeyParameters);
    CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
    Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);
    Task<T> GetAsync<T>(CacheKey key, Func<T> acquire);
    Task SetAsync<T>(CacheKey key, T data);
    Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);
    Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);
    Task ClearAsync();
}

/// <summary>Static cache over a dictionary; entries are kept until removed.</summary>
public class MemoryCacheManager : IStaticCacheManager
{
    private readonly ConcurrentDictionary<string, (object Value, List<string> Prefixes)> _items = new(StringComparer.OrdinalIgnoreCase);

    public static object CreateCacheKeyParameter(object parameter) => parameter switch
    {
        null => "null",
        BaseEntity entity => entity.Id,
        string s => s,
        IEnumerable<BaseEntity> entities => string.Join(", ", entities.Select(e => e.Id)),
        IEnumerable values => string.Join(", ", values.Cast<object>().Select(v => CreateCacheKeyParameter(v)?.ToString())),
        decimal d => d.ToString(CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => parameter
    };

    public CacheKey PrepareKey(CacheKey cacheKey, params object[] cacheKeyParameters) =>
        cacheKey.Create(CreateCacheKeyParameter, cacheKeyParameters);

    /// <summary>
    /// This keeps the key's own CacheTime, unlike nopCommerce, which gives the prepared copy the
    /// configured default cache time.
    /// </summary>
    public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters) =>
        PrepareKey(cacheKey, cacheKeyParameters);

    public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
    {
        if (key.CacheTime <= 0)
            return await acquire();
        if (_items.TryGetValue(key.Key, out var item))
            return (T)item.Value;
        var value = await acquire();
        if (value != null)
            await SetAsync(key, value);
        return value;
    }

    public Task<T> GetAsync<T>(CacheKey key, Func<T> acquire) => GetAsync<T>(key, (Func<Task<T>>)(() => Task.FromResult(acquire())));

    /// <summary>
    /// The entry is stored with no expiry, so CacheTime only decides whether it is stored at all,
    /// unlike nopCommerce's memory cache, which makes the entry expire CacheTime minutes after it
    /// is set.
    /// </summary>
    public Task SetAsync<T>(CacheKey key, T data)
    {
        if (key?.Key != null && key.CacheTime > 0 && data != null)
            _items[key.Key] = (data, key.Prefixes.ToList());
        return Task.CompletedTask;
    }

    public Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        _items.TryRemove(PrepareKey(cacheKey, cacheKeyParameters).Key, out _);
        return Task.CompletedTask;
    }

    public Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
    {
        if (prefixParameters?.Length > 0)
            prefix = string.Format(prefix, prefixParameters.Select(CreateCacheKeyParameter).ToArray());
        foreach (var pair in _items)
        {
            if (pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || pair.Value.Prefixes.Any(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                _items.TryRemove(pair.Key, out _);
        }
        return Task.CompletedTask;
    }

    public Task ClearAsync()
    {
        _items.Clear();
        return Task.CompletedTask;
    }
}
