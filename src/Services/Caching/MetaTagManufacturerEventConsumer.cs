/*
 * When an insert, update or delete event arrives for a MetaTagManufacturer, clears all cache
 * entries sharing the manufacturer prefix, so later reads rebuild them from stored data.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Services.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services.Caching
{
    public class MetaTagManufacturerEventConsumer : CacheEventConsumer<MetaTagManufacturer>
    {
        protected override async Task ClearCacheAsync(MetaTagManufacturer entity)
        {
            await RemoveByPrefixAsync(MetaTagManagerDefaults.MetaTagManufacturerPrefixCacheKey);
        }
    }
}
