// Stand-in for nopCommerce 4.90 (served by no package registry): one locale model per language.
using Nop.Services.Localization;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Factories;

public interface ILocalizedModelFactory
{
    Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel;
}

public class LocalizedModelFactory : ILocalizedModelFactory
{
    private readonly ILanguageService _languageService;

    public LocalizedModelFactory(ILanguageService languageService) => _languageService = languageService;

    public async Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel
    {
        var locales = new List<T>();
        foreach (var language in await _languageService.GetAllLanguagesAsync(true))
        {
            var locale = Activator.CreateInstance<T>();
            locale.LanguageId = language.Id;
            if (configure != null)
                await configure(locale, language.Id);
            locales.Add(locale);
        }
        return locales;
    }
}
