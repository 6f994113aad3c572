/*
 * Fills percent-delimited placeholder tokens in meta tag templates with values from the current
 * store, catalog entities, vendors, product tags, blog posts and news items. It also lists which
 * tokens each meta tag type accepts. ReplaceTokensAsync chooses a branch by meta tag type and
 * loads the entity named by id, or reads strid for blog tag and month pages. It replaces the
 * entity tokens it finds, then always passes the string to ReplaceAsync for the four store-wide
 * tokens. GetMetaTagTokens builds the matching token list for a type, always starting with those
 * same four store tokens.
 */
using Nop.Core.Domain.Stores;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Vendors;
using Nop.Services.Blogs;
using Nop.Services.News;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Core;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
    /// <summary>
    /// Represents the meta tag token provider
    /// </summary>
    public class MetaTagTokenProvider : IMetaTagTokenProvider
    {
        #region Fields
        /// <summary>
        /// Injected services are used directly, while product, product tag, vendor, blog and news
        /// services are resolved from EngineContext.Current inside ReplaceTokensAsync each time
        /// their branch runs.
        /// </summary>
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly ILocalizationService _localizationService;
        private readonly IStoreContext _storeContext;
        /// <summary>
        /// Assigned in the constructor; none of the methods shown here read it.
        /// </summary>
        private readonly SeoSettings _seoSettings;

        /// <summary>
        /// Plugin settings; the constructor reads only the debug flag from them.
        /// </summary>
        private readonly MetaTagManagerSettings _metaTagManagerSettings;

        private readonly ZENDATRALogger _logger;
        /// <summary>
        /// Copied from the settings once in the constructor, so a later settings change does not
        /// affect an existing instance's logging.
        /// </summary>
        private bool showDebugInfo = false;
        #endregion

        #region Ctor

        /// <summary>
        /// All dependencies are stored as given; the logger is built here rather than injected,
        /// using the debug flag read just before it.
        /// </summary>
        public MetaTagTokenProvider(ICategoryService categoryService,
            IManufacturerService manufacturerService,
            ILocalizationService localizationService,
            IStoreContext storeContext,
            SeoSettings seoSettings,
            MetaTagManagerSettings metaTagManagerSettings)
        {
            this._categoryService = categoryService;
            this._manufacturerService = manufacturerService;
            this._localizationService = localizationService;
            this._storeContext = storeContext;
            this._seoSettings = seoSettings;
            this._metaTagManagerSettings = metaTagManagerSettings;

            // Must be read before the logger is created on the next line, because the logger
            // receives this flag.
            this.showDebugInfo = _metaTagManagerSettings.showDebugInfo;
            _logger = new ZENDATRALogger(this.showDebugInfo);
        }

        /// <summary>
        /// Forwards to the logger only when the debug flag is on, so with debug off messages are
        /// dropped before they reach the logger.
        /// </summary>
        private async Task LogMessageAsync(string message)
        {
            if (this.showDebugInfo)
                await _logger.LogMessageAsync(message);

        }
        #endregion

        #region Utilities
        /// <summary>
        /// Replaces the four store-wide tokens with the store's localized name, default title,
        /// default meta description and default meta keywords for the given language. Each lookup
        /// runs only when its token is present. Because ReplaceTokensAsync calls this last, store
        /// tokens are also replaced when they appear inside text that an earlier entity replacement
        /// inserted. For example, a product meta title containing %StoreName% still ends up with
        /// the store name.
        /// </summary>
        protected virtual async Task<string> ReplaceAsync(string value, int languageId, Store store)
        {
            if (value.Contains("%StoreName%"))
                value = value.Replace("%StoreName%", await _localizationService.GetLocalizedAsync(store, x => x.Name, languageId));
            if (value.Contains("%DefaultMetaTitle%"))
                value = value.Replace("%DefaultMetaTitle%", await _localizationService.GetLocalizedAsync(store, x => x.DefaultTitle, languageId));
            if (value.Contains("%DefaultMetaDescription%"))
                value = value.Replace("%DefaultMetaDescription%", await _localizationService.GetLocalizedAsync(store, x => x.DefaultMetaDescription, languageId));
            if (value.Contains("%DefaultMetaKeywords%"))
                value = value.Replace("%DefaultMetaKeywords%", await _localizationService.GetLocalizedAsync(store, x => x.DefaultMetaKeywords, languageId));

            return value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replace meta tag tokens
        /// </summary>
        /// <param name="metaTagType">Meta tag type</param>
        /// <param name="value">String value in which the tokens will be replaced</param>
        /// <param name="id">Primary item identificator</param>
        /// <param name="strid">String item identificator</param>
        /// <param name="languageId">Language identifier</param>
        /// <returns>Meta tag with tokens replaced</returns>
        public virtual async Task<string> ReplaceTokensAsync(MetaTagType metaTagType, string value, int id, string strid, int languageId)
        {
            // Null, empty or whitespace-only templates are returned unchanged, before any store or
            // entity lookup.
            if (string.IsNullOrWhiteSpace(value))
                return value;

            // Loaded up front for every type so that the final store-token pass has a store even
            // when no entity branch matches.
            var store = await _storeContext.GetCurrentStoreAsync();


            // Types with no case here, such as search or top pages, skip straight to the
            // store-token pass. Entity branches whose lookup returns null leave their tokens in
            // the string unreplaced.
            switch (metaTagType)
            {
                // Product and product review pages share one branch; both treat id as a product
                // id.
                case MetaTagType.Product:
                case MetaTagType.ProductReviewPage:
                    var product = await EngineContext.Current.Resolve<IProductService>().GetProductByIdAsync(id);
                    if (product != null)
                    {
                        // Each Contains check guards a Replace so that a localization or database
                        // lookup is made only when the template uses that token.
                        if (value.Contains("%ProductName%"))
                        {
                            var productName = await _localizationService.GetLocalizedAsync(product, x => x.Name, languageId);
                            value = value.Replace("%ProductName%", productName);
                        }
                            

                        // These three tokens take the product's own localized meta title, keywords
                        // and description.
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", await _localizationService.GetLocalizedAsync(product, x => x.MetaTitle, languageId));
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", await _localizationService.GetLocalizedAsync(product, x => x.MetaKeywords, languageId));
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", await _localizationService.GetLocalizedAsync(product, x => x.MetaDescription, languageId));

                        // These raw product fields are not localized. A null field removes the
                        // token, since string.Replace treats a null replacement as empty.
                        if (value.Contains("%MPN%"))
                            value = value.Replace("%MPN%", product.ManufacturerPartNumber);
                        if (value.Contains("%Gtin%"))
                            value = value.Replace("%Gtin%", product.Gtin);
                        if (value.Contains("%SKU%"))
                            value = value.Replace("%SKU%", product.Sku);
                        // Tag names are joined with a comma and space, so tags A and B give "A,
                        // B", and a product with no tags gives an empty string.
                        if (value.Contains("%ProductTags%"))
                            value = value.Replace("%ProductTags%", string.Join(", ", (await EngineContext.Current.Resolve<IProductTagService>().GetAllProductTagsByProductIdAsync(product.Id)).Select(tag => tag.Name)));

                        // The category mapping lookup runs once here and serves all four
                        // %ProductCategory...% tokens, instead of running once per token.
                        if (value.Contains("%ProductCategory%") || value.Contains("%ProductCategoryMetaTitle%") || value.Contains("%ProductCategoryMetaKeywords%") || value.Contains("%ProductCategoryMetaDescription%"))
                        {
                            Category productCategory = null;
                            var categories = await _categoryService.GetProductCategoriesByProductIdAsync(product.Id);
                            // Picks the mapping with the lowest DisplayOrder. OrderBy is stable,
                            // so among equal DisplayOrder values the order returned by the service
                            // decides.
                            var tempCategory = categories.OrderBy(p => p.DisplayOrder).FirstOrDefault();

                            if (tempCategory != null)
                                productCategory = await _categoryService.GetCategoryByIdAsync(tempCategory.CategoryId);

                            // When the product has no category mapping, or the category cannot be
                            // loaded, each of these tokens is replaced with an empty string rather
                            // than left in the text.
                            if (value.Contains("%ProductCategory%"))
                            {
                                if (productCategory != null)
                                {
                                    value = value.Replace("%ProductCategory%", await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductCategory%", "");
                                }
                            }
                            if (value.Contains("%ProductCategoryMetaTitle%"))
                            {
                                if (productCategory != null)
                                {
                                    value = value.Replace("%ProductCategoryMetaTitle%", await _localizationService.GetLocalizedAsync(productCategory, x => x.MetaTitle, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductCategoryMetaTitle%", "");
                                }
                            }
                            if (value.Contains("%ProductCategoryMetaKeywords%"))
                            {
                                if (productCategory != null)
                                {
                                    value = value.Replace("%ProductCategoryMetaKeywords%", await _localizationService.GetLocalizedAsync(productCategory, x => x.MetaKeywords, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductCategoryMetaKeywords%", "");
                                }
                            }
                            if (value.Contains("%ProductCategoryMetaDescription%"))
                            {
                                if (productCategory != null)
                                {
                                    value = value.Replace("%ProductCategoryMetaDescription%", await _localizationService.GetLocalizedAsync(productCategory, x => x.MetaDescription, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductCategoryMetaDescription%", "");
                                }
                            }
                        }

                        // These tokens use the top-level ancestor of the product's first category
                        // instead of that category itself.
                        if (value.Contains("%CategoryName%") || value.Contains("%ZENDATRACategoryMetaTitle%") || value.Contains("%ZENDATRACategoryMetaKeywords%") || value.Contains("%ZENDATRACategoryMetaDescription%"))
                        {
                            Category rootCategory = null;
                            var rootCategories = await _categoryService.GetProductCategoriesByProductIdAsync(product.Id);
                            // Same first-by-DisplayOrder choice as above, so both category token
                            // groups start from the same mapping.
                            var firstCategory = rootCategories.OrderBy(p => p.DisplayOrder).FirstOrDefault();

                            if (firstCategory != null)
                                rootCategory = await _categoryService.GetCategoryByIdAsync(firstCategory.CategoryId);

                            // Climbs parent links until a category with ParentCategoryId 0 is
                            // reached. For a product whose first category is Shoes, under Apparel
                            // with parent 0, %ProductCategory% gives Shoes and %CategoryName%
                            // gives Apparel. If a parent id cannot be loaded, rootCategory becomes
                            // null and the tokens below are emptied.
                            while (rootCategory != null && rootCategory.ParentCategoryId != 0)
                                rootCategory = await _categoryService.GetCategoryByIdAsync(rootCategory.ParentCategoryId);

                            // As with the product category tokens, a missing root category removes
                            // each token instead of leaving it in place.
                            if (value.Contains("%CategoryName%"))
                            {
                                if (rootCategory != null)
                                {
                                    var catName = await _localizationService.GetLocalizedAsync(rootCategory, x => x.Name, languageId);

                                    value = value.Replace("%CategoryName%", catName);
                                }
                                else
                                {
                                    value = value.Replace("%CategoryName%", "");
                                }
                            }
                            if (value.Contains("%ZENDATRACategoryMetaTitle%"))
                            {
                                if (rootCategory != null)
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaTitle%", await _localizationService.GetLocalizedAsync(rootCategory, x => x.MetaTitle, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaTitle%", "");
                                }
                            }
                            if (value.Contains("%ZENDATRACategoryMetaKeywords%"))
                            {
                                if (rootCategory != null)
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaKeywords%", await _localizationService.GetLocalizedAsync(rootCategory, x => x.MetaKeywords, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaKeywords%", "");
                                }
                            }
                            if (value.Contains("%ZENDATRACategoryMetaDescription%"))
                            {
                                if (rootCategory != null)
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaDescription%", await _localizationService.GetLocalizedAsync(rootCategory, x => x.MetaDescription, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ZENDATRACategoryMetaDescription%", "");
                                }
                            }
                        }
                        // The first manufacturer mapping by DisplayOrder supplies all four
                        // manufacturer tokens. When there is no mapping or no manufacturer record,
                        // each present token is replaced with an empty string.
                        if (value.Contains("%ProductManufacturer%") || value.Contains("%ProductManufacturerMetaTitle%") || value.Contains("%ProductManufacturerMetaKeywords%") || value.Contains("%ProductManufacturerMetaDescription%"))
                        {
                            var manufacturers = await _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id);
                            var tempManufacturer = manufacturers.OrderBy(p => p.DisplayOrder).FirstOrDefault();

                            Manufacturer productManufacturer = null;
                            if (tempManufacturer != null)
                                productManufacturer = await _manufacturerService.GetManufacturerByIdAsync(tempManufacturer.ManufacturerId);

                            if (value.Contains("%ProductManufacturer%"))
                            {
                                if (productManufacturer != null)
                                {
                                    value = value.Replace("%ProductManufacturer%", await _localizationService.GetLocalizedAsync(productManufacturer, x => x.Name, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductManufacturer%", "");
                                }
                                    
                            }
                            if (value.Contains("%ProductManufacturerMetaTitle%"))
                            {
                                if (productManufacturer != null)
                                {
                                    value = value.Replace("%ProductManufacturerMetaTitle%", await _localizationService.GetLocalizedAsync(productManufacturer, x => x.MetaTitle, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductManufacturerMetaTitle%", "");
                                }
                                    
                            }
                            if (value.Contains("%ProductManufacturerMetaKeywords%"))
                            {
                                if (productManufacturer != null)
                                {
                                    value = value.Replace("%ProductManufacturerMetaKeywords%", await _localizationService.GetLocalizedAsync(productManufacturer, x => x.MetaKeywords, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductManufacturerMetaKeywords%", "");
                                }
                                    
                            }
                            if (value.Contains("%ProductManufacturerMetaDescription%"))
                            {
                                if (productManufacturer != null)
                                {
                                    value = value.Replace("%ProductManufacturerMetaDescription%", await _localizationService.GetLocalizedAsync(productManufacturer, x => x.MetaDescription, languageId));
                                }
                                else
                                {
                                    value = value.Replace("%ProductManufacturerMetaDescription%", "");
                                }
                            }
                                
                        }
                    }
                    break;
                // For category, manufacturer and vendor pages, id is the entity's own id, and
                // %ProductName% is filled with that entity's localized name.
                case MetaTagType.Category:
                    var category = await _categoryService.GetCategoryByIdAsync(id);
                    if (category != null)
                    {
                        // The product-oriented token names stand in here for the category's own
                        // name and localized meta fields.
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", await _localizationService.GetLocalizedAsync(category, x => x.Name, languageId));
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", await _localizationService.GetLocalizedAsync(category, x => x.MetaTitle, languageId));
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", await _localizationService.GetLocalizedAsync(category, x => x.MetaKeywords, languageId));
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", await _localizationService.GetLocalizedAsync(category, x => x.MetaDescription, languageId));
                    }
                    break;
                case MetaTagType.Manufacturer:
                    var manufacturer = await _manufacturerService.GetManufacturerByIdAsync(id);

                    if (manufacturer != null)
                    {
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", await _localizationService.GetLocalizedAsync(manufacturer, x => x.Name, languageId));
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", await _localizationService.GetLocalizedAsync(manufacturer, x => x.MetaTitle, languageId));
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", await _localizationService.GetLocalizedAsync(manufacturer, x => x.MetaKeywords, languageId));
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", await _localizationService.GetLocalizedAsync(manufacturer, x => x.MetaDescription, languageId));
                    }
                    break;
                // The vendor service is resolved only when a vendor page is processed; the tokens
                // mirror the category branch.
                case MetaTagType.Vendor:
                    var vendor = await EngineContext.Current.Resolve<IVendorService>().GetVendorByIdAsync(id);

                    if (vendor != null)
                    {
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", await _localizationService.GetLocalizedAsync(vendor, x => x.Name, languageId));
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", await _localizationService.GetLocalizedAsync(vendor, x => x.MetaTitle, languageId));
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", await _localizationService.GetLocalizedAsync(vendor, x => x.MetaKeywords, languageId));
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", await _localizationService.GetLocalizedAsync(vendor, x => x.MetaDescription, languageId));
                    }
                    break;

                // Only %ProductName% is handled for tag pages; it becomes the localized tag name.
                case MetaTagType.ProductTagPage:
                    var productTag = await EngineContext.Current.Resolve<IProductTagService>().GetProductTagByIdAsync(id);

                    if (productTag != null)
                    {
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", await _localizationService.GetLocalizedAsync(productTag, x => x.Name, languageId));
                    }
                    break;

                // Blog posts and news items take title and meta fields straight from the entity
                // without a localization lookup. A null field removes its token, as with the raw
                // product fields.
                case MetaTagType.BlogsOnePage:
                    var blog = await EngineContext.Current.Resolve<IBlogService>().GetBlogPostByIdAsync(id);

                    if (blog != null)
                    {
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", blog.Title);
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", blog.MetaTitle);
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", blog.MetaKeywords);
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", blog.MetaDescription);
                    }
                    break;
                // No lookup happens here; the tag text passed in strid is inserted as is, and a
                // null strid removes the token.
                case MetaTagType.BlogPostTagPage:
                    if (value.Contains("%ProductName%"))
                        value = value.Replace("%ProductName%", strid);
                    break;
                // strid is expected as two hyphen-separated parts, year first and month second.
                // Anything else, including null, empty or a three-part value, leaves both year and
                // month empty.
                case MetaTagType.BlogByMonthPage:
                    string year = string.Empty;
                    string month = string.Empty;
                    if (!string.IsNullOrWhiteSpace(strid))
                    {
                        var dat = strid.Split(new char[] { '-' });
                        if (dat.Length == 2)
                        {
                            year = dat[0];
                            month = dat[1];
                        }
                    }
                    if (value.Contains("%Year%"))
                        value = value.Replace("%Year%", year);
                    if (value.Contains("%Month%"))
                        value = value.Replace("%Month%", month);
                    if (value.Contains("%MonthName%"))
                    {
                        var monthName = string.Empty;
                        int monthNumber = 0;
                        // The month part must parse as an integer from 1 to 12. A part of 05 gives
                        // 5 and the current culture's abbreviated name for the fifth month. A part
                        // of 13 or a non-numeric part gives an empty name.
                        if (Int32.TryParse(month, out monthNumber) && monthNumber >= 1 && monthNumber <= 12)
                        {
                            monthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(monthNumber);
                        }
                        // This runs even when no valid month was found, so the token is removed
                        // rather than left in the output.
                        value = value.Replace("%MonthName%", monthName);
                    }
                    break;
                // News items follow the same rules as blog posts: id is the item id, and fields
                // are copied without localization.
                case MetaTagType.NewsOnePage:
                    var news = await EngineContext.Current.Resolve<INewsService>().GetNewsByIdAsync(id);

                    if (news != null)
                    {
                        if (value.Contains("%ProductName%"))
                            value = value.Replace("%ProductName%", news.Title);
                        if (value.Contains("%ZENDATRAMetaTitle%"))
                            value = value.Replace("%ZENDATRAMetaTitle%", news.MetaTitle);
                        if (value.Contains("%ZENDATRAMetaKeywords%"))
                            value = value.Replace("%ZENDATRAMetaKeywords%", news.MetaKeywords);
                        if (value.Contains("%ZENDATRAMetaDescription%"))
                            value = value.Replace("%ZENDATRAMetaDescription%", news.MetaDescription);
                    }
                    break;
            }

            // Store tokens are replaced after every branch, including types with no case and
            // branches whose entity was not found.
            value = await ReplaceAsync(value, languageId, store);

            return value;
        }

        /// <summary>
        /// Builds the token list offered for a meta tag type. Membership is decided by the array
        /// checks below, so a type can receive tokens from more than one group. A product gets 4
        /// store tokens, 4 shared entity tokens and 16 product tokens, 24 in all. A category gets
        /// 4, plus %page.no%, plus 4, which is 9. A blog month page gets 4, plus 1, plus 3, which
        /// is 8.
        /// </summary>
        public virtual IEnumerable<string> GetMetaTagTokens(MetaTagType metaTagType)
        {
            // The four store-wide tokens come first for every type, matching the tokens
            // ReplaceAsync always handles.
            var list =  new List<string>
            {
                "%StoreName%",
                "%DefaultMetaTitle%",
                "%DefaultMetaDescription%",
                "%DefaultMetaKeywords%"
            };

            // Types listed here are offered %page.no% as well.
            if (new[] { MetaTagType.Category, MetaTagType.Manufacturer, MetaTagType.Vendor,
                MetaTagType.SearchPage, MetaTagType.ArticleTopPage, MetaTagType.NewsTopPage, MetaTagType.BlogsTopPage,
                MetaTagType.ProductTagPage, MetaTagType.BlogPostTagPage, MetaTagType.BlogByMonthPage }.Contains(metaTagType))
            {
                list.Add("%page.no%");
            }

            // These types get the name token and the three %ZENDATRAMeta...% tokens, which
            // ReplaceTokensAsync fills from the loaded entity.
            if (new[] { MetaTagType.Product, MetaTagType.ProductReviewPage, MetaTagType.Category, MetaTagType.Manufacturer, MetaTagType.Vendor, MetaTagType.NewsOnePage, MetaTagType.BlogsOnePage }.Contains(metaTagType))
            {
                list.Add("%ProductName%");
                list.Add("%ZENDATRAMetaTitle%");
                list.Add("%ZENDATRAMetaKeywords%");
                list.Add("%ZENDATRAMetaDescription%");
            }

            // Tag pages accept only the name token from the entity group. The two arrays do not
            // overlap, so %ProductName% is added at most once.
            if (new[] { MetaTagType.ProductTagPage, MetaTagType.BlogPostTagPage }.Contains(metaTagType))
            {
                list.Add("%ProductName%");
            }

            // Product-only tokens follow in four groups of four: raw fields and tags, first
            // category, root category and first manufacturer.
            if (new[] { MetaTagType.Product, MetaTagType.ProductReviewPage }.Contains(metaTagType))
            {
                list.Add("%MPN%");
                list.Add("%Gtin%");
                list.Add("%SKU%");
                list.Add("%ProductTags%");

                list.Add("%ProductCategory%");
                list.Add("%ProductCategoryMetaTitle%");
                list.Add("%ProductCategoryMetaKeywords%");
                list.Add("%ProductCategoryMetaDescription%");

                list.Add("%CategoryName%");
                list.Add("%ZENDATRACategoryMetaTitle%");
                list.Add("%ZENDATRACategoryMetaKeywords%");
                list.Add("%ZENDATRACategoryMetaDescription%");

                list.Add("%ProductManufacturer%");
                list.Add("%ProductManufacturerMetaTitle%");
                list.Add("%ProductManufacturerMetaKeywords%");
                list.Add("%ProductManufacturerMetaDescription%");
            }

            // Only blog month pages get the year and month tokens that are parsed from strid.
            if (metaTagType == MetaTagType.BlogByMonthPage)
            {
                list.Add("%Year%");
                list.Add("%Month%");
                list.Add("%MonthName%");
            }

            // A new array is returned on each call, so callers cannot alter this instance's list.
            return list.ToArray();
        }

        #endregion
    }
}
