// Stand-in for nopCommerce 4.90 (served by no package registry): base consumer clearing cache on entity inserts, updates and deletes.
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Events;

namespace Nop.Services.Caching;

public enum EntityEventType
{
    Insert,
    Update,
    Delete
}

public abstract class CacheEventConsumer<TEntity> : IConsumer<EntityInsertedEvent<TEntity>>, IConsumer<EntityUpdatedEvent<TEntity>>, IConsumer<EntityDeletedEvent<TEntity>>
    where TEntity : BaseEntity
{
    protected readonly IStaticCacheManager _staticCacheManager;

    protected CacheEventConsumer()
    {
        _staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
    }

    /// <summary>
    /// This only forwards to the one-argument overload. In nopCommerce the base method first drops
    /// the entity's default by-id, by-ids and all cache entries.
    /// </summary>
    protected virtual Task ClearCacheAsync(TEntity entity, EntityEventType entityEventType) => ClearCacheAsync(entity);

    protected virtual Task ClearCacheAsync(TEntity entity) => Task.CompletedTask;

    protected virtual Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters) =>
        _staticCacheManager.RemoveByPrefixAsync(prefix, prefixParameters);

    protected virtual Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters) =>
        _staticCacheManager.RemoveAsync(cacheKey, cacheKeyParameters);

    public virtual Task HandleEventAsync(EntityInsertedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity, EntityEventType.Insert);

    public virtual Task HandleEventAsync(EntityUpdatedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity, EntityEventType.Update);

    public virtual Task HandleEventAsync(EntityDeletedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity, EntityEventType.Delete);
}
