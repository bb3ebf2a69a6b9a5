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
            if (entity == null) await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageByKeyModelKey, entity.Id));

            if (entity == null) await RemoveByPrefixAsync(WidgetModelDefaults.WidgetPrefixCacheKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByTopicModelKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesSitemapModelKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesTopMenuModelKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesFooterModelKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByCategoryModelKey);
            if (entity == null) await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByManufacturerModelKey);
        }
    } 
