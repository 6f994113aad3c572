using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;
public partial record MetaTagProductListModel : BasePagedListModel<MetaTagProductModel>
{
}
