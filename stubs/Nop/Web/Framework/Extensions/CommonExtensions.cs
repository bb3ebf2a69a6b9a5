// Stand-in for nopCommerce 4.90 (served by no package registry): select list helpers.
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Nop.Web.Framework.Extensions;

public static class CommonExtensions
{
    public static bool SelectionIsNotPossible(this IList<SelectListItem> items, bool ignoreZeroValue = true)
    {
        ArgumentNullException.ThrowIfNull(items);
        return items.Count(item => !ignoreZeroValue || item.Value != "0") < 2;
    }
}
