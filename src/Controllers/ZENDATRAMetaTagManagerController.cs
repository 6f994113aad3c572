/*
 * Admin controller for the plugin's settings page, its log file, and the create, edit and delete
 * of meta tags. It also manages each meta tag's product, category, manufacturer and condition
 * mappings. Every action first requires the ManageSettings permission; grid actions return JSON,
 * and popups re-render their view with ViewBag.RefreshPage after saving. Create and Edit map the
 * posted model onto a MetaTag, then save its per-language values and its store mappings, and
 * redisplay the form with the typed values when validation fails. Entity mappings added from the
 * popup and the mapping grids go through one helper that skips duplicates.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Factories;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.UI;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using System;
using System.IO;

namespace MelveVo.Plugin.Misc.MetaTagManager.Controllers
{
    /// <summary>
    /// Limits the controller to the admin area; the per-action ManageSettings checks come on top of
    /// this.
    /// </summary>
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
        private readonly IMetaTagManagerModelFactory _metaTagManagerModelFactory;
        private readonly IMetaTagManagerService _metaTagManagerService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IStoreService _storeService;

        /// <summary>
        /// Holds the registration state that Configure and SetNotifications read; it is created
        /// anew for each controller instance in the constructor, not injected.
        /// </summary>
        private readonly TestDataPlugin _data;
        /// <summary>
        /// Takes the showDebugInfo value held at construction, so a value saved later in the same
        /// request does not reach this instance.
        /// </summary>
        private readonly ZENDATRALogger _logger;

        #endregion Fields

        #region Constructors

        public ZENDATRAMetaTagManagerController(
            INopHtmlHelper nopHtmlHelper,
            ISettingService settingService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            IPermissionService permissionService,
            MetaTagManagerSettings metaTagManagerSettings,
            IMetaTagManagerModelFactory metaTagManagerModelFactory,
            IMetaTagManagerService metaTagManagerService,
            ILocalizedEntityService localizedEntityService,
            IStoreMappingService storeMappingService,
            IStoreService storeService)
        {
            _nopHtmlHelper = nopHtmlHelper;
            _settingService = settingService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _permissionService = permissionService;
            _metaTagManagerSettings = metaTagManagerSettings;
            _metaTagManagerModelFactory = metaTagManagerModelFactory;
            _metaTagManagerService = metaTagManagerService;
            _localizedEntityService = localizedEntityService;
            _storeMappingService = storeMappingService;
            _storeService = storeService;

            _data = new TestDataPlugin();
            _logger = new ZENDATRALogger(_metaTagManagerSettings.showDebugInfo);
        }

        #endregion Constructors

        #region Utilities

        /// <summary>
        /// Persists by default so the message still shows after a RedirectToAction.
        /// </summary>
        private void ErrorNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.ErrorNotification(message, persistForTheNextRequest);
        }

        private void SuccessNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.SuccessNotification(message, persistForTheNextRequest);
        }



        /// <summary>
        /// An expired state takes priority: the not-registered message is only checked when the
        /// state is not expired, and nothing is added when it is neither.
        /// </summary>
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

        /// <summary>
        /// Builds the path directly under Views, e.g. "List" gives
        /// "~/Plugins/Misc.MetaTagManager/Views/List.cshtml", without the Components folder that
        /// the view component uses.
        /// </summary>
        private string GetViewPath(string viewName)
        {
            return ZENDATRAKeyNames.ADDON_PATH_PLUGIN_VIEW + viewName + ZENDATRAKeyNames.ADDON_PATH_VIEW_RAZOR;
        }

        /// <summary>
        /// Saves the meta tag's title, keywords and description per language
        /// </summary>
        /// <param name="metaTag">Meta tag</param>
        /// <param name="model">Meta tag model</param>
        private async Task UpdateLocalesAsync(MetaTag metaTag, MetaTagModel model)
        {
            // Each locale entry writes three values under its LanguageId, and an empty Locales
            // list saves nothing. The entity must already have its Id, so callers run this only
            // after the insert.
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(metaTag, x => x.MetaTitle, localized.MetaTitle, localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(metaTag, x => x.MetaKeywords, localized.MetaKeywords, localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(metaTag, x => x.MetaDescription, localized.MetaDescription, localized.LanguageId);
            }
        }

        /// <summary>
        /// Saves the meta tag's store mappings: inserts the selected stores that are missing, deletes the unselected ones
        /// </summary>
        /// <param name="metaTag">Meta tag</param>
        /// <param name="model">Meta tag model</param>
        private async Task SaveStoreMappingsAsync(MetaTag metaTag, MetaTagModel model)
        {
            // Loads the existing mappings once, then walks every store. A selected store without a
            // mapping is inserted, an unselected store with one is deleted, and all others stay as
            // they are. For example, with stores 1, 2 and 3, mapped {1, 2} and selected {2, 3},
            // store 3 is inserted, store 1 is deleted and store 2 is kept. Selected ids that match
            // no store are ignored.
            var existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(metaTag);
            foreach (var store in await _storeService.GetAllStoresAsync())
            {
                var storeMapping = existingStoreMappings.FirstOrDefault(sm => sm.StoreId == store.Id);
                if (model.SelectedStoreIds.Contains(store.Id))
                {
                    if (storeMapping == null)
                        await _storeMappingService.InsertStoreMappingAsync(metaTag, store.Id);
                }
                else if (storeMapping != null)
                    await _storeMappingService.DeleteStoreMappingAsync(storeMapping);
            }
        }

        /// <summary>
        /// Prepares the meta tag model of a form that comes back, keeping the typed languages and stores
        /// </summary>
        /// <param name="model">Posted meta tag model</param>
        /// <param name="metaTag">Meta tag; null on the create screen</param>
        private async Task<MetaTagModel> PrepareTypedMetaTagModelAsync(MetaTagModel model, MetaTag metaTag)
        {
            // The typed locales and store selection are kept aside so they can be put back after
            // the factory rebuilds the model.
            var locales = model.Locales;
            var selectedStoreIds = model.SelectedStoreIds;

            model = await _metaTagManagerModelFactory.PrepareMetaTagModelAsync(model, metaTag, false);

            // The posted locales are restored only when they have entries, so an empty list keeps
            // whatever the factory prepared; the store selection is always restored.
            if (locales.Any())
                model.Locales = locales;
            model.SelectedStoreIds = selectedStoreIds;

            return model;
        }

        /// <summary>
        /// Maps the meta tag to a product, category or manufacturer, unless it is mapped there already
        /// </summary>
        /// <param name="entityGroup">Entity group: product, category or manufacturer</param>
        /// <param name="entityId">Entity identifier</param>
        /// <param name="metaTagId">Meta tag identifier</param>
        private async Task AddMetaTagToEntityAsync(string entityGroup, int entityId, int metaTagId)
        {
            // Lowercasing lets "Product" match "product"; a null or unknown group matches no case
            // and does nothing. Products are read as one page of size int.MaxValue to get all
            // mappings of the meta tag, and a mapping is inserted only when none exists for this
            // entity, so adding twice leaves one row.
            switch (entityGroup?.ToLowerInvariant())
            {
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_PRODUCT:
                    var metaTagProducts = await _metaTagManagerService.GetMetaTagProductsByMetaTagIdAsync(metaTagId, 0, int.MaxValue);
                    if (metaTagProducts.FindMetaTagProduct(entityId, metaTagId) == null)
                        await _metaTagManagerService.InsertMetaTagProductAsync(new MetaTagProduct { MetaTagId = metaTagId, ProductId = entityId });
                    break;
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_CATEGORY:
                    var metaTagCategories = await _metaTagManagerService.GetMetaTagCategoriesByMetaTagIdAsync(metaTagId);
                    if (metaTagCategories.FindMetaTagCategory(entityId, metaTagId) == null)
                        await _metaTagManagerService.InsertMetaTagCategoryAsync(new MetaTagCategory { MetaTagId = metaTagId, CategoryId = entityId });
                    break;
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER:
                    var metaTagManufacturers = await _metaTagManagerService.GetMetaTagManufacturersByMetaTagIdAsync(metaTagId);
                    if (metaTagManufacturers.FindMetaTagManufacturer(entityId, metaTagId) == null)
                        await _metaTagManagerService.InsertMetaTagManufacturerAsync(new MetaTagManufacturer { MetaTagId = metaTagId, ManufacturerId = entityId });
                    break;
            }
        }

        /// <summary>
        /// Removes the mapping of the meta tag to a product, category or manufacturer
        /// </summary>
        /// <param name="entityGroup">Entity group: product, category or manufacturer</param>
        /// <param name="entityId">Entity identifier</param>
        /// <param name="metaTagId">Meta tag identifier</param>
        private async Task RemoveMetaTagFromEntityAsync(string entityGroup, int entityId, int metaTagId)
        {
            // Uses the same group matching as AddMetaTagToEntityAsync and deletes the mapping only
            // if one is found, so removing a missing mapping is a no-op.
            switch (entityGroup?.ToLowerInvariant())
            {
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_PRODUCT:
                    var metaTagProduct = (await _metaTagManagerService.GetMetaTagProductsByMetaTagIdAsync(metaTagId, 0, int.MaxValue)).FindMetaTagProduct(entityId, metaTagId);
                    if (metaTagProduct != null)
                        await _metaTagManagerService.DeleteMetaTagProductAsync(metaTagProduct);
                    break;
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_CATEGORY:
                    var metaTagCategory = (await _metaTagManagerService.GetMetaTagCategoriesByMetaTagIdAsync(metaTagId)).FindMetaTagCategory(entityId, metaTagId);
                    if (metaTagCategory != null)
                        await _metaTagManagerService.DeleteMetaTagCategoryAsync(metaTagCategory);
                    break;
                case ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER:
                    var metaTagManufacturer = (await _metaTagManagerService.GetMetaTagManufacturersByMetaTagIdAsync(metaTagId)).FindMetaTagManufacturer(entityId, metaTagId);
                    if (metaTagManufacturer != null)
                        await _metaTagManagerService.DeleteMetaTagManufacturerAsync(metaTagManufacturer);
                    break;
            }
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

            // Adds an error naming the full type of the injected helper whenever it is not a
            // MetaTagNopHtmlHelper; the page still renders.
            if (!(_nopHtmlHelper is MetaTagNopHtmlHelper))
                ErrorNotification(string.Format(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_NOTALLOWED_NOPHTMLHELPER), _nopHtmlHelper.GetType().FullName), true);

            // Runs after the helper check, so any registration or expiry error appears alongside
            // it.
            await SetNotifications();



            return View(GetViewPath(ZENDATRAKeyNames.ADDON_VIEW_SETTINGS), model);
        }

        [HttpPost]
        public async Task<IActionResult> Configure(MetaTagManagerSettingsModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // An invalid post falls back to the GET action, which rebuilds the model from stored
            // settings, so the posted values are not shown again.
            if (!ModelState.IsValid)
                return await Configure();

            //save settings
            _metaTagManagerSettings.Enabled = model.Enabled;
            // A null or empty serial number is stored as "", and any other value is stored
            // trimmed.
            _metaTagManagerSettings.SerialNumber = string.IsNullOrEmpty(model.SerialNumber) ? "" : model.SerialNumber.Trim();
            _metaTagManagerSettings.showDebugInfo = model.showDebugInfo;


            await _settingService.SaveSettingAsync(_metaTagManagerSettings);

            // Runs only after the new settings are stored; the Configure() call below then reads
            // IsRegisted and StoreUrl from this refreshed state.
            await _data.RefreshRegisterAsync();

            SuccessNotification(await _localizationService.GetResourceAsync(ZENDATRAKeyNames.ADDON_LOCALE_KEY_SETTING_UPDATED), true);

            // Returns the GET view directly instead of redirecting, so the page shows the freshly
            // saved settings.
            return await Configure();
        }


        public async Task<IActionResult> ClearLogFile(){
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // The log is cleared through the logger built in the constructor, and the action
            // always redirects back to the settings page.
            _logger.ClearLogFile();

            return RedirectToAction(nameof(Configure));
        }

        public async Task<IActionResult> GetLogFile()
        {

            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // A null result sends the admin back to the settings page. Otherwise the bytes are
            // downloaded as application/zip under the file name taken from the logger's path.
            byte[] fileBytes = await _logger.ReadAllBytesAsync();
            if (fileBytes != null)
            {
                return File(fileBytes, ZENDATRAKeyNames.ADDON_MIME_TYPE_ZIP, Path.GetFileName(_logger.GetLogFilePath()));
            }
            else
            {
                return RedirectToAction(nameof(Configure));
            }

        }

        #region Meta tags

        public async Task<IActionResult> List()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagSearchModelAsync(new MetaTagSearchModel());

            // Renders only the search form; the rows come from the POST List action below as JSON.
            return View(GetViewPath("List"), model);
        }

        [HttpPost]
        public async Task<IActionResult> List(MetaTagSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagListModelAsync(searchModel);

            return Json(model);
        }

        public async Task<IActionResult> Create()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagModelAsync(new MetaTagModel(), null, false);

            return View(GetViewPath("Create"), model);
        }

        [HttpPost]
        public async Task<IActionResult> Create(MetaTagModel model, bool continueEditing)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            if (ModelState.IsValid)
            {
                // LimitedToStores is true exactly when at least one store is selected. The entity
                // is inserted first so that it has an Id before its locales and store mappings are
                // saved against it.
                var metaTag = model.ToEntity<MetaTag>();
                metaTag.LimitedToStores = model.SelectedStoreIds.Any();
                await _metaTagManagerService.InsertMetaTagAsync(metaTag);

                //locales
                await UpdateLocalesAsync(metaTag, model);

                //stores
                await SaveStoreMappingsAsync(metaTag, model);

                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.MetaTagManager.MetaTag.Added"));

                // Without continueEditing the admin returns to the list; with it, they land on
                // Edit for the new Id.
                if (!continueEditing)
                    return RedirectToAction(nameof(List));

                return RedirectToAction(nameof(Edit), new { id = metaTag.Id });
            }

            //if we got this far, something failed, redisplay form
            model = await PrepareTypedMetaTagModelAsync(model, null);

            return View(GetViewPath("Create"), model);
        }

        public async Task<IActionResult> Edit(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag with the specified id
            var metaTag = await _metaTagManagerService.GetMetaTagByIdAsync(id);
            // An unknown id redirects to the list instead of showing an error.
            if (metaTag == null)
                return RedirectToAction(nameof(List));

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagModelAsync(null, metaTag, false);

            return View(GetViewPath("Edit"), model);
        }

        [HttpPost]
        public async Task<IActionResult> Edit(MetaTagModel model, bool continueEditing)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag with the specified id
            var metaTag = await _metaTagManagerService.GetMetaTagByIdAsync(model.Id);
            // The lookup comes before validation, so an unknown id redirects to the list even when
            // the post is invalid.
            if (metaTag == null)
                return RedirectToAction(nameof(List));

            if (ModelState.IsValid)
            {
                // Copies the posted values onto the loaded entity rather than creating a new one.
                metaTag = model.ToEntity(metaTag);
                metaTag.LimitedToStores = model.SelectedStoreIds.Any();

                //locales
                await UpdateLocalesAsync(metaTag, model);

                //stores
                await SaveStoreMappingsAsync(metaTag, model);

                //updated last, so that the cache is cleared after every change
                await _metaTagManagerService.UpdateMetaTagAsync(metaTag);

                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.MetaTagManager.MetaTag.Updated"));

                if (!continueEditing)
                    return RedirectToAction(nameof(List));

                // On continueEditing the redirect reloads the page from storage, so the form shows
                // the saved values.
                return RedirectToAction(nameof(Edit), new { id = metaTag.Id });
            }

            //if we got this far, something failed, redisplay form
            model = await PrepareTypedMetaTagModelAsync(model, metaTag);

            return View(GetViewPath("Edit"), model);
        }

        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag with the specified id
            var metaTag = await _metaTagManagerService.GetMetaTagByIdAsync(id);
            // An unknown id redirects to the list with no notification.
            if (metaTag == null)
                return RedirectToAction(nameof(List));

            await _metaTagManagerService.DeleteMetaTagAsync(metaTag);

            SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.MetaTagManager.MetaTag.Deleted"));

            return RedirectToAction(nameof(List));
        }

        #endregion

        #region Products

        [HttpPost]
        public async Task<IActionResult> ProductList(MetaTagProductSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagProductListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> ProductDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag product with the specified id
            var metaTagProduct = await _metaTagManagerService.GetMetaTagProductByIdAsync(id)
                ?? throw new ArgumentException("No meta tag product found with the specified id", nameof(id));

            await _metaTagManagerService.DeleteMetaTagProductAsync(metaTagProduct);

            return Json(new { Result = true });
        }

        #endregion

        #region Categories

        [HttpPost]
        public async Task<IActionResult> CategoryList(MetaTagCategorySearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagCategoryListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> CategoryAdd(int metaTagId, int categoryId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // Always answers Result = true, including when the mapping already existed and nothing
            // was inserted.
            await AddMetaTagToEntityAsync(ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_CATEGORY, categoryId, metaTagId);

            return Json(new { Result = true });
        }

        [HttpPost]
        public async Task<IActionResult> CategoryDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag category with the specified id
            var metaTagCategory = await _metaTagManagerService.GetMetaTagCategoryByIdAsync(id)
                ?? throw new ArgumentException("No meta tag category found with the specified id", nameof(id));

            await _metaTagManagerService.DeleteMetaTagCategoryAsync(metaTagCategory);

            return Json(new { Result = true });
        }

        #endregion

        #region Manufacturers

        [HttpPost]
        public async Task<IActionResult> ManufacturerList(MetaTagManufacturerSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagManufacturerListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> ManufacturerAdd(int metaTagId, int manufacturerId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // Uses the same helper as CategoryAdd, so a duplicate manufacturer mapping is skipped
            // and the answer is still true.
            await AddMetaTagToEntityAsync(ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER, manufacturerId, metaTagId);

            return Json(new { Result = true });
        }

        [HttpPost]
        public async Task<IActionResult> ManufacturerDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag manufacturer with the specified id
            var metaTagManufacturer = await _metaTagManagerService.GetMetaTagManufacturerByIdAsync(id)
                ?? throw new ArgumentException("No meta tag manufacturer found with the specified id", nameof(id));

            await _metaTagManagerService.DeleteMetaTagManufacturerAsync(metaTagManufacturer);

            return Json(new { Result = true });
        }

        #endregion

        #region Conditions

        [HttpPost]
        public async Task<IActionResult> ConditionList(MetaTagConditionSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagConditionListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> ConditionDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //try to get a meta tag condition with the specified id
            var metaTagCondition = await _metaTagManagerService.GetMetaTagConditionByIdAsync(id)
                ?? throw new ArgumentException("No meta tag condition found with the specified id", nameof(id));

            await _metaTagManagerService.DeleteMetaTagConditionAsync(metaTagCondition);

            return Json(new { Result = true });
        }

        /// <summary>
        /// The condition popup: opened with the meta tag's id (new condition) or the condition's id (edit);
        /// opened again with the values chosen so far when the type or property changes
        /// </summary>
        /// <param name="model">Condition pop up model</param>
        public async Task<IActionResult> ConditionPopup(MetaTagConditionPopUpModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //an existing condition opened by its id alone shows its stored values
            MetaTagCondition metaTagCondition = null;
            // The stored condition is loaded only for an Id with no MetaTagId; otherwise the
            // posted values go to the factory. For example, {Id 5, MetaTagId 0} shows stored
            // condition 5, {Id 0, MetaTagId 3} starts a new condition for meta tag 3, and {Id 5,
            // MetaTagId 3} reopens with the values chosen so far.
            if (model.Id > 0 && model.MetaTagId == 0)
                metaTagCondition = await _metaTagManagerService.GetMetaTagConditionByIdAsync(model.Id)
                    ?? throw new ArgumentException("No meta tag condition found with the specified id", nameof(model.Id));

            //prepare model
            model = await _metaTagManagerModelFactory.PrepareMetaTagConditionPopUpModelAsync(metaTagCondition == null ? model : null, metaTagCondition);

            return View(GetViewPath("ConditionPopup"), model);
        }

        [HttpPost, ActionName(nameof(ConditionPopup))]
        public async Task<IActionResult> ConditionPopupSave(MetaTagConditionPopUpModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // A positive Id updates the stored condition, and an unknown one throws
            // ArgumentException. An Id of 0 or less inserts a new condition built from the posted
            // model.
            if (model.Id > 0)
            {
                //try to get a meta tag condition with the specified id
                var metaTagCondition = await _metaTagManagerService.GetMetaTagConditionByIdAsync(model.Id)
                    ?? throw new ArgumentException("No meta tag condition found with the specified id", nameof(model.Id));

                metaTagCondition = model.ToEntity(metaTagCondition);
                await _metaTagManagerService.UpdateMetaTagConditionAsync(metaTagCondition);
            }
            else
                await _metaTagManagerService.InsertMetaTagConditionAsync(model.ToEntity<MetaTagCondition>());

            // Tells the popup view that a save happened; the same view is returned with the posted
            // model.
            ViewBag.RefreshPage = true;

            return View(GetViewPath("ConditionPopup"), model);
        }

        #endregion

        #region Entity widget

        [HttpPost]
        public async Task<IActionResult> TabContentList(TabContentSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareMetaTagListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> TabContentDelete(string entityGroup, int entityId, int metaTagId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // Answers Result = true whether or not a mapping was found to remove.
            await RemoveMetaTagFromEntityAsync(entityGroup, entityId, metaTagId);

            return Json(new { Result = true });
        }

        public async Task<IActionResult> AddMetaTagPopup(string entityGroup, int entityId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            //prepare model
            var model = await _metaTagManagerModelFactory.PrepareAddMetaTagModelAsync(new AddMetaTagModel { EntityGroup = entityGroup, EntityId = entityId });

            return View(GetViewPath("AddMetaTagPopup"), model);
        }

        [HttpPost]
        public async Task<IActionResult> AddMetaTagPopup(AddMetaTagModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // A null selection counts as empty, and ids with no stored meta tag are skipped. Each
            // remaining one is mapped through AddMetaTagToEntityAsync, so existing mappings are
            // not duplicated. For example, selecting {4, 9} where only 4 exists maps just 4.
            foreach (var metaTagId in model.SelectedMetaTagIds ?? Array.Empty<int>())
            {
                if (await _metaTagManagerService.GetMetaTagByIdAsync(metaTagId) != null)
                    await AddMetaTagToEntityAsync(model.EntityGroup, model.EntityId, metaTagId);
            }

            // Set after every post, even when nothing was selected.
            ViewBag.RefreshPage = true;

            return View(GetViewPath("AddMetaTagPopup"), model);
        }

        #endregion

        #endregion
    }
}
