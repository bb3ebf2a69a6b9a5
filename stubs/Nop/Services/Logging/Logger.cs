// Stand-in for nopCommerce 4.90 (served by no package registry): the system log and the customer activity log.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using Nop.Data;

namespace Nop.Services.Logging;

public interface ILogger
{
    Task WarningAsync(string message, Exception exception = null, Customer customer = null);
    Task ErrorAsync(string message, Exception exception = null, Customer customer = null);
}

/// <summary>Writes the system log through the host's Microsoft.Extensions.Logging.</summary>
public class Logger : ILogger
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;

    public Logger(ILoggerFactory loggerFactory) => _logger = loggerFactory.CreateLogger("Nop");

    /// <summary>
    /// Hands the entry to Microsoft.Extensions.Logging and stores nothing, unlike nopCommerce's
    /// default logger, which saves each entry as a row of its Log table.
    /// </summary>
    private Task LogAsync(LogLevel level, string message, Exception exception, Customer customer)
    {
        _logger.Log(level, exception, "{Message} (customer {CustomerId})", message, customer?.Id);
        return Task.CompletedTask;
    }

    public Task WarningAsync(string message, Exception exception = null, Customer customer = null) => LogAsync(LogLevel.Warning, message, exception, customer);

    public Task ErrorAsync(string message, Exception exception = null, Customer customer = null) => LogAsync(LogLevel.Error, message, exception, customer);
}

public interface ICustomerActivityService
{
    Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null);
}

/// <summary>Logs an activity of the current customer when an enabled activity log type has that system keyword.</summary>
public class CustomerActivityService : ICustomerActivityService
{
    private readonly IRepository<ActivityLog> _activityLogRepository;
    private readonly IRepository<ActivityLogType> _activityLogTypeRepository;
    private readonly IWorkContext _workContext;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CustomerActivityService(IRepository<ActivityLog> activityLogRepository, IRepository<ActivityLogType> activityLogTypeRepository,
        IWorkContext workContext, IHttpContextAccessor httpContextAccessor)
    {
        _activityLogRepository = activityLogRepository;
        _activityLogTypeRepository = activityLogTypeRepository;
        _workContext = workContext;
        _httpContextAccessor = httpContextAccessor;
    }

    public async Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null)
    {
        var customer = await _workContext.GetCurrentCustomerAsync();
        var type = _activityLogTypeRepository.Table.FirstOrDefault(t => t.SystemKeyword == systemKeyword);
        if (customer == null || type?.Enabled != true)
            return null;
        var log = new ActivityLog
        {
            ActivityLogTypeId = type.Id,
            EntityId = entity?.Id,
            EntityName = entity?.GetType().Name,
            CustomerId = customer.Id,
            Comment = comment?[..Math.Min(comment.Length, 4000)] ?? string.Empty,
            CreatedOnUtc = DateTime.UtcNow,
            IpAddress = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString() ?? string.Empty
        };
        await _activityLogRepository.InsertAsync(log);
        return log;
    }
}
