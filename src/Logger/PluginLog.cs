namespace MelveVo.Plugin.Misc.MetaTagManager.Logger
{
    /// <summary>
    /// Names and dates of the plugin that its log and its licence check use
    /// </summary>
    public static class PluginLog
    {
        /// <summary>The plugin's system name, as in plugin.json</summary>
        public const string SystemName = "ZENDATRA.MetaTagManager";

        /// <summary>Constants of the licence check</summary>
        public const string SystemName2 = "MetaTagManager";
        public const string SystemName2All = "MetaTagManagerAll";

        /// <summary>The setting key under which Configure saves the serial</summary>
        public const string SystemName3 = nameof(MetaTagManagerSettings) + "." + nameof(MetaTagManagerSettings.SerialNumber);

        /// <summary>Release date of the nopCommerce version that the plugin is built for</summary>
        public static readonly DateTime NopCommerceReleaseDate = new(2022, 12, 20);
    }
}
