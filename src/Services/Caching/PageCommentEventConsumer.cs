/*
 * Whenever a CMSPageComment changes, removes the cached comment models of its page, under the
 * comment key prefix formatted with the comment's PageId.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Services.Caching;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Services.Caching;

    public class PageCommentEventConsumer : CacheEventConsumer<CMSPageComment>
    {
        protected override async Task ClearCacheAsync(CMSPageComment entity)
        {
            await RemoveByPrefixAsync(string.Format(ModelCacheEventConsumer.PageCommentModelKey, entity.PageId));
        }
    } 
