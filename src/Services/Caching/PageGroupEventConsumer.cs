/*
 * Clears cached page-group models when a CMSPageGroup changes. The same key pattern is formatted
 * twice, once with PageId and once with GroupId, so entries keyed by either side of the link are
 * removed.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Services.Caching;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageGroupEventConsumer : CacheEventConsumer<CMSPageGroup>
    {
        protected override async Task ClearCacheAsync(CMSPageGroup entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageGroupModelKey, entity.PageId));
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageGroupModelKey, entity.GroupId));
        }
    } 
