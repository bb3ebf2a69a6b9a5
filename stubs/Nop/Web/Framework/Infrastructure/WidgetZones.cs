// Stand-in for nopCommerce 4.90 (served by no package registry): widget zone names.
namespace Nop.Web.Framework.Infrastructure;

public static class PublicWidgetZones
{
    public static string HomepageTop => "home_page_top";
    public static string HomepageBottom => "home_page_bottom";
    public static string ContentAfter => "content_after";
    public static string SitemapAfter => "sitemap_after";
}

public static class AdminWidgetZones
{
    public static string ProductDetailsBlock => "admin_product_details_block";
    public static string CategoryDetailsBlock => "admin_category_details_block";
    public static string ManufacturerDetailsBlock => "admin_manufacturer_details_block";
    public static string CustomerDetailsBlock => "admin_customer_details_block";
}
