// Stand-in for nopCommerce 4.90 (served by no package registry): widget model cache keys.
namespace Nop.Web.Framework.Models.Cms;

public static class WidgetModelDefaults
{
    public static string WidgetPrefixCacheKey => "Nop.pres.widget.";
}
