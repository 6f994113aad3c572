using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a model tab content
    /// </summary>
    public partial record TabContentModel : BaseNopModel
    {
        #region Properties

        /// <summary>
        /// Get or set the entity group name
        /// </summary>
        public string EntityGroup { get; set; }

        /// <summary>
        /// Get or sets the entity id
        /// </summary>
        public int EntityId { get; set; }

        /// <summary>
        /// Get or sets the html form id
        /// </summary> 
        public string FormId { get; set; }
        #endregion
    }
}
