// Stand-in for nopCommerce 4.90 (served by no package registry): model cache key prefixes.
namespace Nop.Web.Areas.Admin.Infrastructure.Cache;

public static class NopModelCacheDefaults
{
    public static string MenuPrefix => "Nop.pres.menu.";
}
