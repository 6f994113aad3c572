/*
 * Paged list of MetaTagModel rows that adds nothing to its base.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

public record MetaTagListModel : BasePagedListModel<MetaTagModel>
{
}
