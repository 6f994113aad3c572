/*
 * Links one meta tag to one category by their integer ids.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public class MetaTagCategory : BaseEntity
    {
        public int MetaTagId { get; set; }
        public int CategoryId { get; set; }
    }
}
