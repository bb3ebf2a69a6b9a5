// Stand-in for nopCommerce 4.90 (served by no package registry): select lists of enum values.
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace Nop.Services;

public static class EnumExtensions
{
    public static async Task<SelectList> ToSelectListAsync<TEnum>(this TEnum enumObj, bool markCurrentAsSelected = true,
        int[] valuesToExclude = null, bool useLocalization = true) where TEnum : struct
    {
        if (!typeof(TEnum).IsEnum)
            throw new ArgumentException("An Enumeration type is required.", nameof(enumObj));
        var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
        var items = new List<object>();
        foreach (TEnum value in Enum.GetValues(typeof(TEnum)))
        {
            var id = Convert.ToInt32(value);
            if (valuesToExclude?.Contains(id) == true)
                continue;
            // With localization off, this stub shows the raw member name; nopCommerce instead
            // splits the name into words, so "NotSet" becomes "Not Set".
            var name = useLocalization ? await localizationService.GetLocalizedEnumAsync(value) : value.ToString();
            items.Add(new { ID = id, Name = name });
        }
        object selected = markCurrentAsSelected ? Convert.ToInt32(enumObj) : null;
        return new SelectList(items, "ID", "Name", selected);
    }
}
