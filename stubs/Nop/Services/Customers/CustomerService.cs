// Stand-in for nopCommerce 4.90 (served by no package registry): customers and customer roles.
using Nop.Core.Domain.Customers;
using Nop.Data;

namespace Nop.Services.Customers;

public interface ICustomerService
{
    Task<Customer> GetCustomerByIdAsync(int customerId);
    Task<Customer> GetOrCreateBackgroundTaskUserAsync();
    Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false);
    Task<CustomerRole> GetCustomerRoleByIdAsync(int customerRoleId);
    Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false);
    Task<bool> IsInCustomerRoleAsync(Customer customer, string customerRoleSystemName, bool onlyActiveCustomerRoles = true);
    Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true);
    Task<bool> IsGuestAsync(Customer customer, bool onlyActiveCustomerRoles = true);
    Task<bool> IsRegisteredAsync(Customer customer, bool onlyActiveCustomerRoles = true);
    Task<string> FormatUsernameAsync(Customer customer, bool stripTooLong = false, int maxLength = 0);
}

public class CustomerService : ICustomerService
{
    private const string BackgroundTaskSystemName = "BackgroundTask";
    private readonly IRepository<Customer> _customerRepository;
    private readonly IRepository<CustomerRole> _customerRoleRepository;
    private readonly IRepository<CustomerCustomerRoleMapping> _mappingRepository;

    public CustomerService(IRepository<Customer> customerRepository, IRepository<CustomerRole> customerRoleRepository,
        IRepository<CustomerCustomerRoleMapping> mappingRepository)
    {
        _customerRepository = customerRepository;
        _customerRoleRepository = customerRoleRepository;
        _mappingRepository = mappingRepository;
    }

    public async Task<Customer> GetCustomerByIdAsync(int customerId) =>
        customerId == 0 ? null : await _customerRepository.GetByIdAsync(customerId);

    public async Task<Customer> GetOrCreateBackgroundTaskUserAsync()
    {
        var customer = _customerRepository.Table.FirstOrDefault(c => c.SystemName == BackgroundTaskSystemName);
        if (customer != null)
            return customer;
        customer = new Customer
        {
            Email = "builtin@background-task-record.com", CustomerGuid = Guid.NewGuid(),
            Active = true, IsSystemAccount = true, SystemName = BackgroundTaskSystemName, CreatedOnUtc = DateTime.UtcNow, LastActivityDateUtc = DateTime.UtcNow
        };
        await _customerRepository.InsertAsync(customer);
        var guests = _customerRoleRepository.Table.FirstOrDefault(r => r.SystemName == NopCustomerDefaults.GuestsRoleName);
        if (guests != null)
            await _mappingRepository.InsertAsync(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = guests.Id });
        return customer;
    }

    public Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false) =>
        Task.FromResult<IList<CustomerRole>>(_customerRoleRepository.Table.Where(r => showHidden || r.Active).OrderBy(r => r.Name).ToList());

    public async Task<CustomerRole> GetCustomerRoleByIdAsync(int customerRoleId) =>
        customerRoleId == 0 ? null : await _customerRoleRepository.GetByIdAsync(customerRoleId);

    private List<CustomerRole> RolesOf(Customer customer, bool showHidden) =>
        (from r in _customerRoleRepository.Table
         join m in _mappingRepository.Table on r.Id equals m.CustomerRoleId
         where m.CustomerId == customer.Id && (showHidden || r.Active)
         select r).ToList();

    public Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false)
    {
        ArgumentNullException.ThrowIfNull(customer);
        return Task.FromResult(RolesOf(customer, showHidden).Select(r => r.Id).Distinct().ToArray());
    }

    public Task<bool> IsInCustomerRoleAsync(Customer customer, string customerRoleSystemName, bool onlyActiveCustomerRoles = true)
    {
        ArgumentNullException.ThrowIfNull(customer);
        return Task.FromResult(RolesOf(customer, !onlyActiveCustomerRoles).Any(r => r.SystemName == customerRoleSystemName));
    }

    public Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
        IsInCustomerRoleAsync(customer, NopCustomerDefaults.AdministratorsRoleName, onlyActiveCustomerRoles);

    public Task<bool> IsGuestAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
        IsInCustomerRoleAsync(customer, NopCustomerDefaults.GuestsRoleName, onlyActiveCustomerRoles);

    public Task<bool> IsRegisteredAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
        IsInCustomerRoleAsync(customer, NopCustomerDefaults.RegisteredRoleName, onlyActiveCustomerRoles);

    public Task<string> FormatUsernameAsync(Customer customer, bool stripTooLong = false, int maxLength = 0)
    {
        if (customer == null)
            return Task.FromResult(string.Empty);
        // nopCommerce returns the localized guest text for guest customers and picks the email,
        // username or full name by the customer name format setting; this stub ignores both and
        // always takes the username, or the email when the username is blank.
        var name = !string.IsNullOrWhiteSpace(customer.Username) ? customer.Username : customer.Email ?? string.Empty;
        if (stripTooLong && maxLength > 0 && name.Length > maxLength)
            name = name[..maxLength];
        return Task.FromResult(name);
    }
}
