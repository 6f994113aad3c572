/*
 * When a MetaTagProduct is inserted, updated or deleted, removes every cache entry whose key
 * begins with the meta tag product prefix, whichever record changed.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Services.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services.Caching
{
    public class MetaTagProductEventConsumer : CacheEventConsumer<MetaTagProduct>
    {
        protected override async Task ClearCacheAsync(MetaTagProduct entity)
        {
            await RemoveByPrefixAsync(MetaTagManagerDefaults.MetaTagProductPrefixCacheKey);
        }
    }
}
