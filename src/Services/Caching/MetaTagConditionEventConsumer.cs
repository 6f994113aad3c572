/*
 * When a MetaTagCondition is inserted, updated or deleted, clears all cached entries whose keys
 * begin with the condition prefix, without regard to which condition changed.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Services.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services.Caching
{
    public class MetaTagConditionEventConsumer : CacheEventConsumer<MetaTagCondition>
    {
        protected override async Task ClearCacheAsync(MetaTagCondition entity)
        {
            await RemoveByPrefixAsync(MetaTagManagerDefaults.MetaTagConditionPrefixCacheKey);
        }
    }
}
