/*
 * Central list of cache key templates and prefix strings for the plugin's cached models. Each key
 * property builds a fresh CacheKey on every access, and its numbered placeholders are filled by
 * format arguments when the key is used. The prefix constants match the start of those templates,
 * so a whole group can be removed at once. The alias constants reuse the same prefixes under other
 * names, so several names clear identical sets.
 */
using Nop.Core.Caching;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;

namespace MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;

public class ModelCacheEventConsumer
{
    #region Constants

    public static CacheKey THEMES_PATH_CacheKey => new CacheKey("MelveVo.CMSManager.THEMES_PATH.{0}.{1}");

    /// <summary>
    /// This template does not begin with "MelveVo.CMSManager.", so removing entries by the general
    /// plugin prefix leaves it in place.
    /// </summary>
    public static CacheKey PageTemplatesAllCacheKey => new CacheKey("CMSManager.pagetemplate.all");

    #region Page

    /// <summary>
    /// This is the broadest prefix: every template here except the page-template list starts with
    /// it, so clearing by it empties nearly all plugin caches.
    /// </summary>
    public const string CMSManager_Pattern_PrefixCacheKey = "MelveVo.CMSManager.";

    public static CacheKey PageDefaultPictureModelKey => new CacheKey("MelveVo.CMSManager.Page.{0}.default-picture.{1}.{2}.{3}.{4}");

    public static CacheKey PageProductIdsKey => new CacheKey("MelveVo.CMSManager.Page.{0}.product-ids");

    public static CacheKey PageCategoryIdsKey => new CacheKey("MelveVo.CMSManager.Page.{0}.category-ids");

    public static CacheKey PageManufacturerIdsKey => new CacheKey("MelveVo.CMSManager.Page.{0}.manufacturer-ids");

    public static CacheKey PageDefaultGroupPageKey => new CacheKey("MelveVo.CMSManager.Page.{0}.default-group.{1}.{2}");
    /// <summary>
    /// This prefix holds a placeholder and must be formatted before use. With 5 it becomes
    /// "MelveVo.CMSManager.Page.5.", which covers the picture, id-list and default-group keys built
    /// with that same first argument.
    /// </summary>
    public const string CMSManager_Page_Pattern_PrefixCacheKey = "MelveVo.CMSManager.Page.{0}.";

    #endregion

    #region Breadcrumb
    public const string Breadcrumb_Pattern_PrefixCacheKey = "MelveVo.CMSManager.Breadcrumb.";

    public static CacheKey PageBreadcrumbModelKey => new CacheKey("MelveVo.CMSManager.Breadcrumb.{0}.{1}.{2}.{3}");

    /// <summary>
    /// This key has no prefix of its own here; only the general plugin prefix removes it.
    /// </summary>
    public static CacheKey ParentGroupedPagesKey => new CacheKey("MelveVo.CMSManager.ParentGroupedPages.{0}.{1}.{2}");

    #endregion

    #region Product

    public const string ProductPage_Pattern_PrefixCacheKey = "MelveVo.CMSManager.Product.";

    public static CacheKey ProductPageModelKey => new CacheKey("MelveVo.CMSManager.Product.{0}.{1}.{2}.{3}");

    #endregion

    #region HomePage

    public const string HomePage_Pattern_PrefixCacheKey = "MelveVo.CMSManager.HomePage.";

    public static CacheKey HomePageModelKey => new CacheKey("MelveVo.CMSManager.HomePage.{0}.{1}.{2}.{3}.{4}");

    #endregion

    #region Sitemap

    public const string Sitemap_Pattern_PrefixCacheKey = "MelveVo.CMSManager.Sitemap.";

    public static CacheKey SitemapPagesKey => new CacheKey("MelveVo.CMSManager.Sitemap.Page.{0}.{1}.{2}");
    #endregion

    #region Widget

    public const string CMSManager_Widget_Pattern_PrefixCacheKey = "MelveVo.CMSManager.Widget.";

    public static CacheKey WidgetStoreKey => new CacheKey("MelveVo.CMSManager.Widget.Store.{0}");
    #endregion

    #region Tag

    /// <summary>
    /// Like the parent-grouped key, this key can be removed only by the general plugin prefix.
    /// </summary>
    public static CacheKey PageTagStoreKey => new CacheKey("MelveVo.CMSManager.PageTag.Store.{0}.{1}");

    #endregion
    #region Category

    public const string PagePath_Pattern_PrefixCacheKey = "MelveVo.CMSManager.PagePath.";
    public const string CategoryTree_Pattern_PrefixCacheKey = "MelveVo.CMSManager.CategoryTree.";

    public static CacheKey CategoryTreeKey => new CacheKey("MelveVo.CMSManager.CategoryTree.{0}.{1}.{2}.{3}");

    public static CacheKey PagePathKey => new CacheKey("MelveVo.CMSManager.PagePath.{0}.{1}.{2}.{3}");
    #endregion

    #region Prefixes cleared by Services/Caching consumers

    /// <summary>
    /// Several aliases share one prefix. For example, PagesByProductModelKey,
    /// PagesByManufacturerModelKey, PagesAllCategoriesModelKey and PageAllManufacturersModelKey all
    /// equal the Product prefix, so clearing by any one of them removes every product-page model.
    /// </summary>
    public const string PageByKeyModelKey = CMSManager_Pattern_PrefixCacheKey;
    public const string PagesByTopicModelKey = HomePage_Pattern_PrefixCacheKey;
    public const string PagesSitemapModelKey = Sitemap_Pattern_PrefixCacheKey;
    public const string PagesTopMenuModelKey = PagePath_Pattern_PrefixCacheKey;
    public const string PagesFooterModelKey = Breadcrumb_Pattern_PrefixCacheKey;
    public const string PagesByCategoryModelKey = CategoryTree_Pattern_PrefixCacheKey;
    public const string PagesByManufacturerModelKey = ProductPage_Pattern_PrefixCacheKey;
    /// <summary>
    /// These aliases equal the page prefix with its placeholder still in place, so they need the
    /// same formatting as that prefix.
    /// </summary>
    public const string PagesBlockProductModelKey = CMSManager_Page_Pattern_PrefixCacheKey;
    public const string PagesByProductModelKey = ProductPage_Pattern_PrefixCacheKey;
    public const string PagesBlockCategoryModelKey = CMSManager_Page_Pattern_PrefixCacheKey;
    public const string PagesAllCategoriesModelKey = ProductPage_Pattern_PrefixCacheKey;
    public const string PageManufacturerModelKey = CMSManager_Page_Pattern_PrefixCacheKey;
    public const string PageAllManufacturersModelKey = ProductPage_Pattern_PrefixCacheKey;
    public const string PageCommentModelKey = CMSManager_Page_Pattern_PrefixCacheKey;
    public const string PageGroupModelKey = CMSManager_Pattern_PrefixCacheKey;

    #endregion
    #endregion
}
