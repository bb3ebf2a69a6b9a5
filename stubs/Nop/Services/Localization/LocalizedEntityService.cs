// Stand-in for nopCommerce 4.90 (served by no package registry): localized property values and languages.
using System.Linq.Expressions;
using System.Reflection;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Configuration;

namespace Nop.Services.Localization;

public interface ILocalizedEntityService
{
    Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey);
    Task SaveLocalizedValueAsync<T, TPropType>(T entity, Expression<Func<T, TPropType>> keySelector, TPropType localeValue, int languageId) where T : BaseEntity;
}

public class LocalizedEntityService : ILocalizedEntityService
{
    private readonly IRepository<LocalizedProperty> _repository;

    public LocalizedEntityService(IRepository<LocalizedProperty> repository) => _repository = repository;

    /// <summary>
    /// Queries the repository on every call and caches nothing, unlike nopCommerce, which reads
    /// localized values through its static cache.
    /// </summary>
    public Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey) =>
        Task.FromResult(_repository.Table.Where(lp => lp.LanguageId == languageId && lp.EntityId == entityId
            && lp.LocaleKeyGroup == localeKeyGroup && lp.LocaleKey == localeKey).Select(lp => lp.LocaleValue).FirstOrDefault() ?? string.Empty);

    public async Task SaveLocalizedValueAsync<T, TPropType>(T entity, Expression<Func<T, TPropType>> keySelector, TPropType localeValue, int languageId) where T : BaseEntity
    {
        ArgumentNullException.ThrowIfNull(entity);
        if (languageId == 0)
            throw new ArgumentOutOfRangeException(nameof(languageId), "Language ID should not be 0");
        if (keySelector.Body is not MemberExpression member || member.Member is not PropertyInfo property)
            throw new ArgumentException($"Expression '{keySelector}' refers to a method, not a property.");

        var keyGroup = entity.GetType().Name;
        var value = SettingService.ConvertToString(localeValue) ?? string.Empty;
        var prop = _repository.Table.FirstOrDefault(lp => lp.LanguageId == languageId && lp.EntityId == entity.Id
            && lp.LocaleKeyGroup == keyGroup && lp.LocaleKey == property.Name);
        if (prop != null)
        {
            if (string.IsNullOrWhiteSpace(value))
                await _repository.DeleteAsync(prop);
            else if (prop.LocaleValue != value)
            {
                prop.LocaleValue = value;
                await _repository.UpdateAsync(prop);
            }
        }
        else if (!string.IsNullOrWhiteSpace(value))
            await _repository.InsertAsync(new LocalizedProperty
            {
                EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = keyGroup, LocaleKey = property.Name, LocaleValue = value
            });
    }
}

public interface ILanguageService
{
    Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);
    Task<Language> GetLanguageByIdAsync(int languageId);
}

public class LanguageService : ILanguageService
{
    private readonly IRepository<Language> _languageRepository;
    private readonly IRepository<StoreMapping> _storeMappingRepository;

    public LanguageService(IRepository<Language> languageRepository, IRepository<StoreMapping> storeMappingRepository)
    {
        _languageRepository = languageRepository;
        _storeMappingRepository = storeMappingRepository;
    }

    public Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0)
    {
        IEnumerable<Language> languages = _languageRepository.Table.Where(l => showHidden || l.Published)
            .OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).ToList();
        if (storeId > 0)
        {
            var mapped = _storeMappingRepository.Table.Where(sm => sm.EntityName == nameof(Language) && sm.StoreId == storeId)
                .Select(sm => sm.EntityId).ToList();
            languages = languages.Where(l => !l.LimitedToStores || mapped.Contains(l.Id));
        }
        return Task.FromResult<IList<Language>>(languages.ToList());
    }

    public async Task<Language> GetLanguageByIdAsync(int languageId) =>
        languageId == 0 ? null : await _languageRepository.GetByIdAsync(languageId);
}
