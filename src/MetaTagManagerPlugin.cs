/*
 * Registers the plugin with nopCommerce as a misc, admin-menu and widget plugin. It supplies the
 * configuration URL, places one view component in three admin detail zones, and adds its admin
 * menu entries. It also keeps stored state in step across install, uninstall and update: its
 * settings object, its entry in the active widget list and its locale resources. Apart from
 * _webHelper, each service is resolved from EngineContext inside the method that uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Components;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Menu;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// MetaTagManager plugin
    /// </summary>
    public class MetaTagManagerPlugin : BasePlugin, IMiscPlugin, IAdminMenuPlugin, IWidgetPlugin
    {

        #region Fields        
        /// <summary>
        /// Used only to build the absolute configuration page URL from the current store location.
        /// </summary>
        private readonly IWebHelper _webHelper;
        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="webHelper">Webhelper</param>
        public MetaTagManagerPlugin(IWebHelper webHelper)
        {
            _webHelper = webHelper;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            // The store location and the route are joined with no separator, so the result relies
            // on the store location ending in a slash.
            return $"{_webHelper.GetStoreLocation()}Admin/ZENDATRAMetaTagManager/Configure";
        }

        /// <summary>
        /// Gets widget zones where this widget should be rendered
        /// </summary>
        /// <returns>Widget zones</returns>
        public Task<IList<string>> GetWidgetZonesAsync()
        {
            // A new list of the same three admin zones is built on every call, so the widget
            // appears only on the admin product, category and manufacturer edit pages.
            return Task.FromResult<IList<string>>(new List<string>
            {
                AdminWidgetZones.ProductDetailsBlock, AdminWidgetZones.CategoryDetailsBlock, AdminWidgetZones.ManufacturerDetailsBlock
            });
        }

        /// <summary>
        /// Gets a type of a view component for displaying widget
        /// </summary>
        /// <param name="widgetZone">Name of the widget zone</param>
        /// <returns>View component type</returns>
        public Type GetWidgetViewComponent(string widgetZone)
        {
            // The zone argument is not consulted; every zone gets the same component type.
            return typeof(MetaTagManagerViewComponent);
        }

        /// <summary>
        /// Gets a value that indicates whether to hide this plugin in the widget list on the plugin management page
        /// </summary>
        public bool HideInWidgetList => true;


        /// <summary>
        /// Used to manage admin menu
        /// </summary>
        /// <param name="rootNode">Root node</param>
        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            // The permission check comes first, so users without ManageSettings get no menu nodes
            // at all.
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return;

            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            // The entry goes under an existing node whose SystemName is "Plugins" when there is
            // one; otherwise the group node below is created at the root.
            var companyNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == "Plugins");

            if (companyNode is null)
            {
                //add the possibility to add to the root menu
                companyNode = new SiteMapNode()
                {
                    Title = "MelveVo Plugins",
                    ControllerName = "",
                    ActionName = "",
                    Visible = true,
                    RouteValues = new RouteValueDictionary() { { "area", null } },
                    SystemName = "MelveVo Plugins",
                    IconClass = "fa fa-cog",
                };
                // The new group is attached to the root before the plugin node is added to it, so
                // the following steps work the same whichever parent was found.
                rootNode.ChildNodes.Add(companyNode);
            }

            // This node has no URL and only acts as the parent of the configuration and list
            // entries added below.
            var pluginNode = new SiteMapNode()
            {
                Title = await localizationService.GetResourceAsync("Plugin.ZENDATRA.MetaTagManager.Admin"),
                ControllerName = "",
                ActionName = "",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "ZENDATRA MetaTagManager",
                IconClass = "fa fa-dot-circle-o",
            };

            // After adding, the siblings are replaced by a copy sorted by title, so this node's
            // place depends on the localized text of its title.
            companyNode.ChildNodes.Add(pluginNode);

            //sort the nodes by title
            companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();

            //configure
            var configureNode = new SiteMapNode()
            {
                Title = await localizationService.GetResourceAsync("Plugins.Common.Configuration"),
                ControllerName = "",
                ActionName = "",
                Url = "/Admin/ZENDATRAMetaTagManager/Configure",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "ZENDATRA MetaTagManager configure",
                IconClass = "far fa-dot-circle",
            };
            // Unlike GetConfigurationPageUrl, this menu URL is a fixed relative path with no store
            // location prefix.
            pluginNode.ChildNodes.Add(configureNode);

            //meta tags management
            var metaTagManagementNode = new SiteMapNode()
            {
                Title = await localizationService.GetResourceAsync("Plugins.ZENDATRAMetaTagManager.Administration.ManageMetaTags"),
                ControllerName = "",
                ActionName = "",
                Url = "/Admin/ZENDATRAMetaTagManager/List",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "ZENDATRA MetaTags management",
                IconClass = "far fa-dot-circle",
            };
            // Second child entry, pointing to the meta tag list page.
            pluginNode.ChildNodes.Add(metaTagManagementNode);
        }

        /// <summary>
        /// Install the plugin
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public override async Task InstallAsync()
        {
            //settings
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            // Version is written as 112, the same value UpdateAsync compares against, so a fresh
            // install does not trigger the update branch. Enabled is not set and keeps its default
            // of false.
            var settings = new MetaTagManagerSettings
            {
                SerialNumber = string.Empty,
                showDebugInfo = false,
                Version = 112,
            };
            // Settings are stored before the widget is activated and before the locale resources
            // are installed.
            await settingService.SaveSettingAsync(settings);

            //plugin visibility
            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
            // The Contains check keeps a reinstall from adding a duplicate name, and
            // WidgetSettings is saved only when it actually changed.
            if (!widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Add(PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }


            //locales
            await InstallLocaleResources.InstallAsync();

            // The base install runs last, after all the plugin's own data is in place.
            await base.InstallAsync();
        }

        /// <summary>
        /// Uninstall the plugin
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public override async Task UninstallAsync()
        {
            //locales
            await InstallLocaleResources.UnInstallAsync(PluginLog.SystemName);

            //settings
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            // Removes every stored setting of the MetaTagManagerSettings class.
            await settingService.DeleteSettingAsync<MetaTagManagerSettings>();

            //plugin visibility
            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
            // Mirrors the install step: the name is removed and WidgetSettings saved only if the
            // name is present.
            if (widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Remove(PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }

            // The base uninstall runs after the plugin's own data has been removed.
            await base.UninstallAsync();
        }

        /// <summary>
        /// Updates the plugin
        /// </summary>
        /// <param name="currentVersion">Current version of the plugin</param>
        /// <param name="targetVersion">New version of the plugin</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public override async Task UpdateAsync(string currentVersion, string targetVersion)
        {
            #region Migrations Scripts
            // Settings resolved from the container hold the stored values, including the version
            // written at install or by an earlier update.
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var settings = EngineContext.Current.Resolve<MetaTagManagerSettings>();


            // For example, a stored Version of 111 is raised to 112, its locales are updated and
            // the new version is saved. A stored Version of 112 or higher does nothing.
            int actualVersion = 112;
            if(settings.Version < actualVersion)
            {
                settings.Version = actualVersion;
                // Locale resources are updated before the new version is saved. If this call
                // throws, the old version stays stored, so the next update runs this branch again.
                await InstallLocaleResources.UpdateAsync();
                await settingService.SaveSettingAsync(settings);
                
            }
            #endregion
        }


        #endregion
    }
}
