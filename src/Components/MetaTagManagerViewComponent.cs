/*
 * Renders the meta tag panel on the admin product, category and manufacturer edit pages. It first
 * requires the ManageSettings permission and otherwise returns empty content. It then reads the
 * entity's Id from the model passed as additionalData and fills a TabContentSearchModel with the
 * entity group, Id and form id. It returns empty content when the model has the wrong type or an
 * Id of 0.
 */
using System;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.MetaTagManager.Components
{
    [ViewComponent(Name = "MetaTagManager" ) ]
    public class MetaTagManagerViewComponent :  NopViewComponent
    {
        #region Fields
        private readonly IPermissionService _permissionService;
        #endregion

        #region Ctor

        public MetaTagManagerViewComponent(IPermissionService permissionService )
        {
            _permissionService = permissionService;

        }

        #endregion

        #region Utilities

        /// <summary>
        /// Builds the path under the Components folder, e.g. "MetaTagManager" gives
        /// "~/Plugins/Misc.MetaTagManager/Views/Components/MetaTagManager.cshtml".
        /// </summary>
        private string GetViewPath(string viewName)
        {
            return ZENDATRAKeyNames.ADDON_PATH_VIEW_COMPONENT + viewName + ZENDATRAKeyNames.ADDON_PATH_VIEW_RAZOR;
        }

        #endregion

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
        {

            // Without ManageSettings the widget renders as empty content rather than an
            // access-denied page.
            if ( ! await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings)){
                return Content("");
            }

            var model = new TabContentSearchModel();
            // Each branch needs additionalData to be the matching admin model with a non-zero Id.
            // For example, a ProductModel with Id 0 on the product block gives empty content, and
            // Id 12 gives group "product", EntityId 12 and FormId "product-form".
            if ( widgetZone.Equals( AdminWidgetZones.ProductDetailsBlock)){
                if (!(additionalData is ProductModel))return Content("");
                int entityId = (additionalData as ProductModel).Id;
                if ( entityId == 0)return Content("");

                model.EntityGroup = ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_PRODUCT ;
                model.EntityId = entityId;
                model.FormId = "product-form";
            }
            else if (widgetZone.Equals( AdminWidgetZones.CategoryDetailsBlock)){
                if (!(additionalData is CategoryModel))return Content("");
                int entityId = (additionalData as CategoryModel).Id;
                if ( entityId == 0)return Content("");

                model.EntityGroup = ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_CATEGORY ;
                model.EntityId = entityId;
                model.FormId = "category-form";

            }else if (widgetZone.Equals( AdminWidgetZones.ManufacturerDetailsBlock)){
                if (!(additionalData is ManufacturerModel))return Content("");
                int entityId = (additionalData as ManufacturerModel).Id;
                if ( entityId == 0)return Content("");

                model.EntityGroup = ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER ;
                model.EntityId = entityId;
                model.FormId = "manufacturer-form";

            }

            // A widget zone outside the three checked ones still reaches this line, and the view
            // gets a TabContentSearchModel with no group or Id set.
            return View( GetViewPath( ZENDATRAKeyNames.ADDON_VIEW_COMPONENT_METATAGMANAGER ), model);

        }

    }
}
