// Stand-in for nopCommerce 4.90 (served by no package registry): permissions granted to customer roles.
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Customers;

namespace Nop.Services.Security;

public class PermissionConfig
{
    public PermissionConfig(string systemName, string name, string category, params string[] defaultCustomerRoles)
    {
        SystemName = systemName;
        Name = name;
        Category = category;
        DefaultCustomerRoles = defaultCustomerRoles ?? Array.Empty<string>();
    }

    public string SystemName { get; }
    public string Name { get; }
    public string Category { get; }
    public string[] DefaultCustomerRoles { get; }
}

public interface IPermissionConfigManager
{
    IList<PermissionConfig> AllConfigs { get; }
}

public static class StandardPermission
{
    public static class Security
    {
        public const string ACCESS_ADMIN_PANEL = "Security.AccessAdminPanel";
    }

    public static class Configuration
    {
        public const string MANAGE_SETTINGS = "Configuration.ManageSettings";
    }

    public static class Catalog
    {
        public const string CATEGORIES_CREATE_EDIT_DELETE = "Catalog.CategoriesCreateEditDelete";
    }

    public static class Customers
    {
        public const string CUSTOMERS_CREATE_EDIT_DELETE = "Customers.CustomersCreateEditDelete";
    }
}

/// <summary>Older names of the standard permissions.</summary>
public static class StandardPermissionProvider
{
    public const string ManageSettings = StandardPermission.Configuration.MANAGE_SETTINGS;
    public const string ManageCategories = StandardPermission.Catalog.CATEGORIES_CREATE_EDIT_DELETE;
}

/// <summary>The standard permissions, granted to administrators; the host inserts them when it creates the database.</summary>
public class StandardPermissionConfigManager : IPermissionConfigManager
{
    /// <summary>
    /// Lists only these four permissions, all granted to Administrators; nopCommerce's manager
    /// lists many more, so InsertPermissionConfigsAsync creates only these records in this stub.
    /// </summary>
    public IList<PermissionConfig> AllConfigs => new List<PermissionConfig>
    {
        new(StandardPermission.Security.ACCESS_ADMIN_PANEL, "Access admin area", "Security", NopCustomerDefaults.AdministratorsRoleName),
        new(StandardPermission.Configuration.MANAGE_SETTINGS, "Manage settings", "Configuration", NopCustomerDefaults.AdministratorsRoleName),
        new(StandardPermission.Catalog.CATEGORIES_CREATE_EDIT_DELETE, "Manage categories", "Catalog", NopCustomerDefaults.AdministratorsRoleName),
        new(StandardPermission.Customers.CUSTOMERS_CREATE_EDIT_DELETE, "Manage customers", "Customers", NopCustomerDefaults.AdministratorsRoleName)
    };
}

public interface IPermissionService
{
    Task<bool> AuthorizeAsync(string permissionSystemName);
    Task<bool> AuthorizeAsync(string permissionSystemName, Customer customer);
    Task InsertPermissionConfigsAsync(IPermissionConfigManager permissionConfigManager);
    Task DeletePermissionAsync(string permissionSystemName);
}

public class PermissionService : IPermissionService
{
    private readonly IRepository<PermissionRecord> _permissionRecordRepository;
    private readonly IRepository<PermissionRecordCustomerRoleMapping> _mappingRepository;
    private readonly IRepository<CustomerRole> _customerRoleRepository;
    private readonly ICustomerService _customerService;
    private readonly IWorkContext _workContext;

    public PermissionService(IRepository<PermissionRecord> permissionRecordRepository, IRepository<PermissionRecordCustomerRoleMapping> mappingRepository,
        IRepository<CustomerRole> customerRoleRepository, ICustomerService customerService, IWorkContext workContext)
    {
        _permissionRecordRepository = permissionRecordRepository;
        _mappingRepository = mappingRepository;
        _customerRoleRepository = customerRoleRepository;
        _customerService = customerService;
        _workContext = workContext;
    }

    public async Task<bool> AuthorizeAsync(string permissionSystemName) =>
        await AuthorizeAsync(permissionSystemName, await _workContext.GetCurrentCustomerAsync());

    public async Task<bool> AuthorizeAsync(string permissionSystemName, Customer customer)
    {
        if (string.IsNullOrEmpty(permissionSystemName) || customer == null)
            return false;
        var permission = _permissionRecordRepository.Table.FirstOrDefault(p => p.SystemName == permissionSystemName);
        if (permission == null)
            return false;
        var roleIds = await _customerService.GetCustomerRoleIdsAsync(customer);
        return _mappingRepository.Table.Any(m => m.PermissionRecordId == permission.Id && roleIds.Contains(m.CustomerRoleId));
    }

    public async Task InsertPermissionConfigsAsync(IPermissionConfigManager permissionConfigManager)
    {
        var roles = _customerRoleRepository.Table.ToList();
        foreach (var config in permissionConfigManager.AllConfigs)
        {
            if (_permissionRecordRepository.Table.Any(p => p.SystemName == config.SystemName))
                continue;
            var permission = new PermissionRecord { SystemName = config.SystemName, Name = config.Name, Category = config.Category };
            await _permissionRecordRepository.InsertAsync(permission);
            foreach (var role in roles.Where(r => config.DefaultCustomerRoles.Contains(r.SystemName, StringComparer.InvariantCultureIgnoreCase)))
                await _mappingRepository.InsertAsync(new PermissionRecordCustomerRoleMapping { PermissionRecordId = permission.Id, CustomerRoleId = role.Id });
        }
    }

    public async Task DeletePermissionAsync(string permissionSystemName)
    {
        var permission = _permissionRecordRepository.Table.FirstOrDefault(p => p.SystemName == permissionSystemName);
        if (permission == null)
            return;
        var mappings = _mappingRepository.Table.Where(m => m.PermissionRecordId == permission.Id).ToList();
        if (mappings.Any())
            await _mappingRepository.DeleteAsync(mappings);
        await _permissionRecordRepository.DeleteAsync(permission);
    }
}
