using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagManufacturer search model
    /// </summary>
    public record MetaTagManufacturerSearchModel : BaseSearchModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the meta tag identifier
        /// </summary>
        public int MetaTagId { get; set; }
        #endregion
    }
}
