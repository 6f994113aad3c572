/*
 * Holds the plugin's settings form values: an enabled switch, a debug-info toggle, a store URL and
 * a serial number, each with a localized label. It also carries the active store scope and the
 * IsRegisted flag.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    public record MetaTagManagerSettingsModel : BaseNopModel, ISettingsModel
    {
        public int ActiveStoreScopeConfiguration { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.Enabled")]
        public bool Enabled { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.showDebugInfo")]
        public bool showDebugInfo { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.StoreUrl")]
        public string StoreUrl { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Unlike the fields above, it has no resource display name, so it gets no localized label.
        /// </summary>
        public bool IsRegisted { get; set; }
    }
}
