/*
 * Constants shared by the admin controller and the view component. View paths are built as a
 * folder prefix plus a view name plus ".cshtml". The entity group strings tag product, category
 * and manufacturer mappings, the locale keys feed admin notifications, and the MIME type labels
 * the log file download.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// View paths, entity groups, locale keys and mime types of the plugin
    /// </summary>
    public static class ZENDATRAKeyNames
    {
        public const string ADDON_PATH_PLUGIN_VIEW = "~/Plugins/Misc.MetaTagManager/Views/";
        public const string ADDON_PATH_VIEW_COMPONENT = "~/Plugins/Misc.MetaTagManager/Views/Components/";
        public const string ADDON_PATH_VIEW_RAZOR = ".cshtml";
        public const string ADDON_VIEW_SETTINGS = "Configure";
        public const string ADDON_VIEW_COMPONENT_METATAGMANAGER = "MetaTagManager";

        /// <summary>
        /// These must stay lowercase, because the controller lowercases the incoming entityGroup
        /// before matching it against these values in its switch statements.
        /// </summary>
        public const string ADDON_CONDITION_ENTITY_GROUP_PRODUCT = "product";
        public const string ADDON_CONDITION_ENTITY_GROUP_CATEGORY = "category";
        public const string ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER = "manufacturer";

        public const string ADDON_LOCALE_KEY_EXPIRED = "Plugins.ZENDATRA.MetaTagManager.FatalError.DemoVersionExpired";
        public const string ADDON_LOCALE_KEY_NOT_REGISTED = "Plugins.ZENDATRA.MetaTagManager.FatalError.NeedRegistration";
        public const string ADDON_LOCALE_KEY_NOTALLOWED_NOPHTMLHELPER = "Plugins.ZENDATRA.MetaTagManager.FatalError.NotAllowedNopHtmlHelper";
        public const string ADDON_LOCALE_KEY_SETTING_UPDATED = "Plugins.ZENDATRA.MetaTagManager.SettingsUpdated";

        public const string ADDON_MIME_TYPE_ZIP = "application/zip";
    }
}
