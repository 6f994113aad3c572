// Stand-in for nopCommerce (stubs/, README): the web framework and admin area types that the plugin uses.
using System.ComponentModel;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.Mapper;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Framework.Models;
using WebOptimizer;

namespace Nop.Web.Framework.UI
{
    public interface INopHtmlHelper
    {
        Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "");
        Task<IHtmlContent> GenerateMetaDescriptionAsync(string part = "");
        Task<IHtmlContent> GenerateMetaKeywordsAsync(string part = "");
    }

    /// <summary>The page head: the store's default title, meta description and keywords, or the page's part</summary>
    public class NopHtmlHelper : INopHtmlHelper
    {
        private readonly HtmlEncoder _htmlEncoder;
        private readonly Lazy<ILocalizationService> _localizationService;
        private readonly IStoreContext _storeContext;

        /// <summary>
        /// Only the encoder, the localization service and the store context are kept; every other
        /// argument, SeoSettings among them, is ignored.
        /// </summary>
        public NopHtmlHelper(AppSettings appSettings, HtmlEncoder htmlEncoder, IActionContextAccessor actionContextAccessor, IAssetPipeline assetPipeline,
            Lazy<ILocalizationService> localizationService, IStoreContext storeContext, IUrlHelperFactory urlHelperFactory,
            IWebHostEnvironment webHostEnvironment, SeoSettings seoSettings)
        {
            _htmlEncoder = htmlEncoder;
            _localizationService = localizationService;
            _storeContext = storeContext;
        }

        /// <summary>The store's default value; a page's part replaces it, or follows it in a title</summary>
        private async Task<IHtmlContent> GenerateAsync(System.Linq.Expressions.Expression<Func<Store, string>> storeDefault, string part, bool addDefault)
        {
            var value = await _localizationService.Value.GetLocalizedAsync(await _storeContext.GetCurrentStoreAsync(), storeDefault) ?? string.Empty;
            if (!string.IsNullOrEmpty(part))
                value = addDefault && !string.IsNullOrEmpty(value) ? $"{value}. {part}" : part;
            return new HtmlString(_htmlEncoder.Encode(value));
        }

        public virtual Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "") =>
            GenerateAsync(s => s.DefaultTitle, part, addDefaultTitle);

        public virtual Task<IHtmlContent> GenerateMetaDescriptionAsync(string part = "") =>
            GenerateAsync(s => s.DefaultMetaDescription, part, false);

        public virtual Task<IHtmlContent> GenerateMetaKeywordsAsync(string part = "") =>
            GenerateAsync(s => s.DefaultMetaKeywords, part, false);
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// Answers 403 with plain text, whereas nopCommerce redirects to its access-denied page.
        /// </summary>
        protected virtual IActionResult AccessDeniedView() => new ContentResult { StatusCode = 403, Content = "Access denied." };
    }

    public abstract class BasePluginController : BaseController
    {
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Lets through only who may enter the admin area</summary>
    public class AuthorizeAdminAttribute : Attribute, IAsyncAuthorizationFilter
    {
        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            var permissionService = context.HttpContext.RequestServices.GetRequiredService<IPermissionService>();
            if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.AccessAdminPanel))
                context.Result = new ContentResult { StatusCode = 403, Content = "Access denied." };
        }
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class AdminWidgetZones
    {
        public static string ProductDetailsBlock => "admin_product_details_block";
        public static string CategoryDetailsBlock => "admin_category_details_block";
        public static string ManufacturerDetailsBlock => "admin_manufacturer_details_block";
    }
}

namespace Nop.Web.Framework.Menu
{
    public class SiteMapNode
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string ControllerName { get; set; }
        public string ActionName { get; set; }
        public RouteValueDictionary RouteValues { get; set; }
        public string Url { get; set; }
        public IList<SiteMapNode> ChildNodes { get; set; } = new List<SiteMapNode>();
        public string IconClass { get; set; }
        public bool Visible { get; set; }
    }

    public interface IAdminMenuPlugin : Services.Plugins.IPlugin
    {
        Task ManageSiteMapAsync(SiteMapNode rootNode);
    }
}

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel
    {
    }

    public record BaseNopEntityModel : BaseNopModel
    {
        public virtual int Id { get; set; }
    }

    public interface IPagingRequestModel
    {
        int Page { get; }
        int PageSize { get; }
    }

    /// <summary>A grid request: Start and Length of the page asked for</summary>
    public record BaseSearchModel : BaseNopModel, IPagingRequestModel
    {
        /// <summary>
        /// Start 30 and Length 15 give page 3; a Length of 0 or less falls back to page 1 and size
        /// 15 here, whereas nopCommerce divides by Length as it stands.
        /// </summary>
        public int Page => Length > 0 ? Start / Length + 1 : 1;
        public int PageSize => Length > 0 ? Length : 15;
        public string AvailablePageSizes { get; set; }
        public string Draw { get; set; }
        public int Start { get; set; }
        public int Length { get; set; } = 15;

        public void SetGridPageSize(int pageSize = 15, string availablePageSizes = "15, 50, 100")
        {
            Start = 0;
            Length = pageSize;
            AvailablePageSizes = availablePageSizes;
        }
    }

    public abstract record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel
    {
        public IEnumerable<T> Data { get; set; }
        public string Draw { get; set; }
        public int RecordsFiltered { get; set; }
        public int RecordsTotal { get; set; }
    }

    public interface ILocalizedLocaleModel
    {
        int LanguageId { get; set; }
    }

    public interface ILocalizedModel<TLocalizedModel> where TLocalizedModel : ILocalizedLocaleModel
    {
        IList<TLocalizedModel> Locales { get; set; }
    }

    public interface IStoreMappingSupportedModel
    {
        IList<int> SelectedStoreIds { get; set; }
        IList<SelectListItem> AvailableStores { get; set; }
    }

    public interface ISettingsModel
    {
        int ActiveStoreScopeConfiguration { get; set; }
    }
}

namespace Nop.Web.Framework.Models.Extensions
{
    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IList<T> list, IPagingRequestModel pagingRequestModel) =>
            new PagedList<T>(list, pagingRequestModel.Page - 1, pagingRequestModel.PageSize);

        /// <summary>Fills a grid's list model with the page's rows and the totals</summary>
        public static async Task<TListModel> PrepareToGridAsync<TListModel, TModel, TObject>(this TListModel listModel,
            BaseSearchModel searchModel, IPagedList<TObject> objectList, Func<IAsyncEnumerable<TModel>> dataFillFunction)
            where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
        {
            listModel.Data = await dataFillFunction().ToListAsync();
            listModel.Draw = searchModel?.Draw;
            listModel.RecordsTotal = objectList?.TotalCount ?? 0;
            listModel.RecordsFiltered = objectList?.TotalCount ?? 0;
            return listModel;
        }
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>A display name read from the locale resources</summary>
    public class NopResourceDisplayNameAttribute(string resourceKey) : DisplayNameAttribute(resourceKey)
    {
        public string ResourceKey { get; } = resourceKey;

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>()?.GetResourceAsync(ResourceKey).Result ?? ResourceKey;
    }
}

namespace Nop.Web.Framework.Validators
{
    public abstract class BaseNopValidator<TModel> : FluentValidation.AbstractValidator<TModel> where TModel : class
    {
    }
}

namespace Nop.Web.Framework.Factories
{
    public interface ILocalizedModelFactory
    {
        /// <summary>One locale model for each language, filled by the configure action</summary>
        Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel, new();
    }

    public interface IStoreMappingSupportedModelFactory
    {
        Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
            where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported;
    }
}

namespace Nop.Web.Framework.Extensions
{
    public static class SelectListExtensions
    {
        /// <summary>The enum's values as a select list, with localized names</summary>
        public static async Task<SelectList> ToSelectListAsync<TEnum>(this TEnum enumObj, bool markCurrentAsSelected = true) where TEnum : struct, Enum
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            var items = new List<SelectListItem>();
            foreach (var value in Enum.GetValues<TEnum>())
                items.Add(new SelectListItem { Value = Convert.ToInt32(value).ToString(), Text = await localizationService.GetLocalizedEnumAsync(value) });
            return new SelectList(items, "Value", "Text", markCurrentAsSelected ? Convert.ToInt32(enumObj).ToString() : null);
        }

        public static bool SelectionIsNotPossible(this IList<SelectListItem> items, bool ignoreZeroValue = true) =>
            items.Count(x => !ignoreZeroValue || !x.Value.Equals("0")) < 2;
    }
}

namespace Nop.Web.Framework.Events
{
    /// <summary>An admin page's tab strip was made (older versions); no page of the 4.60 host raises it</summary>
    public class AdminTabStripCreated
    {
        public IHtmlHelper Helper { get; set; }
        public string TabStripName { get; set; }
        public IList<IHtmlContent> BlocksToRender { get; } = new List<IHtmlContent>();
    }
}

namespace Nop.Web.Areas.Admin.Factories
{
    public interface IBaseAdminModelFactory
    {
        Task PrepareStoresAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null);
    }
}

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions
{
    public static class MappingExtensions
    {
        public static TModel ToModel<TModel>(this BaseEntity entity) where TModel : BaseNopEntityModel =>
            AutoMapperConfiguration.Mapper.Map<TModel>(entity);

        public static TEntity ToEntity<TEntity>(this BaseNopEntityModel model) where TEntity : BaseEntity =>
            AutoMapperConfiguration.Mapper.Map<TEntity>(model);

        public static TEntity ToEntity<TEntity, TModel>(this TModel model, TEntity entity) where TEntity : BaseEntity where TModel : BaseNopEntityModel =>
            AutoMapperConfiguration.Mapper.Map(model, entity);
    }
}

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    public record ProductModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }

    public record CategoryModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }

    public record ManufacturerModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }
}

namespace Nop.Web.Areas.Admin.Models.Common
{
    public enum SystemWarningLevel
    {
        Pass,
        Recommendation,
        CopyrightRemovalKey,
        Warning,
        Fail
    }

    public record SystemWarningModel : BaseNopModel
    {
        public SystemWarningLevel Level { get; set; }
        public string Text { get; set; }
        public bool DontEncode { get; set; }
    }

    /// <summary>Published when the admin warnings page is built, so that plugins add theirs</summary>
    public class SystemWarningCreatedEvent
    {
        public IList<SystemWarningModel> SystemWarnings { get; } = new List<SystemWarningModel>();
    }
}
