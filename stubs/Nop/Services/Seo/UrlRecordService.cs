// Stand-in for nopCommerce 4.90 (served by no package registry): search engine friendly names (slugs).
using System.Text;
using Nop.Core;
using Nop.Core.Domain.Seo;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Services.Seo;

public interface IUrlRecordService
{
    Task<UrlRecord> GetBySlugAsync(string slug);
    Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId);
    Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity, ISlugSupported;
    Task<string> GetSeNameAsync(int entityId, string entityName, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true);
    Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty = false) where T : BaseEntity, ISlugSupported;
    Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported;
    Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords);
}

public class UrlRecordService : IUrlRecordService
{
    /// <summary>
    /// A fixed list in this stub; nopCommerce takes the reserved slugs from
    /// SeoSettings.ReservedUrlRecordSlugs.
    /// </summary>
    private static readonly string[] ReservedSlugs = { "admin", "login", "logout", "search", "sitemap", "sitemap.xml", "llms.txt" };
    private readonly IRepository<UrlRecord> _urlRecordRepository;
    private readonly ILanguageService _languageService;
    private readonly IWorkContext _workContext;

    public UrlRecordService(IRepository<UrlRecord> urlRecordRepository, ILanguageService languageService, IWorkContext workContext)
    {
        _urlRecordRepository = urlRecordRepository;
        _languageService = languageService;
        _workContext = workContext;
    }

    /// <summary>Makes a URL-friendly name: lower case letters and digits, words joined by '-'.</summary>
    public static string MakeSeName(string name)
    {
        var sb = new StringBuilder();
        foreach (var c in (name ?? string.Empty).Trim().ToLowerInvariant())
        {
            // Any Unicode letter and '.' are always kept in this stub, so "Café. Bar" becomes
            // "café.-bar"; nopCommerce keeps only a-z, digits, space, '_' and '-' unless its SEO
            // settings allow Unicode or convert non-western characters.
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                sb.Append(c);
            else if ((char.IsWhiteSpace(c) || c == '-' || c == '/' || c == ',') && sb.Length > 0 && sb[^1] != '-')
                sb.Append('-');
        }
        return sb.ToString().Trim('-', '.');
    }

    public Task<UrlRecord> GetBySlugAsync(string slug)
    {
        if (string.IsNullOrEmpty(slug))
            return Task.FromResult<UrlRecord>(null);
        var lower = slug.ToLowerInvariant();
        return Task.FromResult(_urlRecordRepository.Table.Where(ur => ur.Slug == slug || ur.Slug == lower)
            .OrderByDescending(ur => ur.IsActive).ThenBy(ur => ur.Id).FirstOrDefault());
    }

    public Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId) =>
        Task.FromResult(_urlRecordRepository.Table.Where(ur => ur.EntityId == entityId && ur.EntityName == entityName
            && ur.LanguageId == languageId && ur.IsActive).OrderByDescending(ur => ur.Id).Select(ur => ur.Slug).FirstOrDefault() ?? string.Empty);

    public Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
        where T : BaseEntity, ISlugSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        return GetSeNameAsync(entity.Id, entity.GetType().Name, languageId, returnDefaultValue, ensureTwoPublishedLanguages);
    }

    public async Task<string> GetSeNameAsync(int entityId, string entityName, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
    {
        var langId = languageId ?? (await _workContext.GetWorkingLanguageAsync())?.Id ?? 0;
        var result = string.Empty;
        if (langId > 0 && (!ensureTwoPublishedLanguages || (await _languageService.GetAllLanguagesAsync()).Count > 1))
            result = await GetActiveSlugAsync(entityId, entityName, langId);
        if (string.IsNullOrEmpty(result) && (returnDefaultValue || langId == 0))
            result = await GetActiveSlugAsync(entityId, entityName, 0);
        return result;
    }

    public async Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty = false) where T : BaseEntity, ISlugSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        var entityName = entity.GetType().Name;
        if (string.IsNullOrWhiteSpace(seName) && !string.IsNullOrWhiteSpace(name))
            seName = name;
        seName = MakeSeName(seName);
        if (seName.Length > 400)
            seName = seName[..400];
        if (string.IsNullOrWhiteSpace(seName))
        {
            if (!ensureNotEmpty)
                return seName;
            seName = entity.Id.ToString();
        }

        var candidate = seName;
        for (var i = 2; ; i++)
        {
            var existing = await GetBySlugAsync(candidate);
            var takenByOther = existing != null && !(existing.EntityId == entity.Id && existing.EntityName.Equals(entityName, StringComparison.InvariantCultureIgnoreCase));
            if (!takenByOther && !ReservedSlugs.Contains(candidate, StringComparer.InvariantCultureIgnoreCase))
                return candidate;
            candidate = $"{seName}-{i}";
        }
    }

    public async Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported
    {
        ArgumentNullException.ThrowIfNull(entity);
        var entityName = entity.GetType().Name;
        var records = _urlRecordRepository.Table.Where(ur => ur.EntityId == entity.Id && ur.EntityName == entityName && ur.LanguageId == languageId)
            .OrderByDescending(ur => ur.Id).ToList();
        var active = records.FirstOrDefault(ur => ur.IsActive);

        if (string.IsNullOrWhiteSpace(slug))
        {
            if (active != null)
            {
                active.IsActive = false;
                await _urlRecordRepository.UpdateAsync(active);
            }
            return;
        }

        if (active != null && active.Slug.Equals(slug, StringComparison.InvariantCultureIgnoreCase))
            return;

        if (active != null)
        {
            active.IsActive = false;
            await _urlRecordRepository.UpdateAsync(active);
        }

        var inactive = records.FirstOrDefault(ur => !ur.IsActive && ur != active && ur.Slug.Equals(slug, StringComparison.InvariantCultureIgnoreCase));
        if (inactive != null)
        {
            inactive.IsActive = true;
            await _urlRecordRepository.UpdateAsync(inactive);
        }
        else
            await _urlRecordRepository.InsertAsync(new UrlRecord { EntityId = entity.Id, EntityName = entityName, Slug = slug, LanguageId = languageId, IsActive = true });
    }

    public async Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords)
    {
        if (urlRecords?.Any() == true)
            await _urlRecordRepository.DeleteAsync(urlRecords);
    }
}
