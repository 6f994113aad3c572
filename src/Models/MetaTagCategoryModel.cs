/*
 * Holds one category and meta tag pairing for admin grids: a category id and its display name, a
 * meta tag id and a published flag, with Id inherited from the base entity model.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagCategory model
    /// </summary>
    public record MetaTagCategoryModel : BaseNopEntityModel
    {
        #region Ctor

        public MetaTagCategoryModel()
        {
        }

        #endregion

        #region Properties

        public int CategoryId { get; set; }

        /// <summary>
        /// The label comes from the core category name resource, so this column matches the
        /// catalog's own heading.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Categories.Fields.Name")]
        public string Category { get; set; }

        public int MetaTagId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Categories.Fields.Published")]
        public bool Published { get; set; }

        #endregion
    }
}
