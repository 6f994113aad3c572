/*
 * Replaces the page title, meta description and meta keywords that the base nopCommerce HTML
 * helper renders with values from meta tags set up for the current page, and uses the base output
 * whenever the plugin is disabled or no usable tag exists. The first of the three public overrides
 * called on an instance runs InitMetaTagAsync. That method reads the route through
 * GetPageInfoAsync to get a page type, entity id and slug, then loads a localized
 * MetaTagForCaching through the static cache and keeps it, with the page data, in instance fields.
 * Each override then expands tokens through IMetaTagTokenProvider, fills in its own %...%
 * placeholders and HTML-encodes the result once.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Infrastructure.Cache;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using System.Text.Encodings.Web;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.UI;
using WebOptimizer;
using Nop.Services.Localization;


namespace MelveVo.Plugin.Misc.MetaTagManager.Services;

/// <summary>
/// Each override checks _settings.Enabled first, so when the plugin is off, every call goes
/// straight to NopHtmlHelper.
/// </summary>
public class MetaTagNopHtmlHelper : NopHtmlHelper
{
    #region Fields

    /// <summary>
    /// Query-string key for the listing page; GenerateTitleAsync and the other overrides insert its
    /// value wherever %page.no% appears.
    /// </summary>
    const string PAGE_NUMBER = "pagenumber";
    
    
    
    private readonly AppSettings _appSettings;
    private readonly HtmlEncoder _htmlEncoder;
    private readonly IActionContextAccessor _actionContextAccessor;
    private readonly IAssetPipeline _assetPipeline;
    private readonly Lazy<ILocalizationService> _localizationService;
    private readonly IStoreContext _storeContext;
    private readonly IUrlHelperFactory _urlHelperFactory;
    private readonly IWebHostEnvironment _webHostEnvironment;
    private readonly SeoSettings _seoSettings;
    private readonly IStaticCacheManager _staticCacheManager;
    private readonly IWorkContext _workContext;
    private readonly IWebHelper _webHelper;
    private readonly MetaTagManagerSettings _settings;
    /// <summary>
    /// Built in the constructor from the debug flag, not injected; it is only used through
    /// LogMessageAsync.
    /// </summary>
    private readonly MelveVo.Plugin.Misc.MetaTagManager.Logger.ZENDATRALogger _ZENDATRALogger;

    private bool _debugmode;
    /// <summary>
    /// Stays null until InitMetaTagAsync finishes, and is non-null after that, so each override
    /// uses null to tell whether the lookup has already run on this instance.
    /// </summary>
    private MetaTagForCaching? _metaTagForCaching;
    /// <summary>
    /// Set together with _customPageSlug and _metaTagType at the end of InitMetaTagAsync and passed
    /// to the token provider. They keep their defaults when no page type was found, but then
    /// _metaTagForCaching.Id is 0 and the overrides never read them.
    /// </summary>
    private int _entityId = 0;
    /// <summary>
    /// Stays 1 unless a paged listing's query string holds a readable page number; it is used for
    /// %page.no% replacement.
    /// </summary>
    private int _pageNo = 1;
    private MetaTagType _metaTagType = MetaTagType.HomePage;
    private string _customPageSlug = "";
    
    #endregion

    #region Ctor
    public MetaTagNopHtmlHelper(AppSettings appSettings,
            HtmlEncoder htmlEncoder,
            IActionContextAccessor actionContextAccessor,
            IAssetPipeline assetPipeline,
            Lazy<ILocalizationService> localizationService,
            IStoreContext storeContext,
            IUrlHelperFactory urlHelperFactory,
            IWebHostEnvironment webHostEnvironment,
            SeoSettings seoSettings,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext,
            IWebHelper webHelper,
            MetaTagManagerSettings metaTagManagerSettings) : base(appSettings, htmlEncoder, actionContextAccessor,
            assetPipeline, localizationService, storeContext, urlHelperFactory,
            webHostEnvironment, seoSettings)
    {
        _appSettings = appSettings;
        _htmlEncoder = htmlEncoder;
        _actionContextAccessor = actionContextAccessor;
        _localizationService = localizationService;
        _assetPipeline = assetPipeline;
        _storeContext = storeContext;
        _urlHelperFactory = urlHelperFactory;
        _webHostEnvironment = webHostEnvironment;
        _seoSettings = seoSettings;
        _staticCacheManager = staticCacheManager;
        _workContext = workContext;
        _webHelper = webHelper;
        _settings = metaTagManagerSettings;

        //turn on/off debug mode
        _debugmode = _settings.showDebugInfo;
        //logger
        _ZENDATRALogger = new MelveVo.Plugin.Misc.MetaTagManager.Logger.ZENDATRALogger(_debugmode);
    }

    #endregion 

    #region Utilities

 
    /// <summary>
    /// The debug flag is checked both here and at most call sites; both checks read the same field,
    /// so either one alone decides whether anything is logged.
    /// </summary>
    private async Task LogMessageAsync(string message)
    {
        if(_debugmode)
            await _ZENDATRALogger.LogMessageAsync(message);
    }

    protected virtual IUrlHelper GetUrlHelper()
    {
        // Builds the helper from the current ActionContext; GetPageInfoAsync only uses it to reach
        // RouteData.
        return _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
    }

    private string GetHtmlContentAsString(IHtmlContent htmlContent)
    {
        //render tag helper
        using var textWriter = new StringWriter();
        // The writer gets the content encoded by HtmlEncoder.Default, so callers must HtmlDecode
        // the string before they insert it into a value that is encoded again later.
        htmlContent.WriteTo(textWriter, HtmlEncoder.Default);

        return textWriter.ToString();
    }


    /// <summary>
    /// Detect the type of page that is the user is on and
    /// gethe meta tag source from cache or database
    /// </summary>
    /// <returns></returns>
    private async Task InitMetaTagAsync()
    {

        // Each path out of this method leaves _metaTagForCaching non-null, either as an empty
        // object or the cached entry, so the overrides run it at most once per instance unless an
        // exception escapes it.
        MetaTagType? metaTagType;
        string? controller;
        string? action;
        int entityId;

        //initially get the values from the url path
       (metaTagType, controller, action, entityId, string custompageslug) =  await GetPageInfoAsync();

        if(!metaTagType.HasValue)
        {
            // An empty MetaTagForCaching has Id 0, which makes each override fall back to the base
            // output.
            _metaTagForCaching = new();
            return;
        }
        
        
        // Only the listing page types below can become a "second page"; for the others the key
        // always holds false and _pageNo stays 1.
        bool secondpage = false;
        // is second page/pg of a product category or manufacturer listing
        if(metaTagType.Value == MetaTagType.Category || metaTagType.Value == MetaTagType.Vendor  || metaTagType.Value == MetaTagType.SearchPage 
            || metaTagType.Value == MetaTagType.Manufacturer || metaTagType.Value == MetaTagType.BlogsTopPage
            || metaTagType.Value == MetaTagType.BlogByMonthPage || metaTagType.Value == MetaTagType.NewsTopPage
            || metaTagType.Value == MetaTagType.ArticleTopPage || metaTagType.Value == MetaTagType.ProductTagPage
            || metaTagType.Value == MetaTagType.BlogPostTagPage)
        {
            //a pagenumber= above 1 means we are on the second page onwards
            if ((_webHelper.GetThisPageUrl(true) ?? "").ToLower().Contains(PAGE_NUMBER + "="))
            {
                // If the parameter cannot be read as an int, the exception is swallowed and
                // _pageNo keeps its value, so secondpage is false.
                try
                {
                    _pageNo = _webHelper.QueryString<int>(PAGE_NUMBER);
                }
                catch { }
                
                // For example, ?pagenumber=3 sets _pageNo to 3 and secondpage to true, while
                // ?pagenumber=1 gives false and uses the same cache entry as the page with no
                // parameter.
                secondpage = _pageNo > 1;
            }


        }


        // The key holds controller, action, language, store, "entityId-slug" and the second-page
        // flag but not the page number. For category 5 on page 2 the entity part is "5-" and the
        // flag is true, so pages 2, 3 and so on share one entry, and %page.no% is filled in later
        // from _pageNo.
        var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.MetaTag_Page_CacheKey,
            controller, action,
            (await _workContext.GetWorkingLanguageAsync()).Id,
            (await _storeContext.GetCurrentStoreAsync()).Id,
            entityId.ToString() + "-" + custompageslug,
            secondpage
        );
        #region Debug Info
        if (_debugmode)
        {
            await LogMessageAsync($"MetaTagNopHtmlHelper:{cacheKey}");
        }
        #endregion

        // The factory only runs on a cache miss, so the service lookup and database query happen
        // once per key until the entry is removed. A page with no tag caches an empty object,
        // which spares later requests the query.
        var result = await _staticCacheManager.GetAsync(cacheKey, async () =>
        {
            var metaTagForCaching = new MetaTagForCaching();
            // Resolved from the engine inside the factory rather than injected, so it is only
            // created when the cache has no entry.
            var metaTagManagerService = EngineContext.Current.Resolve<IMetaTagManagerService>();

            // The store id and second-page flag passed here match the cache key, so the stored
            // object fits the exact key it is kept under.
            var metaTag = await metaTagManagerService.GetMetaTagByPageAsync(metaTagType.Value, controller,
                action, entityId, (await _storeContext.GetCurrentStoreAsync()).Id, secondpage);
            
           

            if (metaTag is not null)
            {
                #region Debug Info
                if (_debugmode)
                {
                    await LogMessageAsync($"MetaTagNopHtmlHelper:Meta Tag:{metaTag.Id}:{metaTag.MetaTitle}:{metaTag.MetaDescription}:{metaTag.MetaKeywords}");
                }
                #endregion

                var workingLanguage = await _workContext.GetWorkingLanguageAsync();
                metaTagForCaching.Id = metaTag.Id;

             
                // The values are localized for the working language, which is part of the cache
                // key, so each language gets its own cached entry.
                metaTagForCaching.MetaTitle= await _localizationService.Value.GetLocalizedAsync(metaTag, x => x.MetaTitle, workingLanguage.Id);
                metaTagForCaching.MetaKeywords = await _localizationService.Value.GetLocalizedAsync(metaTag, x => x.MetaKeywords, workingLanguage.Id);
                metaTagForCaching.MetaDescription = await _localizationService.Value.GetLocalizedAsync(metaTag, x => x.MetaDescription, workingLanguage.Id);
               
                
                #region Debug Info
                if (_debugmode)
                {
                    await LogMessageAsync($"MetaTagNopHtmlHelper:Meta Tag Data:{metaTagForCaching.Id}:{metaTagForCaching.MetaTitle}:{metaTagForCaching.MetaDescription}:{metaTagForCaching.MetaKeywords}");
                }
                #endregion
            }
            else
            {
                #region Debug Info
                if (_debugmode)
                {
                    await LogMessageAsync($"MetaTagNopHtmlHelper:No Meta Tag found for this page");
                }
                #endregion
            }

            // An empty object is also returned when no tag was found; Id stays 0 in that case.
            return metaTagForCaching;
        });
        _entityId = entityId;
        _customPageSlug = custompageslug;
        _metaTagType = metaTagType.Value;
        _metaTagForCaching = result;
    }

    /// <summary>
    /// Interpret controller and Method to figure out the page type
    /// </summary>
    /// <returns></returns>
    private async Task<(MetaTagType? metaTagType, string? controller, string? action, int entityId, string custompageslug)> GetPageInfoAsync()
    {
        // These defaults are what a caller gets for any value not set on the path taken, for
        // example entityId 0 and an empty slug for the home page.
        var controller = "";
        var action = "";
        var entityId = 0;
        var custompageslug = "";

        // Any exception while reading route values, such as a missing key or a value of another
        // type than the cast expects, is caught below and gives a null page type, which sends each
        // override back to the base output.
        try
        {
            var routeData = GetUrlHelper().ActionContext.RouteData;
            controller = (string)routeData.Values["controller"];
            action = (string)routeData.Values["action"];
           

            // Without both route values no page type can be chosen, so a null type is returned.
            if (string.IsNullOrEmpty(controller) || string.IsNullOrEmpty(action))
            {
                return (null, controller, action, entityId, custompageslug);
            }

            #region Catalog Pages 
            #region Catalog Collection

            // Checked before the general Catalog block so that the Collection action takes its id
            // from "collectionId".
            if (controller.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase) &&
                action.Equals("Collection", StringComparison.InvariantCultureIgnoreCase))
            {
                entityId = (int)routeData.Values["collectionId"];
                return (MetaTagType.Collection, controller, action, entityId, custompageslug);

            }
            #endregion 
            
            // catalog Product / NewProducts
            if (controller.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase) ||
                controller.Equals("Product", StringComparison.InvariantCultureIgnoreCase))
            {
                //catalog Product
                if (action.Equals("Product", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/Product/{productid}
                    entityId = (int)routeData.Values["productId"];
                    // Product-detail pages take the id straight from the "productId" route value.
                    return (MetaTagType.Product, controller, action, entityId, custompageslug);
                }

                //catalog NewProducts
                if (action.Equals("NewProducts", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/NewProducts
                    return (MetaTagType.NewProducts, controller, action, entityId, custompageslug);
                }

                //catalog product details review page
                if (action.Equals("ProductReviews", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/ProductReviews/{productid}
                    if (int.TryParse((string)routeData.Values["productId"], out entityId))
                    {
                        // Here the route value is parsed as a string. If parsing fails, the
                        // Catalog controller falls through to the next block and ends as Custom,
                        // and the Product controller returns Custom below.
                        return (MetaTagType.ProductReviewPage, controller, action, entityId, custompageslug);
                    }
                }

                // A Catalog request with an unmatched action goes on to the category/manufacturer
                // block; any other controller that reaches this point (only Product) stops here as
                // Custom.
                if (!controller.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (MetaTagType.Custom, controller, action, entityId, custompageslug);
                }
            }

            // catalog Category / Manufacturer / Vendor / Search Page
            if (controller.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase) ||
                controller.Equals("Category", StringComparison.InvariantCultureIgnoreCase) ||
                controller.Equals("Manufacturer", StringComparison.InvariantCultureIgnoreCase))
            {
                //catalog Category
                if (action.Equals("Category", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/Category/{categoryid} classic seo mode url
                    entityId = (int)routeData.Values["categoryId"];

                    // Category is one of the listing types that InitMetaTagAsync checks for a
                    // pagenumber parameter.
                    return (MetaTagType.Category, controller, action, entityId, custompageslug);
                }

                //catalog Manufacturer
                if (action.Equals("Manufacturer", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/Manufacturer/{manufacturerid} classic seo mode url
                    entityId = (int)routeData.Values["manufacturerId"];

                    return (MetaTagType.Manufacturer, controller, action, entityId, custompageslug);
                }

                //catalog Vendor
                if (action.Equals("Vendor", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/Vendor/{vendorid} classic seo mode url
                    entityId = (int)routeData.Values["vendorId"];

                    return (MetaTagType.Vendor, controller, action, entityId, custompageslug);
                }
                //catalog search page
                if (action.Equals("Search", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (MetaTagType.SearchPage, controller, action, entityId, custompageslug);
                }

                //catalog ProductTag
                if (action.Equals("ProductsByTag", StringComparison.InvariantCultureIgnoreCase))
                {
                    //catalog/ProductsByTag/{productTagId}
                    entityId = (int)routeData.Values["productTagId"];

                    return (MetaTagType.ProductTagPage, controller, action, entityId, custompageslug);
                }

                // Catalog, Category and Manufacturer requests with any other action end here, so
                // the Home and Common checks below are never reached for these controllers.
                return (MetaTagType.Custom, controller, action, entityId, custompageslug);

            }

            // catalog home
            if (controller.Equals("Home", StringComparison.InvariantCultureIgnoreCase) &&
                action.Equals("Index", StringComparison.InvariantCultureIgnoreCase))
            {
                //catalog home page
                return (MetaTagType.HomePage, controller, action, entityId, custompageslug);
            }

            // Only the ContactUs action of the Common controller is matched; other Common actions
            // reach the final Custom return.
            if (controller.Equals("Common", StringComparison.InvariantCultureIgnoreCase) &&
                action.Equals("ContactUs", StringComparison.InvariantCultureIgnoreCase))
            {

                return (MetaTagType.ContactUs, controller, action, entityId, custompageslug);
            }

            #endregion
            #region Blog, News and Article Pages

            //Blog Index
            if (controller.Equals("Blog", StringComparison.InvariantCultureIgnoreCase))
            {
                if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (MetaTagType.BlogsTopPage, controller, action, entityId, custompageslug);
                }

                //Blogs by year/month
                if (action.Equals("ByMonth", StringComparison.InvariantCultureIgnoreCase))
                {
                    // By-month pages have no numeric id; the route's date value becomes the slug,
                    // and the slug is part of the cache key and is passed to the token provider.
                    custompageslug = (string)routeData.Values["dateValue"];

                    return (MetaTagType.BlogByMonthPage, controller, action, entityId, custompageslug);
                }

                //Blog Details
                if (action.Equals("BlogPost", StringComparison.InvariantCultureIgnoreCase))
                {
                    entityId = (int)routeData.Values["blogPostId"];

                    return (MetaTagType.BlogsOnePage, controller, action, entityId, custompageslug);
                }

                //Blog Tag
                if (action.Equals("BlogByTag", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Tag pages use the tag text as the slug, so each tag gets its own cache
                    // entry.
                    custompageslug = (string)routeData.Values["tag"];

                    return (MetaTagType.BlogPostTagPage, controller, action, entityId, custompageslug);
                }

                // Other Blog actions are grouped as Custom, keyed only by controller and action.
                return (MetaTagType.Custom, controller, action, entityId, custompageslug);
            }

            if (controller.Equals("News", StringComparison.InvariantCultureIgnoreCase))
            {
                //News List
                if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (MetaTagType.NewsTopPage, controller, action, entityId, custompageslug);
                }

                //News Details
                if (action.Equals("NewsItem", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The news item id becomes the entity id, so each item gets its own cache
                    // entry.
                    entityId = (int)routeData.Values["newsItemId"];

                    return (MetaTagType.NewsOnePage, controller, action, entityId, custompageslug);
                }

                return (MetaTagType.Custom, controller, action, entityId, custompageslug);
            }

            if (controller.Equals("Articles", StringComparison.InvariantCultureIgnoreCase))
            {
                //Articles List
                if (action.Equals("List", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (MetaTagType.ArticleTopPage, controller, action, entityId, custompageslug);
                }

                //Articles Details
                if (action.Equals("ArticleDetails", StringComparison.InvariantCultureIgnoreCase))
                {
                    // As with news items, each article is keyed by its id.
                    entityId = (int)routeData.Values["articleId"];

                    return (MetaTagType.ArticleOnePage, controller, action, entityId, custompageslug);
                }

                return (MetaTagType.Custom, controller, action, entityId, custompageslug);
            }
            #endregion

            // Any controller not matched above is treated as Custom, and its tag is looked up by
            // controller and action with entity id 0.
            return (MetaTagType.Custom, controller, action, entityId, custompageslug);

        }
        catch (Exception ex)
        {
            //log any error
            if (_debugmode)
            {
                await LogMessageAsync("MetaTagNopHtmlHelper:" + ex.Message);
                
            }
        }

        // Only reached after a caught exception, since each path through the try block returns.
        return (null, controller, action, entityId, custompageslug);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Order of steps: make sure the meta tag is loaded, fall back if it has no title, expand
    /// provider tokens, fill the store-name, page-number and library-name placeholders, then encode
    /// once. An empty result after these steps also falls back to the base title.
    /// </summary>
    public override async Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "")
    {
        if (!_settings.Enabled)
        {
            return await base.GenerateTitleAsync(addDefaultTitle, part);
        }
        // it looks inefficient but we need get metatag from cache only once per each request
        if (_metaTagForCaching is null)
        {
            await InitMetaTagAsync();
        }

        // Id 0 means no tag was found, and a blank title means the tag does not set one; both
        // cases keep the default title.
        if(_metaTagForCaching is null || _metaTagForCaching.Id is 0 || string.IsNullOrWhiteSpace(_metaTagForCaching.MetaTitle))
        {
            //or get the original value
            return await base.GenerateTitleAsync(addDefaultTitle, part);
        }

        #region Debug Info
        if (_debugmode)
        {
            await LogMessageAsync($"GenerateTitleAsync:{_metaTagForCaching.Id}");
        }
        #endregion

        var metaTagTokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();

        // The token provider gets the page type, entity id and slug kept by InitMetaTagAsync, so
        // its tokens refer to the entity on the current page.
        var replacedValue = await metaTagTokenProvider.ReplaceTokensAsync(_metaTagType, _metaTagForCaching.MetaTitle, _entityId, _customPageSlug, (await _workContext.GetWorkingLanguageAsync()).Id);

        // Only these two spellings are matched. The base helper's full title, decoded from its
        // encoded HTML, takes the store-name placeholder's place.
        if (replacedValue.Contains("%store.name%") || replacedValue.Contains("%Store.Name%"))
        {
            var title = await base.GenerateTitleAsync(addDefaultTitle, part);
            // Decoded here because the base output is already encoded and the whole string is
            // encoded again on return; without this step, an ampersand would come out
            // double-encoded.
            var storetitle = System.Net.WebUtility.HtmlDecode(GetHtmlContentAsString(title));

            if (replacedValue.Contains("%store.name%"))
            {
                replacedValue = replacedValue.Replace("%store.name%", storetitle);
            }

            if (replacedValue.Contains("%Store.Name%"))
            {
                replacedValue = replacedValue.Replace("%Store.Name%", storetitle);
            }
        }

        if (replacedValue.Contains("%page.no%"))
        {
            // For example, a title "Shoes - Page %page.no%" on ?pagenumber=2 becomes "Shoes - Page
            // 2".
            replacedValue = replacedValue.Replace("%page.no%", _pageNo.ToString());
        }

        if(replacedValue.Contains("%library.name%"))
        {
            // This placeholder is removed, not filled in.
            replacedValue = replacedValue.Replace("%library.name%", "");
        }

        if (string.IsNullOrWhiteSpace(replacedValue)) return await base.GenerateTitleAsync(addDefaultTitle, part);

        // The string is encoded once here and wrapped as HtmlString so the view writes it without
        // encoding it again.
        return new HtmlString(this._htmlEncoder.Encode(replacedValue));


    }

    /// <summary>
    /// Follows the same load, fallback, token and encode steps as GenerateTitleAsync. Here
    /// %store.name% becomes the localized store name, not the base title.
    /// </summary>
    public override async Task<IHtmlContent> GenerateMetaDescriptionAsync(string part = "")
    {
        if (!_settings.Enabled)
        {
            return await base.GenerateMetaDescriptionAsync(part);
        }
        // it looks inefficient but we need get metatag from cache only once per each request
        if (_metaTagForCaching is null)
        {
            await InitMetaTagAsync();
        }

        if (_metaTagForCaching is null || _metaTagForCaching.Id is 0 || string.IsNullOrWhiteSpace(_metaTagForCaching.MetaDescription))
        {
            //or get the original value
            return await base.GenerateMetaDescriptionAsync(part);
        }

        #region Debug Info
        if (_debugmode)
        {
            await LogMessageAsync($"GenerateMetaDescriptionAsync:{_metaTagForCaching.Id}");
        }
        #endregion

        var metaTagTokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();

        var replacedValue = await metaTagTokenProvider.ReplaceTokensAsync(_metaTagType, _metaTagForCaching.MetaDescription, _entityId, _customPageSlug, (await _workContext.GetWorkingLanguageAsync()).Id);

        if (replacedValue.Contains("%store.name%"))
        {
            var store = await _storeContext.GetCurrentStoreAsync();
            // Uses the store's localized Name for the working language.
            var storename = await _localizationService.Value.GetLocalizedAsync(store, x => x.Name, (await _workContext.GetWorkingLanguageAsync()).Id);

            replacedValue = replacedValue.Replace("%store.name%", storename);
        }

        if (replacedValue.Contains("%meta.title%"))
        {
            // %meta.title% uses the base helper's title, without the plugin's override.
            var title = await base.GenerateTitleAsync(true, part);
            var metatitle = System.Net.WebUtility.HtmlDecode(GetHtmlContentAsString(title));

            replacedValue = replacedValue.Replace("%meta.title%", metatitle);
        }

        if (replacedValue.Contains("%page.title%"))
        {
            // %page.title% calls this class's own title override, so it gives the plugin's title
            // when one is set and the base title otherwise.
            var title = await GenerateTitleAsync(true, part);

            var metatitle = System.Net.WebUtility.HtmlDecode(GetHtmlContentAsString(title));

            replacedValue = replacedValue.Replace("%page.title%", metatitle);
        }

        if (replacedValue.Contains("%page.no%"))
        {
            replacedValue = replacedValue.Replace("%page.no%", _pageNo.ToString());
        }

        // If every token expanded to nothing, the base description is used.
        if (string.IsNullOrWhiteSpace(replacedValue)) return await base.GenerateMetaDescriptionAsync(part);

        return new HtmlString(this._htmlEncoder.Encode(replacedValue));
    }

    /// <summary>
    /// Same pattern as the description. Here %meta.title% and %Meta.Title% both take the base
    /// title, and %page.title% is not handled.
    /// </summary>
    public override async Task<IHtmlContent> GenerateMetaKeywordsAsync(string part)
    {
        if (!_settings.Enabled)
        {
            return await base.GenerateMetaKeywordsAsync(part);
        }

        // it looks inefficient but we need get metatag from cache only once per each request
        if (_metaTagForCaching is null)
        {
            await InitMetaTagAsync();
        }

        // A tag with blank keywords keeps the base keywords even when it sets a title or
        // description.
        if (_metaTagForCaching is null || _metaTagForCaching.Id is 0 || string.IsNullOrWhiteSpace(_metaTagForCaching.MetaKeywords))
        {
            //or get the original value
            return await base.GenerateMetaKeywordsAsync(part);
        }

        #region Debug Info
        if (_debugmode)
        {
            await LogMessageAsync($"GenerateMetaKeywordsAsync:{_metaTagForCaching.Id}");
        }
        #endregion

        var metaTagTokenProvider = EngineContext.Current.Resolve<IMetaTagTokenProvider>();

        var replacedValue = await metaTagTokenProvider.ReplaceTokensAsync(_metaTagType, _metaTagForCaching.MetaKeywords, _entityId, _customPageSlug, (await _workContext.GetWorkingLanguageAsync()).Id);

        if (replacedValue.Contains("%store.name%"))
        {
            var store = await _storeContext.GetCurrentStoreAsync();
            // As with the description, the localized store name replaces the placeholder.
            var storename = await _localizationService.Value.GetLocalizedAsync(store, x => x.Name, (await _workContext.GetWorkingLanguageAsync()).Id);

            replacedValue = replacedValue.Replace("%store.name%", storename);
        }

        if (replacedValue.Contains("%meta.title%") || replacedValue.Contains("%Meta.Title%"))
        {
            // The base title is built once and used for both spellings of the placeholder.
            var title = await base.GenerateTitleAsync(true, part);
            var metatitle = System.Net.WebUtility.HtmlDecode(GetHtmlContentAsString(title));

            if (replacedValue.Contains("%meta.title%"))
            {
                replacedValue = replacedValue.Replace("%meta.title%", metatitle);
            }

            if (replacedValue.Contains("%Meta.Title%"))
            {
                replacedValue = replacedValue.Replace("%Meta.Title%", metatitle);
            }
        }

        if (replacedValue.Contains("%page.no%"))
        {
            // Uses the page number read in InitMetaTagAsync, which is 1 when the page has none.
            replacedValue = replacedValue.Replace("%page.no%", _pageNo.ToString());
        }

        if (string.IsNullOrWhiteSpace(replacedValue)) return await base.GenerateMetaKeywordsAsync(part);

        // Encoded once, like the title and description outputs.
        return new HtmlString(this._htmlEncoder.Encode(replacedValue));
    }
    #endregion 
}
