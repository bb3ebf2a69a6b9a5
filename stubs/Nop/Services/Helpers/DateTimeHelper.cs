// Stand-in for nopCommerce 4.90 (served by no package registry): date and time conversion to the user's time zone.
namespace Nop.Services.Helpers;

public interface IDateTimeHelper
{
    Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind);
}

/// <summary>The user's time zone is the server's local one.</summary>
public class DateTimeHelper : IDateTimeHelper
{
    public Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind)
    {
        dt = DateTime.SpecifyKind(dt, sourceDateTimeKind);
        return Task.FromResult(sourceDateTimeKind == DateTimeKind.Local ? dt : TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Local));
    }
}
