/*
 * Search filter for conditions, scoped to one meta tag by id.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    public record MetaTagConditionSearchModel : BaseSearchModel
    {
        public int MetaTagId { get; set; }
    }
}
