/*
 * Links a manufacturer to a meta tag by the ids of both, and carries the manufacturer's name and
 * published flag. The two display names use Admin.Catalog.Manufacturers keys that
 * InstallLocaleResources supplies.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagManufacturer model
    /// </summary>
    public record MetaTagManufacturerModel : BaseNopEntityModel
    {
        #region Properties

        public int ManufacturerId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Manufacturers.Fields.Name")]
        public string Manufacturer { get; set; }

        public int MetaTagId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Manufacturers.Fields.Published")]
        public bool Published { get; set; }

        #endregion
    }
}
