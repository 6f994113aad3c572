/*
 * Adds an entry to the admin system warning list when a TestDataPlugin instance reports IsExpired,
 * or otherwise when IsRegisted is false. The expired check is tested first, so only one message is
 * ever added per event. When neither holds, the event is left unchanged.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Models.Common;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        private readonly ILocalizationService _localizationService;

        public SystemWarningCreatedEventConsumer(
            ILocalizationService localizationService
            )
        {
            _localizationService = localizationService;
        }
        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            var message = string.Empty;
            // A new instance is created for each event, so its state is read again every time
            // warnings are collected.
            var testData = new TestDataPlugin();
            if (testData.IsExpired)
            {
                message = await _localizationService.GetResourceAsync("Plugins.ZENDATRA.MetaTagManager.FatalError.DemoVersionExpired");
            }
            else if(!testData.IsRegisted)
            {
                message = await _localizationService.GetResourceAsync("Plugins.ZENDATRA.MetaTagManager.FatalError.NeedRegistration");
            }
            // An empty message means neither condition matched, so no warning is added.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            // The text is prefixed with PluginLog.SystemName. With DontEncode set, HTML in the
            // localized resource is rendered as markup.
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.CopyrightRemovalKey,
                Text = $"{PluginLog.SystemName} {message}",
                //don't encode the text so we can use HTML tags
                DontEncode = true
            });
        }
    }
}
