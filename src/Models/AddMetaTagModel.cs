/*
 * Carries an entity group, its id and the chosen meta tag ids, along with the inherited search
 * paging fields.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    public record AddMetaTagModel : BaseSearchModel
    {
        public string EntityGroup { get; set; }

        public int EntityId { get; set; }

        public int[] SelectedMetaTagIds { get; set; }
    }
}
