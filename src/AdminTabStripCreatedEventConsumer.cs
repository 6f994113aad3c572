/*
 * Adds an extra tab to the admin edit pages for products, categories and manufacturers. Each
 * tab-strip event is filtered down to those three strips and then checked against the plugin being
 * installed. The entity type and id are read from the page's view model. The output is a script
 * block that appends a tab whose content is an empty div carrying the entity group and id as data
 * attributes.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Nop.Core.Domain.Catalog;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Events;
using System;
using System.Text;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// Represents a event consumer
    /// </summary>
    public class AdminTabStripCreatedEventConsumer : IConsumer<AdminTabStripCreated>
    {
        /// <summary>
        /// Handle event
        /// </summary>
        /// <param name="eventMessage">Event</param>
        public async Task HandleEventAsync(AdminTabStripCreated eventMessage)
        {
            if (eventMessage?.Helper == null)
                return;

            if (string.IsNullOrWhiteSpace(eventMessage.TabStripName))
                return;

            // Any other tab strip is left untouched; the name is matched exactly and
            // case-sensitively.
            if (!eventMessage.TabStripName.Equals("productEditTabStrip") &&
                !eventMessage.TabStripName.Equals("categoryEditTabStrip") &&
                !eventMessage.TabStripName.Equals("manufacturerEditTabStrip"))
                return;
                

            string tabStripName = eventMessage.TabStripName;

            // The plugin is looked up on every event, so no tab appears once the plugin is
            // uninstalled.
            var pluginDescriptor = await EngineContext.Current.Resolve<IPluginService>().GetPluginDescriptorBySystemNameAsync<IPlugin>(PluginLog.SystemName, LoadPluginsMode.InstalledOnly);

            if (pluginDescriptor == null ||
                !(pluginDescriptor.Installed))
                return;

            string entityGroup = "";
            // Zero stays as the marker for "no entity found" until one of the model checks below
            // succeeds.
            int entityId = 0;

            if (tabStripName.Equals("productEditTabStrip"))
            {
                if (eventMessage.Helper.ViewData.Model is ProductModel productModel)
                {
                    entityGroup = "Product";
                    entityId = productModel.Id;
                }
            }

            if (tabStripName.Equals("categoryEditTabStrip"))
            {
                if (eventMessage.Helper.ViewData.Model is CategoryModel categoryModel)
                {
                    entityGroup = "Category";
                    entityId = categoryModel.Id;
                }
            }

            if (tabStripName.Equals("manufacturerEditTabStrip"))
            {
                if (eventMessage.Helper.ViewData.Model is ManufacturerModel manufacturerModel)
                {
                    entityGroup = "Manufacturer";
                    entityId = manufacturerModel.Id;
                }
            }

            // The id stays 0 when the view model is not of the expected type or its Id is 0, so no
            // tab is added in either case.
            if (entityId == 0)
                return;

            string tabName = await EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync("Plugins.MelveVo.MetaTagManager.CaptionTitle");
            // With a product whose Id is 15 this gives a div with data-entityGroup="Product" and
            // data-entityId="15".
            string tabContent =  String.Format("<div id=\"metatagmanager\" data-entityGroup=\"{0}\" data-entityId=\"{1}\"> </div>", entityGroup, entityId);                       
            string blockId = "FNSPMTM_MTM";
            // Doubled braces become literal braces, giving "{ text: 'caption', content: '<div
            // ...>', value: 'FNSPMTM_MTM' }". The HTML above uses only double quotes, so it fits
            // inside the single-quoted content value.
            string tabItem = String.Format("{{ text: '{2}', content: '{1}', value: '{0}' }}", blockId, tabContent, tabName);
            // The quotes are part of the value, so it can be placed directly into the script as a
            // string literal: 'FNSPMTM_MTMArea'.
            string areaName = String.Format("'{0}Area'", blockId);

            var sb = new StringBuilder();
            // Running on document ready means the tab strip element and its stored tabStrip data
            // already exist.
            sb.AppendLine("<script>$(document).ready(function() {");
            sb.AppendLine("$('#" + tabStripName + "').data('tabStrip').append(" + tabItem + ");");
            sb.AppendLine("$('#" + tabStripName + "').data('area', " + areaName + ");");
            sb.AppendLine("$('#" + tabStripName + "').data('block', '" + blockId + "');");
            sb.AppendLine("});</script>");

            // The script is returned through BlocksToRender, so it is rendered together with the
            // tab strip.
            eventMessage.BlocksToRender.Add(new HtmlString(sb.ToString()));
        }
    }
}
