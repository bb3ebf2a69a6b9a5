// Stand-in for nopCommerce 4.90 (served by no package registry): work context (customer from the "nop.customer" cookie), store context and web helper.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Stores;

namespace Nop.Web.Framework;

public class WebWorkContext : IWorkContext
{
    public const string CustomerCookieName = "nop.customer";

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IRepository<Customer> _customerRepository;
    private readonly IRepository<CustomerRole> _customerRoleRepository;
    private readonly IRepository<CustomerCustomerRoleMapping> _mappingRepository;
    private readonly ICustomerService _customerService;
    private readonly ILanguageService _languageService;
    private readonly IStoreContext _storeContext;
    private Customer _cachedCustomer;
    private Language _cachedLanguage;

    public WebWorkContext(IHttpContextAccessor httpContextAccessor, IRepository<Customer> customerRepository,
        IRepository<CustomerRole> customerRoleRepository, IRepository<CustomerCustomerRoleMapping> mappingRepository,
        ICustomerService customerService, ILanguageService languageService, IStoreContext storeContext)
    {
        _httpContextAccessor = httpContextAccessor;
        _customerRepository = customerRepository;
        _customerRoleRepository = customerRoleRepository;
        _mappingRepository = mappingRepository;
        _customerService = customerService;
        _languageService = languageService;
        _storeContext = storeContext;
    }

    /// <summary>
    /// This stub finds the customer only from its cookie. nopCommerce's WebWorkContext first looks
    /// for the signed-in customer through its authentication service and handles impersonation and
    /// search-engine requests. It only falls back to the guest cookie after those checks.
    /// </summary>
    public async Task<Customer> GetCurrentCustomerAsync()
    {
        if (_cachedCustomer != null)
            return _cachedCustomer;
        var httpContext = _httpContextAccessor.HttpContext;
        if (httpContext == null)
            return _cachedCustomer = await _customerService.GetOrCreateBackgroundTaskUserAsync();

        if (Guid.TryParse(httpContext.Request.Cookies[CustomerCookieName], out var customerGuid))
            _cachedCustomer = _customerRepository.Table.FirstOrDefault(c => c.CustomerGuid == customerGuid && c.Active && !c.Deleted);
        if (_cachedCustomer != null)
            return _cachedCustomer;

        var customer = new Customer
        {
            CustomerGuid = Guid.NewGuid(), Active = true, CreatedOnUtc = DateTime.UtcNow, LastActivityDateUtc = DateTime.UtcNow,
            RegisteredInStoreId = (await _storeContext.GetCurrentStoreAsync())?.Id ?? 0
        };
        await _customerRepository.InsertAsync(customer);
        var guestRole = _customerRoleRepository.Table.FirstOrDefault(r => r.SystemName == NopCustomerDefaults.GuestsRoleName);
        if (guestRole != null)
            await _mappingRepository.InsertAsync(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = guestRole.Id });
        if (!httpContext.Response.HasStarted)
            httpContext.Response.Cookies.Append(CustomerCookieName, customer.CustomerGuid.ToString(),
                new CookieOptions { HttpOnly = true, Expires = DateTimeOffset.UtcNow.AddYears(1) });
        return _cachedCustomer = customer;
    }

    public async Task<Language> GetWorkingLanguageAsync()
    {
        if (_cachedLanguage != null)
            return _cachedLanguage;
        var store = await _storeContext.GetCurrentStoreAsync();
        var languages = await _languageService.GetAllLanguagesAsync(storeId: store?.Id ?? 0);
        var customer = await GetCurrentCustomerAsync();
        return _cachedLanguage = languages.FirstOrDefault(l => l.Id == customer.LanguageId)
            ?? languages.FirstOrDefault(l => l.Id == store?.DefaultLanguageId) ?? languages.FirstOrDefault();
    }

    public async Task SetWorkingLanguageAsync(Language language)
    {
        var customer = await GetCurrentCustomerAsync();
        customer.LanguageId = language?.Id;
        await _customerRepository.UpdateAsync(customer);
        _cachedLanguage = language;
    }
}

public class WebStoreContext : IStoreContext
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IStoreService _storeService;
    private readonly IServiceProvider _serviceProvider;
    private Store _cachedStore;

    public WebStoreContext(IHttpContextAccessor httpContextAccessor, IStoreService storeService, IServiceProvider serviceProvider)
    {
        _httpContextAccessor = httpContextAccessor;
        _storeService = storeService;
        _serviceProvider = serviceProvider;
    }

    public async Task<Store> GetCurrentStoreAsync()
    {
        if (_cachedStore != null)
            return _cachedStore;
        var stores = await _storeService.GetAllStoresAsync();
        var host = _httpContextAccessor.HttpContext?.Request.Host.Host;
        return _cachedStore = stores.FirstOrDefault(s => host != null && (s.Hosts ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Contains(host, StringComparer.InvariantCultureIgnoreCase))
            ?? stores.FirstOrDefault();
    }

    public async Task<int> GetActiveStoreScopeConfigurationAsync()
    {
        var stores = await _storeService.GetAllStoresAsync();
        if (stores.Count < 2)
            return 0;
        var customer = await _serviceProvider.GetRequiredService<IWorkContext>().GetCurrentCustomerAsync();
        var storeId = await _serviceProvider.GetRequiredService<IGenericAttributeService>()
            .GetAttributeAsync<int>(customer, "AdminAreaStoreScopeConfiguration");
        return stores.Any(s => s.Id == storeId) ? storeId : 0;
    }
}

public class WebHelper : IWebHelper
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IStoreContext _storeContext;

    public WebHelper(IHttpContextAccessor httpContextAccessor, IStoreContext storeContext)
    {
        _httpContextAccessor = httpContextAccessor;
        _storeContext = storeContext;
    }

    public bool IsCurrentConnectionSecured() => _httpContextAccessor.HttpContext?.Request.IsHttps ?? false;

    public string GetStoreLocation(bool? useSsl = null)
    {
        var request = _httpContextAccessor.HttpContext?.Request;
        var location = request != null
            ? $"{(useSsl ?? IsCurrentConnectionSecured() ? "https" : "http")}://{request.Host}{request.PathBase}"
            : _storeContext.GetCurrentStoreAsync().GetAwaiter().GetResult()?.Url ?? string.Empty;
        return location.TrimEnd('/') + "/";
    }

    public string GetThisPageUrl(bool includeQueryString, bool? useSsl = null, bool lowercaseUrl = false)
    {
        var request = _httpContextAccessor.HttpContext?.Request;
        if (request == null)
            return string.Empty;
        var url = GetStoreLocation(useSsl).TrimEnd('/') + request.Path + (includeQueryString ? request.QueryString.Value : string.Empty);
        return lowercaseUrl ? url.ToLowerInvariant() : url;
    }

    public string ModifyQueryString(string url, string key, params string[] values)
    {
        if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(key))
            return url ?? string.Empty;
        var fragmentStart = url.IndexOf('#');
        var fragment = fragmentStart < 0 ? string.Empty : url[fragmentStart..];
        url = fragmentStart < 0 ? url : url[..fragmentStart];
        var queryStart = url.IndexOf('?');
        var query = QueryHelpers.ParseQuery(queryStart < 0 ? string.Empty : url[queryStart..]);
        query[key] = string.Join(",", values);
        return QueryHelpers.AddQueryString(queryStart < 0 ? url : url[..queryStart], query) + fragment;
    }
}
