/*
 * Links one meta tag to one product by their integer ids.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public class MetaTagProduct : BaseEntity
    {
        public int MetaTagId { get; set; }
        public int ProductId { get; set; }
    }
}
