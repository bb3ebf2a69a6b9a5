    /*
     * Invalidates page caches whenever a CMSPage changes. Entries whose key is formatted with this
     * page's Id are removed first. Then whole prefixes are cleared: widget models and the page
     * lists by topic, sitemap, top menu, footer, category and manufacturer. These lists are
     * cleared in full because their keys carry no page Id.
     */
    using MelveVo.Plugin.Misc.CMSManager.Domain;
    using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
    using Nop.Core.Configuration;
    using Nop.Core.Events;
    using Nop.Services.Caching;
    using Nop.Services.Configuration;
    using Nop.Web.Framework.Models.Cms;

    namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageEventConsumer : CacheEventConsumer<CMSPage>
    {
        protected override async Task ClearCacheAsync(CMSPage entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageByKeyModelKey, entity.Id));

            // The widget prefix is the nopCommerce-wide one, so cached widget models of the whole
            // store are dropped, not only this plugin's.
            await RemoveByPrefixAsync(WidgetModelDefaults.WidgetPrefixCacheKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByTopicModelKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesSitemapModelKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesTopMenuModelKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesFooterModelKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByCategoryModelKey);
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByManufacturerModelKey);
        }
    } 
