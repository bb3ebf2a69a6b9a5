// Stand-in for nopCommerce 4.90 (served by no package registry): area names.
namespace Nop.Web.Framework;

public static class AreaNames
{
    public const string ADMIN = "Admin";
}
