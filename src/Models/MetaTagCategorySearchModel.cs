using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagCategory search model
    /// </summary>
    public record MetaTagCategorySearchModel : BaseSearchModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the meta tag identifier
        /// </summary>
        public int MetaTagId { get; set; }
        #endregion
    }
}
