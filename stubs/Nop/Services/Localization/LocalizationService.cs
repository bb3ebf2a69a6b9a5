// Stand-in for nopCommerce 4.90 (served by no package registry): locale resources, localized values and settings.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Configuration;

namespace Nop.Services.Localization;

public interface ILocalizationService
{
    Task<string> GetResourceAsync(string resourceKey);
    Task<string> GetResourceAsync(string resourceKey, int languageId, bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false);
    Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);
    Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null);
    Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null);
    Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TEntity : BaseEntity;
    Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct;
    Task<string> GetLocalizedSettingAsync<TSettings>(TSettings settings, Expression<Func<TSettings, string>> keySelector,
        int languageId, int storeId, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TSettings : ISettings, new();
    Task SaveLocalizedSettingAsync<TSettings>(TSettings settings, Expression<Func<TSettings, string>> keySelector,
        int languageId, string value) where TSettings : ISettings, new();
}

public class LocalizationService : ILocalizationService
{
    private readonly IRepository<LocaleStringResource> _resourceRepository;
    private readonly ILanguageService _languageService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly ISettingService _settingService;
    private readonly IWorkContext _workContext;
    private readonly Dictionary<int, Dictionary<string, string>> _resources = new();

    public LocalizationService(IRepository<LocaleStringResource> resourceRepository, ILanguageService languageService,
        ILocalizedEntityService localizedEntityService, ISettingService settingService, IWorkContext workContext)
    {
        _resourceRepository = resourceRepository;
        _languageService = languageService;
        _localizedEntityService = localizedEntityService;
        _settingService = settingService;
        _workContext = workContext;
    }

    private async Task<int> LanguageIdAsync(int? languageId) =>
        languageId ?? (await _workContext.GetWorkingLanguageAsync())?.Id ?? 0;

    private Dictionary<string, string> Resources(int languageId)
    {
        if (!_resources.TryGetValue(languageId, out var dict))
        {
            dict = new Dictionary<string, string>();
            foreach (var r in _resourceRepository.Table.Where(r => r.LanguageId == languageId).ToList())
                dict[r.ResourceName.ToLowerInvariant()] = r.ResourceValue;
            _resources[languageId] = dict;
        }
        return dict;
    }

    public async Task<string> GetResourceAsync(string resourceKey) =>
        await GetResourceAsync(resourceKey, await LanguageIdAsync(null));

    /// <summary>
    /// logIfNotFound is ignored in this stub, whereas nopCommerce logs a warning when a resource is
    /// not found and this flag is set.
    /// </summary>
    public Task<string> GetResourceAsync(string resourceKey, int languageId, bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false)
    {
        var key = (resourceKey ?? string.Empty).Trim().ToLowerInvariant();
        if (Resources(languageId).TryGetValue(key, out var value))
            return Task.FromResult(value);
        if (!string.IsNullOrEmpty(defaultValue))
            return Task.FromResult(defaultValue);
        return Task.FromResult(returnEmptyIfNotFound ? string.Empty : resourceKey);
    }

    public async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
    {
        var languageIds = languageId.HasValue ? new List<int> { languageId.Value }
            : (await _languageService.GetAllLanguagesAsync(true)).Select(l => l.Id).ToList();
        foreach (var langId in languageIds)
        {
            var existing = _resourceRepository.Table.Where(r => r.LanguageId == langId).ToList()
                .GroupBy(r => r.ResourceName.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());
            foreach (var (name, value) in resources)
            {
                if (existing.TryGetValue(name.ToLowerInvariant(), out var resource))
                {
                    resource.ResourceValue = value;
                    await _resourceRepository.UpdateAsync(resource);
                }
                else
                    await _resourceRepository.InsertAsync(new LocaleStringResource { LanguageId = langId, ResourceName = name, ResourceValue = value });
            }
        }
        _resources.Clear();
    }

    private async Task DeleteLocaleResourcesAsync(Func<string, bool> match, int? languageId)
    {
        var toDelete = _resourceRepository.Table.Where(r => !languageId.HasValue || r.LanguageId == languageId.Value).ToList()
            .Where(r => match(r.ResourceName)).ToList();
        if (toDelete.Any())
            await _resourceRepository.DeleteAsync(toDelete);
        _resources.Clear();
    }

    public Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null) =>
        DeleteLocaleResourcesAsync(name => name.StartsWith(resourceNamePrefix ?? string.Empty, StringComparison.InvariantCultureIgnoreCase), languageId);

    public Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null)
    {
        var names = resourceNames.Select(n => n.ToLowerInvariant()).ToHashSet();
        return DeleteLocaleResourcesAsync(name => names.Contains(name.ToLowerInvariant()), languageId);
    }

    public async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TEntity : BaseEntity
    {
        ArgumentNullException.ThrowIfNull(entity);
        if (keySelector.Body is not MemberExpression member || member.Member is not PropertyInfo property)
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");

        var result = default(TPropType);
        var resultStr = string.Empty;
        var langId = await LanguageIdAsync(languageId);
        if (langId > 0)
        {
            var load = !ensureTwoPublishedLanguages || (await _languageService.GetAllLanguagesAsync()).Count > 1;
            if (load)
            {
                resultStr = await _localizedEntityService.GetLocalizedValueAsync(langId, entity.Id, entity.GetType().Name, property.Name);
                if (!string.IsNullOrEmpty(resultStr))
                    result = SettingService.ConvertFromString<TPropType>(resultStr);
            }
        }
        if (string.IsNullOrEmpty(resultStr) && returnDefaultValue)
            result = keySelector.Compile()(entity);
        return result;
    }

    public async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct
    {
        var key = $"Enums.{typeof(TEnum)}.{enumValue}";
        var result = await GetResourceAsync(key, await LanguageIdAsync(languageId), false, string.Empty, true);
        if (string.IsNullOrEmpty(result))
            result = Regex.Replace(enumValue.ToString() ?? string.Empty, "(?<=[a-z0-9])([A-Z])", " $1");
        return result;
    }

    public async Task<string> GetLocalizedSettingAsync<TSettings>(TSettings settings, Expression<Func<TSettings, string>> keySelector,
        int languageId, int storeId, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TSettings : ISettings, new()
    {
        var key = _settingService.GetSettingKey(settings, keySelector);
        var setting = await _settingService.GetSettingAsync(key, storeId, true);
        if (setting == null)
            return null;
        return await GetLocalizedAsync(setting, x => x.Value, languageId, returnDefaultValue, ensureTwoPublishedLanguages);
    }

    public async Task SaveLocalizedSettingAsync<TSettings>(TSettings settings, Expression<Func<TSettings, string>> keySelector,
        int languageId, string value) where TSettings : ISettings, new()
    {
        var key = _settingService.GetSettingKey(settings, keySelector);
        var setting = await _settingService.GetSettingAsync(key);
        if (setting == null)
            return;
        await _localizedEntityService.SaveLocalizedValueAsync(setting, x => x.Value, value, languageId);
    }
}
