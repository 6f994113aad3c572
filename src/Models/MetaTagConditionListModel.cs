using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagCondition list model
    /// </summary>
    public record MetaTagConditionListModel : BasePagedListModel<MetaTagConditionModel>
    {
    }
}
