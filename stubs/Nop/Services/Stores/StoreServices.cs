// Stand-in for nopCommerce 4.90 (served by no package registry): stores and store mappings.
using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Stores;

public interface IStoreService
{
    Task<IList<Store>> GetAllStoresAsync();
    Task<Store> GetStoreByIdAsync(int storeId);
}

public class StoreService : IStoreService
{
    private readonly IRepository<Store> _storeRepository;

    public StoreService(IRepository<Store> storeRepository) => _storeRepository = storeRepository;

    public Task<IList<Store>> GetAllStoresAsync() =>
        Task.FromResult<IList<Store>>(_storeRepository.Table.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id).ToList());

    public async Task<Store> GetStoreByIdAsync(int storeId) => storeId == 0 ? null : await _storeRepository.GetByIdAsync(storeId);
}

public interface IStoreMappingService
{
    Task<IQueryable<TEntity>> ApplyStoreMapping<TEntity>(IQueryable<TEntity> query, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
    Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
    Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
    Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
    Task DeleteStoreMappingAsync(StoreMapping storeMapping);
    Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
    Task<bool> AuthorizeAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
}

public class StoreMappingService : IStoreMappingService
{
    private readonly IRepository<StoreMapping> _storeMappingRepository;
    private readonly IStoreContext _storeContext;

    public StoreMappingService(IRepository<StoreMapping> storeMappingRepository, IStoreContext storeContext)
    {
        _storeMappingRepository = storeMappingRepository;
        _storeContext = storeContext;
    }

    public Task<IQueryable<TEntity>> ApplyStoreMapping<TEntity>(IQueryable<TEntity> query, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
    {
        ArgumentNullException.ThrowIfNull(query);
        // Only store id 0 skips the filter in this stub; nopCommerce also returns the query
        // unfiltered when CatalogSettings.IgnoreStoreLimitations is on.
        if (storeId == 0)
            return Task.FromResult(query);
        var entityName = typeof(TEntity).Name;
        var allowedIds = _storeMappingRepository.Table.Where(sm => sm.EntityName == entityName && sm.StoreId == storeId)
            .Select(sm => sm.EntityId).Distinct().ToList();
        return Task.FromResult(MappingFilter.Where(query, nameof(IStoreMappingSupported.LimitedToStores), allowedIds));
    }

    public Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        var entityName = entity.GetType().Name;
        return Task.FromResult<IList<StoreMapping>>(_storeMappingRepository.Table
            .Where(sm => sm.EntityId == entity.Id && sm.EntityName == entityName).ToList());
    }

    public async Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported =>
        (await GetStoreMappingsAsync(entity)).Select(sm => sm.StoreId).Distinct().ToArray();

    public async Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        if (storeId == 0)
            throw new ArgumentOutOfRangeException(nameof(storeId));
        await _storeMappingRepository.InsertAsync(new StoreMapping { EntityId = entity.Id, EntityName = entity.GetType().Name, StoreId = storeId });
    }

    public async Task DeleteStoreMappingAsync(StoreMapping storeMapping) => await _storeMappingRepository.DeleteAsync(storeMapping);

    public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported =>
        await AuthorizeAsync(entity, (await _storeContext.GetCurrentStoreAsync())?.Id ?? 0);

    public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
    {
        if (entity == null)
            return false;
        // No CatalogSettings.IgnoreStoreLimitations check in this stub; nopCommerce returns true
        // whenever that setting is on.
        if (storeId == 0 || !entity.LimitedToStores)
            return true;
        return (await GetStoresIdsWithAccessAsync(entity)).Contains(storeId);
    }
}
