/*
 * Runs at application start to bring an installed plugin's database and settings up to version
 * 112. When the stored version is lower, it records the new version, runs the installation script
 * update for that version and saves the settings. Later starts then find 112 and do nothing.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Data;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Logging;
using System;
using Nop.Core;
using Nop.Core.Plugins;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// Represents a startup task that updates the plugin settings and database script
    /// </summary>
    public class UpdateStartUpTask : IStartupTask
    {
        /// <summary>
        /// Execute task
        /// </summary>
        public void Execute()
        {
            var pluginDescriptor = EngineContext.Current.Resolve<IPluginFinder>().GetPluginDescriptorBySystemName(PluginLog.SystemName, LoadPluginsMode.InstalledOnly);
            // A plugin that is missing or not installed gets no update.
            if (pluginDescriptor == null || !(pluginDescriptor.Installed))
            {
                return;
            }

            var settings = EngineContext.Current.Resolve<MetaTagManagerSettings>();
            // A stored version of 110 triggers the update once, while 112 or above skips it.
            if (settings.Version < 112)
            {
                var settingService = EngineContext.Current.Resolve<ISettingService>();
                var context = EngineContext.Current.Resolve<MetaTagManagerObjectContext>();
                // The version is set before the script call, so the script update receives 112.
                settings.Version = 112;
                context.UpdateInstallationScript(settings.Version);
                // If the script call throws, the new version is never saved and the update is
                // attempted again at the next start.
                settingService.SaveSetting(settings);
            }
        }

        /// <summary>
        /// Gets order of this startup task implementation
        /// </summary>
        public int Order => 100;
    }
}
