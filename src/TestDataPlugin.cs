using System.Net.Http.Json;
using System.Text.Json;
using MelveVo.Plugin.Misc.CMSManager;
using Microsoft.Extensions.Configuration;
using Nop.Core;

/// <summary>
/// Represents the licence service: a serial number counts only when the licence server accepts it
/// </summary>
public class TestDataPlugin
{
    #region Fields

    private static readonly HttpClient _httpClient = new() { Timeout = TimeSpan.FromSeconds(10) };

    private readonly CMSManagerSettings _cmsManagerSettings;
    private readonly IConfiguration _configuration;
    private readonly IWebHelper _webHelper;
    private readonly List<string> _errors = new();
    private readonly List<string> _debug = new();
    private LicenseStatus? _licenseStatus;

    #endregion

    #region Ctor

    public TestDataPlugin(CMSManagerSettings cmsManagerSettings, IConfiguration configuration, IWebHelper webHelper)
    {
        _cmsManagerSettings = cmsManagerSettings;
        _configuration = configuration;
        _webHelper = webHelper;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Asks the licence server (CMSManager:LicenceServerUrl); true only when it answers "Registered"
    /// </summary>
    /// <param name="action">"check" or "renew"</param>
    private async Task<bool> AskLicenceServerAsync(string action)
    {
        try
        {
            using var response = await _httpClient.PostAsJsonAsync(_configuration["CMSManager:LicenceServerUrl"], new
            {
                action,
                serialNumber = _cmsManagerSettings.SerialNumber ?? string.Empty,
                storeUrl = await GetStoreUrlAsync()
            });
            _debug.Add($"{action}-{(int)response.StatusCode}");

            var (accepted, error) = ReadAnswer(await response.Content.ReadAsStringAsync());
            if (response.IsSuccessStatusCode && accepted)
                return true;

            _errors.Add(error ?? $"The licence server refused the request (HTTP {(int)response.StatusCode}).");
        }
        catch (Exception ex)
        {
            _debug.Add($"{action}-failed");
            _errors.Add($"The licence server could not be asked: {ex.Message}");
        }

        return false;
    }

    /// <summary>
    /// Reads the answer {"Status": "Registered" | "Refused", "Error": "..."} of the licence server
    /// </summary>
    private static (bool accepted, string error) ReadAnswer(string body)
    {
        try
        {
            using var json = JsonDocument.Parse(body);
            var root = json.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
                return (false, null);

            var accepted = root.TryGetProperty("Status", out var status) && status.ValueKind == JsonValueKind.String &&
                string.Equals(status.GetString(), nameof(LicenseStatus.Registered), StringComparison.OrdinalIgnoreCase);
            var error = root.TryGetProperty("Error", out var message) && message.ValueKind == JsonValueKind.String ? message.GetString() : null;

            return (accepted, error);
        }
        catch (JsonException)
        {
            return (false, null);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the licence status: no serial number means the free mode (Unregistered)
    /// </summary>
    public async Task<LicenseStatus> GetLicenseStatusAsync()
    {
        if (!_licenseStatus.HasValue)
        {
            _licenseStatus = string.IsNullOrWhiteSpace(_cmsManagerSettings.SerialNumber)
                ? LicenseStatus.Unregistered
                : await AskLicenceServerAsync("check") ? LicenseStatus.Registered : LicenseStatus.BadSerialNumber;
        }

        return _licenseStatus.Value;
    }

    /// <summary>
    /// Gets the licence message to show; null when registered
    /// </summary>
    public async Task<string> GetMessageAboutLicenceAsync()
    {
        return await GetLicenseStatusAsync() switch
        {
            LicenseStatus.Registered => null,
            LicenseStatus.Unregistered => "CMS Manager runs in free mode (up to 25 pages). Enter a serial number to register it.",
            _ => "The serial number was not accepted by the licence server. CMS Manager runs in free mode (up to 25 pages)."
        };
    }

    public Task<string> GetStoreUrlAsync() => Task.FromResult(_webHelper.GetStoreLocation());

    /// <summary>
    /// Gets the end of the trial period; empty while the licence server has granted none
    /// </summary>
    public string GetTrialPeriodEnd() => string.Empty;

    /// <summary>
    /// Asks the licence server to extend the trial period; a refusal is kept in the errors
    /// </summary>
    public Task<bool> RenewTrialPeriodAsync() => AskLicenceServerAsync("renew");

    public string GetDebug() => string.Join(";", _debug);

    public bool HasErrors() => _errors.Count > 0;

    public IList<string> GetErrors() => _errors;

    #endregion
}
