/*
 * Replaces the page title, meta description and meta keywords in the page head with meta tags
 * configured per page, and falls back to the base page head builder whenever the feature is
 * disabled or nothing applies. Each public override calls a private async version, and that
 * version first calls fillMetaTagForCachingAsync. That method classifies the current route into a
 * MetaTagType with an entity id or query string, checks whether the request is a later page of a
 * listing, and loads the localized meta tag through the static cache. The result and the route
 * details are kept in instance fields, so the first generator called does the lookup and the other
 * two reuse it. Each generator then runs the stored template through IMetaTagTokenProvider, fills
 * the remaining placeholders with base values or the store name, and returns the base value if the
 * result is blank.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.Mapper;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Framework.UI;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
	/// <summary>
	/// Derives from the platform's PageHeadBuilder and forwards the shared constructor arguments to
	/// it, so any part it does not override keeps the base behaviour.
	/// </summary>
	public class MetaTagPageHeadBuilder : PageHeadBuilder
	{

		#region Fields

		private static readonly object _lockMetaTagForCaching = new();
		private readonly AppSettings _appSettings;
		private readonly CommonSettings _commonSettings;
		private readonly IActionContextAccessor _actionContextAccessor;
		private readonly INopFileProvider _fileProvider;
		private readonly IStaticCacheManager _staticCacheManager;
		private readonly IUrlHelperFactory _urlHelperFactory;
		private readonly IUrlRecordService _urlRecordService;
		private readonly IWebHostEnvironment _webHostEnvironment;
		private readonly SeoSettings _seoSettings;
		private const int DefaultCacheTimeout = 120;
		private readonly IStoreContext _storeContext;
		private readonly IWorkContext _workContext;
		private readonly IWebHelper _webHelper;
		private readonly MetaTagManagerSettings _metaTagManagerSettings;
		private readonly Logger.ZENDATRALogger _logger;
		/// <summary>
		/// Copied from the plugin settings once, in the constructor; it gates every debug log
		/// write.
		/// </summary>
		private bool showDebugInfo = false;
		/// <summary>
		/// Null means the route has not been resolved yet for this instance. An object with Id 0
		/// means it was resolved but no meta tag applies. Because the lookup checks only for null,
		/// it runs at most once per instance.
		/// </summary>
		private MetaTagForCaching _metaTagForCaching = null;
		/// <summary>
		/// Query parameter name used twice: as a substring test on the lowercased page URL, and as
		/// the key read with QueryString&lt;int&gt;.
		/// </summary>
		private const string

			pg = "pagenumber";
		/// <summary>
		/// Starts at 1 and is overwritten only when the page number parses. A failed parse leaves
		/// the earlier value, so the page is not treated as a later page.
		/// </summary>
		private int secondPageNumber = 1;
		/// <summary>
		/// These three fields are set only at the end of fillMetaTagForCachingAsync and are passed
		/// to ReplaceTokensAsync, so they are valid only after that call.
		/// </summary>
		private MetaTagType _currentMetaTagType = MetaTagType.HomePage;
		private int _currentEntityId = 0;
		private string queryString = "";

		#endregion

		#region Ctor

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="appSettings">App settings</param>
		/// <param name="commonSettings">Common settings</param>
		/// <param name="actionContextAccessor">Action context accessor</param>
		/// <param name="fileProvider">File provider</param>
		/// <param name="staticCacheManager">Static cache manager</param>
		/// <param name="urlHelperFactory">URL helper factory</param>
		/// <param name="urlRecordService">URL record service</param>
		/// <param name="webHostEnvironment">Hosting environment</param>
		/// <param name="seoSettings">SEO settings</param>
		public MetaTagPageHeadBuilder(
			AppSettings appSettings,
			CommonSettings commonSettings,
			IActionContextAccessor actionContextAccessor,
			INopFileProvider fileProvider,
			IStaticCacheManager staticCacheManager,
			IUrlHelperFactory urlHelperFactory,
			IUrlRecordService urlRecordService,
			IWebHostEnvironment webHostEnvironment,
			SeoSettings seoSettings,
			IStoreContext storeContext,
			IWorkContext workContext,
			IWebHelper webHelper,
			MetaTagManagerSettings metaTagManagerSettings) : base(
				appSettings,
				commonSettings,
				actionContextAccessor,
				fileProvider,
				staticCacheManager,
				urlHelperFactory,
				urlRecordService,
				webHostEnvironment,
				seoSettings
				)
		{
			this._appSettings = appSettings;
			this._commonSettings = commonSettings;
			this._actionContextAccessor = actionContextAccessor;
			this._fileProvider = fileProvider;
			this._staticCacheManager = staticCacheManager;
			this._urlHelperFactory = urlHelperFactory;
			this._urlRecordService = urlRecordService;
			this._webHostEnvironment = webHostEnvironment;
			this._seoSettings = seoSettings;
			this._storeContext = storeContext;
			this._workContext = workContext;
			this._webHelper = webHelper;
			this._metaTagManagerSettings = metaTagManagerSettings;
			// The setting is read at construction, so a changed value affects only builders
			// created afterwards.
			this.showDebugInfo = _metaTagManagerSettings.showDebugInfo;
			// The logger gets the same flag as the builder.
			this._logger = new Logger.ZENDATRALogger(this.showDebugInfo);
		}
		/// <summary>
		/// Writes only when debug info is enabled. Some callers also test the flag first, which
		/// skips building the message string.
		/// </summary>
		private async Task writeMessageAsync(string message)
		{
			if (showDebugInfo)
				await _logger.LogMessageAsync(message);
		}
		/// <summary>
		/// Get URL helper
		/// </summary>
		/// <returns></returns>
		protected virtual IUrlHelper GetUrlHelper()
		{
			// Builds the helper from the current action context; its route data drives the page
			// classification.
			return _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
		}

		

		/// <summary>
		/// Gets current metaTagType
		/// </summary>
		private async Task<(MetaTagType? currentMetaTagType, string controller, string action, int entityId, string queryString)> getCurrentMetaTagTypeAsync()
		{
			var controller = "";
			var action = "";
			int entityId = 0;
			string queryString = "";
			try
			{
				var urlHelper = GetUrlHelper();
				var currentRoute = urlHelper.ActionContext.RouteData;
				// A null route value casts to null and is caught by the empty check below. A
				// non-string value makes the cast throw, and the catch turns that into a null
				// result.
				controller = (string)currentRoute.Values["controller"];
				action = (string)currentRoute.Values["action"];
				if (String.IsNullOrEmpty(controller) || String.IsNullOrEmpty(action))
				{
					return (null, controller, action, entityId, queryString);
				}
				//Product page
				if (controller.Equals("Product", StringComparison.InvariantCultureIgnoreCase)
					|| controller.Equals("Products", StringComparison.InvariantCultureIgnoreCase))
				{
					if (action.Equals("ProductDetails", StringComparison.InvariantCultureIgnoreCase))
					{
						// This unbox needs productId to be a boxed int. A missing or differently
						// typed value throws, and the catch returns a null type.
						entityId = (int)urlHelper.ActionContext.RouteData.Values["productId"];
						return (MetaTagType.Product, controller, action, entityId, queryString);
					}

					if (action.Equals("NewProducts", StringComparison.InvariantCultureIgnoreCase))
					{
						return (MetaTagType.NewProducts, controller, action, entityId, queryString);
					}

					// Here productId is read as a string and parsed. On a failed parse TryParse
					// sets entityId to 0, and the route drops through to Custom.
					if (action.Equals("ProductReviews", StringComparison.InvariantCultureIgnoreCase) && int.TryParse((string)urlHelper.ActionContext.RouteData.Values["productId"], out entityId))
					{
						return (MetaTagType.ProductReviewPage, controller, action, entityId, queryString);
					}
					return (MetaTagType.Custom, controller, action, entityId, queryString);
				}
				//Category,Manufacturer,Vendor,SearchPage,ProductTagPage
				if (controller.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase)
					|| controller.Equals("Common", StringComparison.InvariantCultureIgnoreCase))
				{
					if (action.Equals("Category", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["categoryId"];
						return (MetaTagType.Category, controller, action, entityId, queryString);
					}
					if (action.Equals("Manufacturer", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["manufacturerId"];
						return (MetaTagType.Manufacturer, controller, action, entityId, queryString);
					}
					if (action.Equals("Vendor", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["vendorId"];
						return (MetaTagType.Vendor, controller, action, entityId, queryString);
					}
					if (action.Equals("Search", StringComparison.InvariantCultureIgnoreCase))
					{
						return (MetaTagType.SearchPage, controller, action, entityId, queryString);
					}
					if (action.Equals("ProductsByTag", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["productTagId"];
						return (MetaTagType.ProductTagPage, controller, action, entityId, queryString);
					}
					return (MetaTagType.Custom, controller, action, entityId, queryString);
				}
				//HomePage
				if (controller.Equals("Home", StringComparison.InvariantCultureIgnoreCase)
					&& action.Equals("Index", StringComparison.InvariantCultureIgnoreCase)
					)
				{
					return (MetaTagType.HomePage, controller, action, entityId, queryString);
				}
				//Collection
				if (controller.Equals("Collection", StringComparison.InvariantCultureIgnoreCase)
					&& action.Equals("Details", StringComparison.InvariantCultureIgnoreCase)
					)
				{
					entityId = (int)urlHelper.ActionContext.RouteData.Values["collectionId"];
					return (MetaTagType.Collection, controller, action, entityId, queryString);
				}
				if (controller.Equals("Common", StringComparison.InvariantCultureIgnoreCase)
					&& action.Equals("ContactUs", StringComparison.InvariantCultureIgnoreCase)
					)
				{
					return (MetaTagType.ContactUs, controller, action, entityId, queryString);
				}
				//Blogs
				if (controller.Equals("Blogs", StringComparison.InvariantCultureIgnoreCase))
				{
					if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
					{
						return (MetaTagType.BlogsTopPage, controller, action, entityId, queryString);
					}
					if (action.Equals("ListByDate", StringComparison.InvariantCultureIgnoreCase))
					{
						// The month value goes into queryString, not entityId, so the cache key
						// and token replacement can tell months apart while entityId stays 0.
						queryString = (string)urlHelper.ActionContext.RouteData.Values["monthYear"];
						return (MetaTagType.BlogByMonthPage, controller, action, entityId, queryString);
					}
					if (action.Equals("BlogPost", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["blogPostId"];
						return (MetaTagType.BlogsOnePage, controller, action, entityId, queryString);
					}
					if (action.Equals("BlogsByTag", StringComparison.InvariantCultureIgnoreCase))
					{
						queryString = (string)urlHelper.ActionContext.RouteData.Values["tag"];
						return (MetaTagType.BlogPostTagPage, controller, action, entityId, queryString);
					}
					return (MetaTagType.Custom, controller, action, entityId, queryString);
				}
				//News
				if (controller.Equals("News", StringComparison.InvariantCultureIgnoreCase))
				{
					if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
					{
						return (MetaTagType.NewsTopPage, controller, action, entityId, queryString);
					}
					if (action.Equals("NewsItem", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["newsItemId"];
						return (MetaTagType.NewsOnePage, controller, action, entityId, queryString);
					}
					return (MetaTagType.Custom, controller, action, entityId, queryString);
				}
				//Articles
				if (controller.Equals("Articles", StringComparison.InvariantCultureIgnoreCase))
				{
					if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
					{
						return (MetaTagType.ArticleTopPage, controller, action, entityId, queryString);
					}
					if (action.Equals("Article", StringComparison.InvariantCultureIgnoreCase))
					{
						entityId = (int)urlHelper.ActionContext.RouteData.Values["articleId"];
						return (MetaTagType.ArticleOnePage, controller, action, entityId, queryString);
					}
					return (MetaTagType.Custom, controller, action, entityId, queryString);
				}
				// Any other controller, such as a topic or plugin page, is treated as Custom.
				return (MetaTagType.Custom, controller, action, entityId, queryString);
			}
			catch (Exception exc)
			{
				// Errors only reach the log when debug info is on. Execution then falls through to
				// the null result, so the caller caches an empty entry and the page keeps its base
				// head values.
				if (showDebugInfo) await writeMessageAsync("Error MetaTagManager getCurrentMetaTagType: " + exc.Message);
			}
			return (null, controller, action, entityId, queryString);
		}

		/// <summary>
		/// Generate all title parts
		/// </summary>
		/// <param name="addDefaultTitle">A value indicating whether to insert the default title into the output HTML</param>
		/// <returns>Title</returns>
		public override string GenerateTitle(bool addDefaultTitle)
		{
			if(!_metaTagManagerSettings.Enabled)
			{
				return base.GenerateTitle(addDefaultTitle);
			}
			// The base API is synchronous, so the call blocks on the async version until it
			// finishes.
			return generateTitleAsync(addDefaultTitle).Result;
		}

		/// <summary>
		/// Generate all title parts
		/// </summary>
		/// <param name="addDefaultTitle">A value indicating whether to insert the default title into the output HTML</param>
		/// <returns>Title</returns>
		private async Task<string> generateTitleAsync(bool addDefaultTitle)
		{
			#region Generate Localized MetaTag Seo

			// Resolves the page and its meta tag on the first call only. Description and keywords
			// generation reuse the same result.
			await fillMetaTagForCachingAsync();

			// Id 0 covers both an unclassified route and a page with no matching meta tag. A blank
			// template also keeps the base title.
			if (_metaTagForCaching == null || _metaTagForCaching.Id == 0 || String.IsNullOrWhiteSpace(_metaTagForCaching.MetaTitle))
			{
				return base.GenerateTitle(addDefaultTitle);
			}

			await writeMessageAsync(
						String.Format("MetaTagManager MetaTagForCaching not empty. ID: [{0}]", _metaTagForCaching.Id)
					);

			// Resolved from the engine container on each call instead of through the constructor.
			var tokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();
			// Tokens are resolved for the page type, entity and query string recorded by
			// fillMetaTagForCachingAsync, in the working language.
			var metaTagValue = await tokenProvider.ReplaceTokensAsync(this._currentMetaTagType, _metaTagForCaching.MetaTitle, this._currentEntityId, this.queryString, (await _workContext.GetWorkingLanguageAsync()).Id);


			// Both title placeholders become the base title. For example, if token replacement
			// leaves "Buy % Title % at % Store name %", the base title is "Shoes" and the store is
			// "Demo", the result is "Buy Shoes at Demo". A description placeholder in a title is
			// simply removed.
			if (metaTagValue.Contains("% MetaTitle %"))
				metaTagValue = metaTagValue.Replace("% MetaTitle %", base.GenerateTitle(addDefaultTitle));
			if (metaTagValue.Contains("% Title %"))
				metaTagValue = metaTagValue.Replace("% Title %", base.GenerateTitle(addDefaultTitle));
			if (metaTagValue.Contains("% Store name %"))
				metaTagValue = metaTagValue.Replace("% Store name %", (await _storeContext.GetCurrentStoreAsync()).Name);
			if (metaTagValue.Contains("% MetaDescription %"))
				metaTagValue = metaTagValue.Replace("% MetaDescription %", "");

			// If every part of the template resolved to nothing, the base title is used so the
			// title tag is never left blank.
			if (String.IsNullOrWhiteSpace(metaTagValue))
			{
				metaTagValue = base.GenerateTitle(addDefaultTitle);
			}
			return metaTagValue;
			#endregion
		}

		/// <summary>
		/// Generate all description parts
		/// </summary>
		/// <returns>Description</returns>
		public override string GenerateMetaDescription()
		{
			if (!_metaTagManagerSettings.Enabled)
			{
				return base.GenerateMetaDescription();
			}
			return generateMetaDescriptionAsync().Result;
		}

		/// <summary>
		/// Generate all description parts
		/// </summary>
		/// <returns>Description</returns>
		private async Task<string> generateMetaDescriptionAsync()
		{
			#region Generate Localized MetaTag Seo

			// Uses the same cached lookup as the title, so only the template chosen differs.
			await fillMetaTagForCachingAsync();

			if (_metaTagForCaching == null || _metaTagForCaching.Id == 0 || String.IsNullOrWhiteSpace(_metaTagForCaching.MetaDescription))
			{
				return base.GenerateMetaDescription();
			}

			await writeMessageAsync(
						String.Format("MetaTagManager MetaTagForCaching not empty. ID: [{0}]", _metaTagForCaching.Id)
					);

			var tokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();
			var metaTagValue = await tokenProvider.ReplaceTokensAsync(this._currentMetaTagType, _metaTagForCaching.MetaDescription, this._currentEntityId, this.queryString, (await _workContext.GetWorkingLanguageAsync()).Id);


			// % MetaDescription % becomes the base description. % MetaTitle % becomes the base
			// title, while % Title % calls this class's GenerateTitle, so it gets the configured,
			// token-replaced title when one exists. For example, a title template that resolves to
			// "Shoes - Demo" is inserted in full.
			if (metaTagValue.Contains("% MetaDescription %"))
				metaTagValue = metaTagValue.Replace("% MetaDescription %", base.GenerateMetaDescription());
			if (metaTagValue.Contains("% MetaTitle %"))
				metaTagValue = metaTagValue.Replace("% MetaTitle %", base.GenerateTitle(true));
			if (metaTagValue.Contains("% Title %"))
				metaTagValue = metaTagValue.Replace("% Title %", this.GenerateTitle(true));
			if (metaTagValue.Contains("% Store name %"))
				metaTagValue = metaTagValue.Replace("% Store name %", (await _storeContext.GetCurrentStoreAsync()).Name);

			// A blank result falls back to the base description.
			if (String.IsNullOrWhiteSpace(metaTagValue))
			{
				metaTagValue = base.GenerateMetaDescription();
			}
			return metaTagValue;
			#endregion
		}

		/// <summary>
		/// Generate all keyword parts
		/// </summary>
		/// <returns>Keyword</returns>
		public override string GenerateMetaKeywords()
		{
			if (!_metaTagManagerSettings.Enabled)
			{
				return base.GenerateMetaKeywords();
			}
			return generateMetaKeywordsAsync().Result;
		}

		/// <summary>
		/// Generate all keyword parts
		/// </summary>
		/// <returns>Keyword</returns>
		private async Task<string> generateMetaKeywordsAsync()
		{
			#region Generate Localized MetaTag Seo

			if (!_metaTagManagerSettings.Enabled)
			{
				return base.GenerateMetaKeywords();
			}

			await fillMetaTagForCachingAsync();

			if (_metaTagForCaching == null || _metaTagForCaching.Id == 0 || String.IsNullOrWhiteSpace(_metaTagForCaching.MetaKeywords))
			{
				return base.GenerateMetaKeywords();
			}

			await writeMessageAsync(
						String.Format("MetaTagManager MetaTagForCaching not empty. ID: [{0}]", _metaTagForCaching.Id)
					);

			var tokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();
			var metaTagValue = await tokenProvider.ReplaceTokensAsync(this._currentMetaTagType, _metaTagForCaching.MetaKeywords, this._currentEntityId, this.queryString, (await _workContext.GetWorkingLanguageAsync()).Id);


			// Placeholders follow the description rules: the keywords placeholder takes the base
			// keywords, % MetaTitle % the base title and % Title % this builder's own title.
			if (metaTagValue.Contains("% MetaKeywords %"))
				metaTagValue = metaTagValue.Replace("% MetaKeywords %", base.GenerateMetaKeywords());
			if (metaTagValue.Contains("% MetaTitle %"))
				metaTagValue = metaTagValue.Replace("% MetaTitle %", base.GenerateTitle(true));
			if (metaTagValue.Contains("% Title %"))
				metaTagValue = metaTagValue.Replace("% Title %", this.GenerateTitle(true));
			if (metaTagValue.Contains("% Store name %"))
				metaTagValue = metaTagValue.Replace("% Store name %", (await _storeContext.GetCurrentStoreAsync()).Name);

			// A blank result falls back to the base keywords.
			if (String.IsNullOrWhiteSpace(metaTagValue))
			{
				metaTagValue = base.GenerateMetaKeywords();
			}
			return metaTagValue;
			#endregion
		}

		/// <summary>
		/// Runs only while _metaTagForCaching is null. It classifies the route, detects a later
		/// listing page, builds a cache key, and loads or reuses the localized meta tag. It then
		/// stores the result and the route details in fields for the generators.
		/// </summary>
		private async Task fillMetaTagForCachingAsync()
		{
			if (_metaTagForCaching == null)
			{
				var cMetaTagType = await getCurrentMetaTagTypeAsync();
				// An unclassified route stores an empty object, so later calls skip the lookup and
				// the generators fall back to the base values.
				if (!cMetaTagType.currentMetaTagType.HasValue)
				{
					_metaTagForCaching = new MetaTagForCaching();
					return;
				}
				var currentMetaTagType = cMetaTagType.currentMetaTagType.Value;
				var controller = cMetaTagType.controller;
				var action = cMetaTagType.action;
				var entityId = cMetaTagType.entityId;
				var queryString = cMetaTagType.queryString;

				var secondPage = false;

				// Only listing-style pages are checked for paging. Product, blog post, news item,
				// article and other single-item pages always count as first pages.
				if(currentMetaTagType == MetaTagType.Category
					||currentMetaTagType == MetaTagType.Vendor
					||currentMetaTagType == MetaTagType.SearchPage
					||currentMetaTagType == MetaTagType.Manufacturer
					||currentMetaTagType == MetaTagType.BlogsTopPage
					||currentMetaTagType == MetaTagType.BlogByMonthPage
					||currentMetaTagType == MetaTagType.NewsTopPage
					||currentMetaTagType == MetaTagType.ArticleTopPage
					|| currentMetaTagType == MetaTagType.ProductTagPage
					|| currentMetaTagType == MetaTagType.BlogPostTagPage)
				{
					// The test runs on the full lowercased URL, query included. With
					// "?pagenumber=3" the value parses to 3 and secondPage becomes true. With
					// "pagenumber=1", or a value that fails to parse, it stays false.
					if ((_webHelper.GetThisPageUrl(true)??"").ToLower().Contains(pg))
					{
						try
						{
							secondPageNumber = _webHelper.QueryString<int>(pg);
						}
						catch{ }
						secondPage = secondPageNumber > 1;

					}
				}

				// The key varies by controller, action, working language, store, entity with query
				// string, and the later-page flag. For example, entity 5 with no query string
				// gives "5|", and a blog tag page gives "0|" followed by the tag. Pages 2 and up
				// share one entry, separate from page 1.
				var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.MetaTag_Page_CacheKey
																			, controller
																			, action
																			, (await _workContext.GetWorkingLanguageAsync()).Id
																			, (await _storeContext.GetCurrentStoreAsync()).Id
																			, entityId + "|" + queryString
																			,secondPage
																			);
				if (showDebugInfo) await writeMessageAsync(String.Format("MetaTagManager fillMetaTagForCaching cacheKey [{0}] ", cacheKey));

				// The factory runs only on a cache miss. It always returns an object, with Id 0
				// when no meta tag was found.
				var model = await _staticCacheManager.GetAsync(cacheKey, async () =>
				{
					var metaTagForCaching = new MetaTagForCaching();
					// The service lookup gets the page type, route, entity, store and later-page
					// flag but not queryString. Month and tag pages with the same entity therefore
					// share one meta tag and differ only after token replacement.
					var metaTag = await EngineContext.Current
					.Resolve<IMetaTagManagerService>()
						.GetMetaTagByPageAsync(
							currentMetaTagType,
							controller,
							action,
							entityId,
							(await _storeContext.GetCurrentStoreAsync()).Id,
							secondPage);

					
					if (metaTag != null)
					{
						if(showDebugInfo) await writeMessageAsync(string.Format("MetaTagManager from cache metaTag NOT null: [ID: {0} Title: {1}  Desc: {2}   Keywords: {3}]", metaTag.Id, metaTag.MetaTitle, metaTag.MetaDescription, metaTag.MetaKeywords));
						metaTagForCaching.Id = metaTag.Id;
						// Each field is localized to the working language with both flags set, so
						// a missing translation falls back to the stored default text. The cache
						// key includes the language, so each language keeps its own entry.
						metaTagForCaching.MetaTitle = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(metaTag, x => x.MetaTitle, (await _workContext.GetWorkingLanguageAsync()).Id, true, true);
						metaTagForCaching.MetaKeywords = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(metaTag, x => x.MetaKeywords, (await _workContext.GetWorkingLanguageAsync()).Id, true, true);
						metaTagForCaching.MetaDescription = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(metaTag, x => x.MetaDescription, (await _workContext.GetWorkingLanguageAsync()).Id, true, true);
						if (showDebugInfo) await writeMessageAsync(string.Format("MetaTagManager from cache metaTagForCaching NOT null: [ID: {0} Title: {1}  Desc: {2}   Keywords: {3}]", metaTagForCaching.Id, metaTagForCaching.MetaTitle, metaTagForCaching.MetaDescription, metaTagForCaching.MetaKeywords));
					}
					else
					{
						if (showDebugInfo) await writeMessageAsync("MetaTagManager from cache metaTag is NULL");
					}
					return metaTagForCaching;
				});


				// These fields are assigned only after the lookup completes, from the same
				// classification that built the cache key, so the token replacement always matches
				// the cached meta tag.
				_currentEntityId = entityId;
				this.queryString = queryString;
				_currentMetaTagType = currentMetaTagType;
				_metaTagForCaching = model;
			}
		}
		#endregion
	}
}
