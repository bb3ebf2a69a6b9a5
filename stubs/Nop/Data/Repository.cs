// Stand-in for nopCommerce 4.90 (served by no package registry): the repository over linq2db + SQLite, publishing entity events.
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Data;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Common;
using Nop.Core.Events;

namespace Nop.Data;

public interface IRepository<TEntity> where TEntity : BaseEntity
{
    IQueryable<TEntity> Table { get; }
    Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);
    Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);
    Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);
    Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true);
    Task InsertAsync(TEntity entity, bool publishEvent = true);
    Task InsertAsync(IList<TEntity> entities, bool publishEvent = true);
    Task UpdateAsync(TEntity entity, bool publishEvent = true);
    Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true);
    Task DeleteAsync(TEntity entity, bool publishEvent = true);
    Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true);
    Task<int> DeleteAsync(Expression<Func<TEntity, bool>> predicate);
}

public class EntityRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
{
    private readonly NopDataOptions _options;
    private readonly IEventPublisher _eventPublisher;
    private readonly IStaticCacheManager _staticCacheManager;
    private static readonly string _cachePrefix = $"Nop.{typeof(TEntity).Name.ToLowerInvariant()}.";

    public EntityRepository(NopDataOptions options, IEventPublisher eventPublisher, IStaticCacheManager staticCacheManager)
    {
        _options = options;
        _eventPublisher = eventPublisher;
        _staticCacheManager = staticCacheManager;
    }

    public IQueryable<TEntity> Table => new DataContext(_options.DataOptions).GetTable<TEntity>();

    private static IQueryable<TEntity> FilterDeleted(IQueryable<TEntity> query, bool includeDeleted)
    {
        if (includeDeleted || !typeof(ISoftDeletedEntity).IsAssignableFrom(typeof(TEntity)))
            return query;
        var e = Expression.Parameter(typeof(TEntity));
        return query.Where(Expression.Lambda<Func<TEntity, bool>>(Expression.Not(Expression.Property(e, nameof(ISoftDeletedEntity.Deleted))), e));
    }

    private async Task<T> GetCachedAsync<T>(Func<IStaticCacheManager, CacheKey> getCacheKey, string defaultKey, Func<T> acquire)
    {
        if (getCacheKey == null)
            return acquire();
        var key = getCacheKey(_staticCacheManager) ?? new CacheKey(_cachePrefix + defaultKey, _cachePrefix);
        return await _staticCacheManager.GetAsync(key, acquire);
    }

    public Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
    {
        if (!id.HasValue || id == 0)
            return Task.FromResult<TEntity>(null);
        return GetCachedAsync(getCacheKey, $"byid.{id}", () => FilterDeleted(Table, includeDeleted).FirstOrDefault(e => e.Id == id.Value));
    }

    public Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
    {
        if (ids == null || !ids.Any())
            return Task.FromResult<IList<TEntity>>(new List<TEntity>());
        return GetCachedAsync<IList<TEntity>>(getCacheKey, $"byids.{string.Join(",", ids)}", () =>
        {
            var idList = ids.ToList();
            var byId = FilterDeleted(Table, includeDeleted).Where(e => idList.Contains(e.Id)).ToList().ToDictionary(e => e.Id);
            return ids.Where(byId.ContainsKey).Select(id => byId[id]).ToList();
        });
    }

    public Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
    {
        return GetCachedAsync<IList<TEntity>>(getCacheKey, "all", () =>
        {
            var query = FilterDeleted(Table, includeDeleted);
            return (func != null ? func(query) : query).ToList();
        });
    }

    public Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true)
    {
        var query = FilterDeleted(Table, includeDeleted);
        return AsyncIQueryableExtensions.ToPagedListAsync(func != null ? func(query) : query, pageIndex, pageSize, getOnlyTotalCount);
    }

    private async Task ChangedAsync(IEnumerable<TEntity> entities, bool publishEvent, Func<TEntity, Task> publish)
    {
        // Removes this entity's cache prefix on every change, whether or not publishEvent is set.
        // In nopCommerce the repository does no cache removal itself and leaves it to the
        // consumers of the published events.
        await _staticCacheManager.RemoveByPrefixAsync(_cachePrefix);
        if (!publishEvent)
            return;
        foreach (var entity in entities)
            await publish(entity);
    }

    public Task InsertAsync(TEntity entity, bool publishEvent = true) =>
        InsertAsync(new List<TEntity> { entity ?? throw new ArgumentNullException(nameof(entity)) }, publishEvent);

    public async Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);
        using (var db = new DataConnection(_options.DataOptions))
        {
            foreach (var entity in entities)
                entity.Id = await db.InsertWithInt32IdentityAsync(entity);
        }
        await ChangedAsync(entities, publishEvent, _eventPublisher.EntityInsertedAsync);
    }

    public Task UpdateAsync(TEntity entity, bool publishEvent = true) =>
        UpdateAsync(new List<TEntity> { entity ?? throw new ArgumentNullException(nameof(entity)) }, publishEvent);

    public async Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);
        using (var db = new DataConnection(_options.DataOptions))
        {
            foreach (var entity in entities)
                await db.UpdateAsync(entity);
        }
        await ChangedAsync(entities, publishEvent, _eventPublisher.EntityUpdatedAsync);
    }

    public Task DeleteAsync(TEntity entity, bool publishEvent = true) =>
        DeleteAsync(new List<TEntity> { entity ?? throw new ArgumentNullException(nameof(entity)) }, publishEvent);

    public async Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);
        using (var db = new DataConnection(_options.DataOptions))
        {
            foreach (var entity in entities)
            {
                if (entity is ISoftDeletedEntity softDeleted)
                {
                    softDeleted.Deleted = true;
                    await db.UpdateAsync(entity);
                }
                else
                    await db.DeleteAsync(entity);
            }
        }
        await ChangedAsync(entities, publishEvent, _eventPublisher.EntityDeletedAsync);
    }

    public async Task<int> DeleteAsync(Expression<Func<TEntity, bool>> predicate)
    {
        ArgumentNullException.ThrowIfNull(predicate);
        int count;
        using (var db = new DataConnection(_options.DataOptions))
            count = await db.GetTable<TEntity>().Where(predicate).DeleteAsync();
        await _staticCacheManager.RemoveByPrefixAsync(_cachePrefix);
        return count;
    }
}
