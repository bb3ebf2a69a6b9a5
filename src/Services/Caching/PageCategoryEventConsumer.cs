/*
 * Clears cached models when a CMSPageCategory is inserted, updated or deleted. It removes the
 * per-page category entries, using the key pattern formatted with the entity's PageId, and then
 * every entry under the all-categories prefix.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Services.Caching;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageCategoryEventConsumer : CacheEventConsumer<CMSPageCategory>
    {
        protected override async Task ClearCacheAsync(CMSPageCategory entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PagesBlockCategoryModelKey, entity.PageId));
            await RemoveByPrefixAsync(ModelCacheEventConsumer.PagesAllCategoriesModelKey);
        }
    } 
