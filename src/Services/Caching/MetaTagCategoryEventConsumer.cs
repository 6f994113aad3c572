/*
 * When an insert, update or delete event arrives for any MetaTagCategory, removes every cache
 * entry keyed under the meta tag category prefix, whichever record changed.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Services.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services.Caching
{
    public class MetaTagCategoryEventConsumer : CacheEventConsumer<MetaTagCategory>
    {
        protected override async Task ClearCacheAsync(MetaTagCategory entity)
        {
            await RemoveByPrefixAsync(MetaTagManagerDefaults.MetaTagCategoryPrefixCacheKey);
        }
    }
}
