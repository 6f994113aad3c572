/*
 * Defines the cache keys for the meta tag manager, each built fresh from a shared prefix on every
 * access. The `{0}`-style placeholders are filled with arguments when a key is used. Every key
 * except the theme path also passes a wildcard prefix pattern, so those keys can be cleared
 * together.
 */
using Nop.Core.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Infrastructure.Cache
{
    public class ModelCacheEventConsumer
    {
        /// <summary>
        /// Each key below adds another dot after this prefix, so the theme key becomes
        /// "MelveVo.MetaTagManager..theme.path".
        /// </summary>
        public const string MetaTag_Pattern_PrefixCacheKey = "MelveVo.MetaTagManager.";

		/// <summary>
		/// Takes no prefix pattern, so it is not grouped with the wildcard that the other keys
		/// share.
		/// </summary>
		public static CacheKey THEMES_PATH_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.theme.path");
		public static CacheKey MetaTag_Categories_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.category.id.{{0}}", $"{MetaTag_Pattern_PrefixCacheKey}*");
		/// <summary>
		/// Takes six arguments, all of which become part of the page key.
		/// </summary>
		public static CacheKey MetaTag_Page_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.page.requesttype.{{0}}.{{1}}.{{2}}.{{3}}.{{4}}.{{5}}", $"{MetaTag_Pattern_PrefixCacheKey}*");
		public static CacheKey MetaTag_Manufacturers_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.manufacturer.id.{{0}}", $"{MetaTag_Pattern_PrefixCacheKey}*");
		public static CacheKey MetaTag_Products_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.product.id.{{0}}", $"{MetaTag_Pattern_PrefixCacheKey}*");
		public static CacheKey MetaTag_Conditions_CacheKey => new CacheKey($"{MetaTag_Pattern_PrefixCacheKey}.condition.id.{{0}}", $"{MetaTag_Pattern_PrefixCacheKey}*");
	}
}
