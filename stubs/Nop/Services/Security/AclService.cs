// Stand-in for nopCommerce 4.90 (served by no package registry): access control lists by customer role.
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Customers;

namespace Nop.Services.Security;

public interface IAclService
{
    Task<IQueryable<TEntity>> ApplyAcl<TEntity>(IQueryable<TEntity> query, Customer customer) where TEntity : BaseEntity, IAclSupported;
    Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;
    Task<int[]> GetCustomerRoleIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;
    Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported;
    Task DeleteAclRecordAsync(AclRecord aclRecord);
    Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;
    Task<bool> AuthorizeAsync<TEntity>(TEntity entity, Customer customer) where TEntity : BaseEntity, IAclSupported;
}

public class AclService : IAclService
{
    private readonly IRepository<AclRecord> _aclRecordRepository;
    private readonly ICustomerService _customerService;
    private readonly IWorkContext _workContext;

    public AclService(IRepository<AclRecord> aclRecordRepository, ICustomerService customerService, IWorkContext workContext)
    {
        _aclRecordRepository = aclRecordRepository;
        _customerService = customerService;
        _workContext = workContext;
    }

    public async Task<IQueryable<TEntity>> ApplyAcl<TEntity>(IQueryable<TEntity> query, Customer customer) where TEntity : BaseEntity, IAclSupported
    {
        ArgumentNullException.ThrowIfNull(query);
        // A null customer counts here as one with no roles, where nopCommerce throws
        // ArgumentNullException, and no CatalogSettings.IgnoreAcl check can skip the filter.
        var roleIds = customer == null ? Array.Empty<int>() : await _customerService.GetCustomerRoleIdsAsync(customer);
        var entityName = typeof(TEntity).Name;
        var allowedIds = _aclRecordRepository.Table.Where(acl => acl.EntityName == entityName && roleIds.Contains(acl.CustomerRoleId))
            .Select(acl => acl.EntityId).Distinct().ToList();
        return MappingFilter.Where(query, nameof(IAclSupported.SubjectToAcl), allowedIds);
    }

    public Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        var entityName = entity.GetType().Name;
        return Task.FromResult<IList<AclRecord>>(_aclRecordRepository.Table
            .Where(acl => acl.EntityId == entity.Id && acl.EntityName == entityName).ToList());
    }

    public async Task<int[]> GetCustomerRoleIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported =>
        (await GetAclRecordsAsync(entity)).Select(acl => acl.CustomerRoleId).Distinct().ToArray();

    public async Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported
    {
        // Role id 0 is stored as given in this stub; nopCommerce throws
        // ArgumentOutOfRangeException for it.
        ArgumentNullException.ThrowIfNull(entity);
        await _aclRecordRepository.InsertAsync(new AclRecord { EntityId = entity.Id, EntityName = entity.GetType().Name, CustomerRoleId = customerRoleId });
    }

    public async Task DeleteAclRecordAsync(AclRecord aclRecord) => await _aclRecordRepository.DeleteAsync(aclRecord);

    public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported =>
        await AuthorizeAsync(entity, await _workContext.GetCurrentCustomerAsync());

    public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity, Customer customer) where TEntity : BaseEntity, IAclSupported
    {
        if (entity == null || customer == null)
            return false;
        // No CatalogSettings.IgnoreAcl check comes first in this stub; nopCommerce returns true
        // whenever that setting is on.
        if (!entity.SubjectToAcl)
            return true;
        var roleIds = await _customerService.GetCustomerRoleIdsAsync(customer);
        return (await GetCustomerRoleIdsWithAccessAsync(entity)).Any(roleIds.Contains);
    }
}
