/*
 * Holds the plugin's resource keys and their English texts in one static dictionary, and writes
 * them to or removes them from nopCommerce's localization tables. Each method resolves
 * ILocalizationService from EngineContext.Current when it is called, so it can run only after the
 * engine's service provider is set. InstallAsync adds or updates every entry. UpdateAsync adds
 * only the entries whose key has no text in the current language, and keeps texts an admin has
 * changed. UnInstallAsync deletes every key. All three read the same dictionary, so a key added to
 * it reaches new installs, updated installs and uninstalls alike.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// The plugin's locale resources: the English text of every resource key that its code and views use
    /// </summary>
    public static class InstallLocaleResources
    {
        #region Resources

        /// <summary>
        /// Entries are set through the indexer, so a key written twice keeps its last text and
        /// raises no error. Some keys lack the plugin's prefixes, such as
        /// Plugins.Common.Configuration and the Admin.Catalog ones; install writes them and
        /// uninstall deletes them like the rest. The {0} in the NotAllowedNopHtmlHelper text is a
        /// format item, so that text needs one argument when it is formatted.
        /// </summary>
        private static readonly Dictionary<string, string> _resources = new()
        {
            ["Plugin.ZENDATRA.MetaTagManager.Admin"] = "Meta Tag Manager",
            ["Plugins.Common.Configuration"] = "Configuration",
            ["Plugins.ZENDATRAMetaTagManager.Administration.ManageMetaTags"] = "Manage meta tags",
            ["Plugins.ZENDATRA.MetaTagManager.FatalError.DemoVersionExpired"] = "The registration has expired. Enter a new serial number on the plugin's configuration page.",
            ["Plugins.ZENDATRA.MetaTagManager.FatalError.NeedRegistration"] = "is not registered. Enter the serial number on the plugin's configuration page.",
            ["Plugins.ZENDATRA.MetaTagManager.FatalError.NotAllowedNopHtmlHelper"] = "The meta tags are not shown: INopHtmlHelper is implemented by {0}, not by the plugin's MetaTagNopHtmlHelper.",
            ["Plugins.ZENDATRA.MetaTagManager.SettingsUpdated"] = "The settings have been updated.",
            ["Plugins.ZENDATRA.MetaTagManager.MetaTag.Fields.AreaController.Required"] = "A Custom meta tag needs a controller name.",
            ["Plugins.ZENDATRA.MetaTagManager.MetaTag.Fields.AreaAction.Required"] = "A Custom meta tag needs an action name.",
            ["Admin.MetaTagManager.SearchMetaTagTypeList.Select"] = "All",
            ["Admin.MetaTagManager.MetaTags.Fields.NoStore"] = "All stores",
            ["Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.Enabled"] = "Enabled",
            ["Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.showDebugInfo"] = "Write the debug log",
            ["Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.StoreUrl"] = "Store URL",
            ["Admin.MelveVo.MetaTagManager.MetaTagManagerSettings.SerialNumber"] = "Serial number",
            ["Admin.MelveVo.MetaTagManager.List.SearchStore"] = "Store",
            ["Admin.MelveVo.MetaTagManager.List.SearchMetaTagType"] = "Meta tag type",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTagType"] = "Meta tag type",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.Enabled"] = "Enabled",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.Priority"] = "Priority",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.ForSecondPages"] = "For second pages",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTitle"] = "Meta title",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaKeywords"] = "Meta keywords",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaDescription"] = "Meta description",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.AdminComment"] = "Admin comment",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.ControllerName"] = "Controller",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.ActionName"] = "Action",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.AllowedTokens"] = "Allowed tokens",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Fields.LimitedToStores"] = "Limited to stores",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Added"] = "The new meta tag has been added.",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Updated"] = "The meta tag has been updated.",
            ["Admin.MelveVo.MetaTagManager.MetaTag.Deleted"] = "The meta tag has been deleted.",
            ["Admin.MelveVo.MetaTagManager.Products.Fields.Product"] = "Product",
            ["Admin.MelveVo.MetaTagManager.Products.Fields.Published"] = "Published",
            ["Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionType"] = "Condition type",
            ["Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionProperty"] = "Property",
            ["Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionOperator"] = "Operator",
            ["Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionValueId"] = "Value",
            ["Admin.Catalog.Categories.Fields.Name"] = "Category",
            ["Admin.Catalog.Categories.Fields.Published"] = "Published",
            ["Admin.Catalog.Manufacturers.Fields.Name"] = "Manufacturer",
            ["Admin.Catalog.Manufacturers.Fields.Published"] = "Published",
        };

        #endregion

        #region Methods

        /// <summary>
        /// Adds the plugin's resources in every language
        /// </summary>
        public static async Task InstallAsync()
        {
            // No language is given, so the localization service writes each entry for every
            // language, and a German store shows these English texts until they are translated.
            // Texts already stored under these keys are replaced.
            await EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateLocaleResourceAsync(_resources);
        }

        /// <summary>
        /// Adds the resources that are missing
        /// </summary>
        public static async Task UpdateAsync()
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            var missing = new Dictionary<string, string>();
            // GetResourceAsync looks in the current working language and returns the key itself
            // when it finds no text, and that is the test for a missing entry. For example, if the
            // Priority key is stored as Priorität, the lookup gives Priorität and the entry is
            // skipped; if nothing is stored, the lookup gives the key and the entry is added. A
            // stored text that equals its own key also counts as missing.
            foreach (var resource in _resources)
                if (await localizationService.GetResourceAsync(resource.Key) == resource.Key)
                    missing.Add(resource.Key, resource.Value);

            // Missing entries are written for every language, as in InstallAsync. When nothing is
            // missing, no write happens.
            if (missing.Count > 0)
                await localizationService.AddOrUpdateLocaleResourceAsync(missing);
        }

        /// <summary>
        /// Removes the resources that InstallAsync added
        /// </summary>
        /// <param name="name">Name of the plugin whose resources are removed</param>
        public static async Task UnInstallAsync(string name)
        {
            // Deletes the keys in every language, including translated or edited texts, so lookups
            // of these keys return the key itself until InstallAsync runs again.
            await EngineContext.Current.Resolve<ILocalizationService>().DeleteLocaleResourcesAsync(_resources.Keys.ToList());
        }

        #endregion
    }
}
