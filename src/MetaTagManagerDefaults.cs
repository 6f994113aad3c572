using MelveVo.Plugin.Misc.MetaTagManager.Infrastructure.Cache;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// Cache key prefixes of the plugin's entities; each is the prefix of the cached page results too,
    /// so that removing by any of them clears what the storefront head shows
    /// </summary>
    public static class MetaTagManagerDefaults
    {
        public const string MetaTagPrefixCacheKey = ModelCacheEventConsumer.MetaTag_Pattern_PrefixCacheKey;
        public const string MetaTagProductPrefixCacheKey = ModelCacheEventConsumer.MetaTag_Pattern_PrefixCacheKey;
        public const string MetaTagCategoryPrefixCacheKey = ModelCacheEventConsumer.MetaTag_Pattern_PrefixCacheKey;
        public const string MetaTagManufacturerPrefixCacheKey = ModelCacheEventConsumer.MetaTag_Pattern_PrefixCacheKey;
        public const string MetaTagConditionPrefixCacheKey = ModelCacheEventConsumer.MetaTag_Pattern_PrefixCacheKey;
    }
}
