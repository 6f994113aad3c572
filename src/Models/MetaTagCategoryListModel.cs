using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagCategory list model
    /// </summary>
    public record MetaTagCategoryListModel : BasePagedListModel<MetaTagCategoryModel>
    {
    }
}
