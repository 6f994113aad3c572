using MelveVo.Plugin.Misc.MetaTagManager.Domain;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
    /// <summary>
    /// Meta tag token provider
    /// </summary>
    public interface IMetaTagTokenProvider
    {
        /// <summary>
        /// Replace meta tag tokens
        /// </summary>
        Task<string> ReplaceTokensAsync(MetaTagType metaTagType, string value, int id, string strid, int languageId);

        /// <summary>
        /// Gets the tokens allowed for a meta tag type
        /// </summary>
        IEnumerable<string> GetMetaTagTokens(MetaTagType metaTagType);
    }
}
