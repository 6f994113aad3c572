using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.UI;
using Nop.Web.Framework.Models.Extensions;
using Nop.Services.Stores;
using System;

using Nop.Data;
using Nop.Core.Domain.Customers;
using System.Collections.Generic;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Core;
using System.IO;

namespace MelveVo.Plugin.Misc.MetaTagManager.Controllers
{
    [AuthorizeAdmin]
    [Area("Admin")]
    public class ZENDATRAMetaTagManagerController : BasePluginController
    {

        #region Fields

        private readonly INopHtmlHelper _nopHtmlHelper;
        private readonly ISettingService _settingService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly IPermissionService _permissionService;
        private readonly MetaTagManagerSettings _metaTagManagerSettings;

        private readonly TestDataPlugin _data;
        private readonly ZENDATRALogger _logger;
        private bool _show_debug;

        #endregion Fields

        #region Constructors

        public ZENDATRAMetaTagManagerController(
            INopHtmlHelper nopHtmlHelper,
            ISettingService settingService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            IPermissionService permissionService,
            MetaTagManagerSettings metaTagManagerSettings)
        {
            _nopHtmlHelper = nopHtmlHelper;
            _settingService = settingService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _permissionService = permissionService;
            _metaTagManagerSettings = metaTagManagerSettings;

            _data = new TestDataPlugin();
            _show_debug = _metaTagManagerSettings.showDebugInfo;
            _logger = new ZENDATRALogger(_show_debug);
        }

        #endregion Constructors

        #region Utilities

        private void ErrorNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.ErrorNotification(message, persistForTheNextRequest);
        }

        private void SuccessNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.SuccessNotification(message, persistForTheNextRequest);
        }



        private async System.Threading.Tasks.Task SetNotifications()
        {
            if (_data.IsExpired)
            {
                ErrorNotification(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_EXPIRED), true);
            }
            else
            {
                if (!_data.IsRegisted){
                    ErrorNotification(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_NOT_REGISTED), true);
                }


            }
        }

        private string GetViewPath(string viewName)
        {
            return ZENDATRAKeyNames.ADDON_PATH_PLUGIN_VIEW + viewName + ZENDATRAKeyNames.ADDON_PATH_VIEW_RAZOR;
        }

        #endregion Utilities

        #region Methods

        public async Task<IActionResult> Configure()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            await InstallLocaleResources.UpdateAsync();

            var model = new MetaTagManagerSettingsModel()
            {
                Enabled = _metaTagManagerSettings.Enabled,
                SerialNumber = _metaTagManagerSettings.SerialNumber,
                showDebugInfo = _metaTagManagerSettings.showDebugInfo,
                IsRegisted = _data.IsRegisted,
                StoreUrl = _data.StoreUrl
            };

            if (!(_nopHtmlHelper is MetaTagNopHtmlHelper))
                ErrorNotification(string.Format(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_NOTALLOWED_NOPHTMLHELPER), _nopHtmlHelper.GetType().FullName), true);

            await SetNotifications();



            return View(GetViewPath(ZENDATRAKeyNames.ADDON_VIEW_SETTINGS), model);
        }

        [HttpPost]
        public async Task<IActionResult> Configure(MetaTagManagerSettingsModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            if (!ModelState.IsValid)
                return await Configure();

            //save settings
            _metaTagManagerSettings.Enabled = model.Enabled;
            _metaTagManagerSettings.SerialNumber = string.IsNullOrEmpty(model.SerialNumber) ? "" : model.SerialNumber.Trim();
            _metaTagManagerSettings.showDebugInfo = model.showDebugInfo;


            await _settingService.SaveSettingAsync(_metaTagManagerSettings);

            await _data.RefreshRegisterAsync();

            SuccessNotification(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_SETTING_UPDATED), true);

            return await Configure();
        }


        public async Task<IActionResult> ClearLogFile(){
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            _logger.ClearLogFile();

            return RedirectToAction(nameof(Configure));
        }

        public async Task<IActionResult> GetLogFile()
        {

            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            byte[] fileBytes = await _logger.ReadAllBytesAsync();
            if (fileBytes != null)
            {
                return File(fileBytes, ZENDATRAKeyNames.ADDON_MIMI_TYPE_ZIP, Path.GetFileName(_logger.GetLogFilePath()));
            }
            else
            {
                return RedirectToAction(nameof(Configure));
            }

        }
        #endregion
    }
}
