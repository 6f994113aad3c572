/*
 * Links one meta tag to one manufacturer by their integer ids.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public class MetaTagManufacturer : BaseEntity
    {
        public int MetaTagId { get; set; }
        public int ManufacturerId { get; set; }
    }
}
