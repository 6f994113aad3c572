using MelveVo.Plugin.Misc.MetaTagManager.Domain;

namespace MelveVo.Plugin.Misc.MetaTagManager.Controllers
{
}
