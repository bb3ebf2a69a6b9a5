/*
 * Clears cached models when a CMSPageManufacturer changes. It removes the per-page manufacturer
 * entries, using the key pattern formatted with the entity's PageId, and then every entry under
 * the all-manufacturers prefix.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Services.Caching;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageManufacturerEventConsumer : CacheEventConsumer<CMSPageManufacturer>
    {
        protected override async Task ClearCacheAsync(CMSPageManufacturer entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageManufacturerModelKey, entity.PageId));
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PageAllManufacturersModelKey);
        }
    } 
