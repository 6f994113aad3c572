/*
 * When a MetaTag is inserted, updated or deleted, drops every cache entry whose key starts with
 * the meta tag prefix.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Services.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services.Caching
{
    public class MetaTagEventConsumer : CacheEventConsumer<MetaTag>
    {
        protected override async Task ClearCacheAsync(MetaTag entity)
        {
            await RemoveByPrefixAsync(MetaTagManagerDefaults.MetaTagPrefixCacheKey);
        }
    }
}
