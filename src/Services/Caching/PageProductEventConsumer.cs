/*
 * Clears cached models when a CMSPageProduct changes. It removes the page's product-block entries,
 * using the key pattern formatted with PageId, and then every entry under the pages-by-product
 * prefix.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Services.Caching;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageProductEventConsumer : CacheEventConsumer<CMSPageProduct>
    {
        protected override async Task ClearCacheAsync(CMSPageProduct entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PagesBlockProductModelKey, entity.PageId));
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesByProductModelKey);
        }
    } 
