/*
 * Stores and retrieves meta tags and their links to products, categories, manufacturers and
 * conditions, and picks the meta tag that applies to a given storefront page. The create, read,
 * update and delete methods pass straight through to five repositories, and GetAllMetaTagsAsync
 * builds one filtered, priority-ordered query over the meta tag table. GetMetaTagByPageAsync walks
 * that ordered list and returns the first meta tag that passes store authorization, the
 * second-page check and type-specific matching. Link lists are read through the static cache, one
 * key per meta tag id. Debug text is collected in a StringBuilder and written through
 * ZENDATRALogger only when the showDebugInfo setting was on when the service was constructed.
 */
using Nop.Core;
using Nop.Services.Events;
using Nop.Data;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;

using System.Text;
using Nop.Services.Catalog;
using Nop.Core.Domain.Catalog;
using Nop.Services.Logging;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Nop.Services.Stores;
using MelveVo.Plugin.Misc.MetaTagManager.Infrastructure.Cache;
using Nop.Core.Domain.Customers;
using Nop.Services.Localization;
using MelveVo.Plugin.Misc.MetaTagManager.Extensions;
using Nop.Core.Caching;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
    /// <summary>
    /// Implements IMetaTagManagerService. Apart from the constructor, no method writes to the
    /// fields, so the service keeps no per-request state between calls. Everything request-specific
    /// in GetMetaTagByPageAsync lives in locals.
    /// </summary>
    public class MetaTagManagerService : IMetaTagManagerService
    {
        #region Fields

        /// <summary>
        /// Holds the meta tag rows. The filtering in GetAllMetaTagsAsync runs against this table,
        /// and every page lookup starts from it.
        /// </summary>
        private readonly IRepository<MetaTag> _metaTagMapRepository;
        /// <summary>
        /// Holds the links from a meta tag to single products, matched by MetaTagId and ProductId.
        /// </summary>
        private readonly IRepository<MetaTagProduct> _metaTagProductMapRepository;
        /// <summary>
        /// Holds the links from a meta tag to categories. Page matching also applies these links to
        /// each ancestor of the category, walking up through ParentCategoryId.
        /// </summary>
        private readonly IRepository<MetaTagCategory> _metaTagCategoryMapRepository;
        /// <summary>
        /// Holds the links from a meta tag to manufacturers. These are matched by exact
        /// ManufacturerId only, with no hierarchy.
        /// </summary>
        private readonly IRepository<MetaTagManufacturer> _metaTagManufacturerMapRepository;
        /// <summary>
        /// Holds the rules evaluated against a product once its direct, category and manufacturer
        /// links have not produced a match.
        /// </summary>
        private readonly IRepository<MetaTagCondition> _metaTagConditionMapRepository;
        /// <summary>
        /// Decides whether a meta tag is visible in the current store before any type-specific
        /// matching is tried.
        /// </summary>
        private readonly IStoreMappingService _storeMappingService;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        /// <summary>
        /// Used only by the ProductSpecification condition type, to read the product's
        /// specification attribute options.
        /// </summary>
        private readonly ISpecificationAttributeService _specificationAttributeService;
        /// <summary>
        /// Used only to turn the condition enum values into localized display names.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Caches the product, category, manufacturer and condition link lists for each meta tag.
        /// Each list is keyed by one of the ModelCacheEventConsumer keys combined with the meta tag
        /// id.
        /// </summary>
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly ILogger _ilogger;
        /// <summary>
        /// Plugin settings. Only showDebugInfo is read, and only once, in the constructor.
        /// </summary>
        private readonly MetaTagManagerSettings _metaTagManagerSettings;
        /// <summary>
        /// Created by the constructor rather than injected, and given the debug flag at
        /// construction time.
        /// </summary>
        private readonly ZENDATRALogger _zendatraLogger;
        /// <summary>
        /// Copied from the settings once in the constructor. A later change to showDebugInfo is not
        /// picked up by an already constructed instance.
        /// </summary>
        private bool _logMode;

        #endregion

        #region Ctor

        /// <summary>
        /// Receives every dependency through injection. It assigns them to fields, then derives the
        /// debug flag and builds the debug logger from it.
        /// </summary>
        public MetaTagManagerService(IRepository<MetaTag> metaTagMapRepository,
            IRepository<MetaTagProduct> metaTagProductMapRepository,
            IRepository<MetaTagCategory> metaTagCategoryMapRepository,
            IRepository<MetaTagManufacturer> metaTagManufacturerMapRepository,
            IRepository<MetaTagCondition> metaTagConditionMapRepository,
            IStoreMappingService storeMappingService,
            IProductService productService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            ISpecificationAttributeService specificationAttributeService,
            IStaticCacheManager staticCacheManager,
            ILogger logger,
            ILocalizationService localizationService,
            MetaTagManagerSettings metaTagManagerSettings)
        {
            _metaTagMapRepository = metaTagMapRepository;
            _metaTagProductMapRepository = metaTagProductMapRepository;
            _metaTagCategoryMapRepository = metaTagCategoryMapRepository;
            _metaTagManufacturerMapRepository = metaTagManufacturerMapRepository;
            _metaTagConditionMapRepository = metaTagConditionMapRepository;
            _storeMappingService = storeMappingService;
            _productService = productService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _specificationAttributeService = specificationAttributeService;
            _staticCacheManager = staticCacheManager;
            _localizationService = localizationService;
            _ilogger = logger;
            _metaTagManagerSettings = metaTagManagerSettings;
            // Must be set before the next line, because the logger is built with this value.
            _logMode = _metaTagManagerSettings.showDebugInfo;
            // The debug logger receives the same flag as the service.
            _zendatraLogger = new ZENDATRALogger(_logMode);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Writes a debug message only when debug mode is on. The call sites also check _logMode
        /// before building their text.
        /// </summary>
        private async Task LogMessageAsync(string message)
        {
            // Returns without calling the logger when debug mode is off, so nothing is written in
            // normal operation.
            if (!_logMode) return;
            await _zendatraLogger.LogMessageAsync(message);
        }

        #endregion

        #region MetaTags

        /// <summary>
        /// Builds a single query from optional filters that are combined with AND and returns one
        /// page of it. A value of 0 disables a filter. For metaTagTypeId, any non-zero value
        /// filters. The product, category and manufacturer filters apply only to positive ids, so a
        /// negative id behaves like 0 for them.
        /// </summary>
        public virtual async Task<IPagedList<MetaTag>> GetAllMetaTagsAsync(int metaTagTypeId = 0,
            int productId = 0,
            int categoryId = 0,
            int manufacturerId = 0,
            int pageIndex = 0,
            int pageSize = int.MaxValue - 1,
            bool showHidden = false)
        {
            // Maps int.MaxValue to the same value as the default pageSize, so both ways of asking
            // for everything reach ToPagedListAsync with the same size.
            if (pageSize == int.MaxValue) pageSize = int.MaxValue - 1;

            // Starts from the whole meta tag table. Each following step narrows the query before
            // it is executed at the end.
            var query = _metaTagMapRepository.Table;

            // Without showHidden, disabled meta tags are left out. GetMetaTagByPageAsync relies on
            // this default, so disabled tags are never matched to a page.
            if (!showHidden)
                query = query.Where(r => r.Enabled);

            // Compares against the integer value of the MetaTagType enum, as passed by
            // GetMetaTagByPageAsync.
            if (metaTagTypeId != 0)
                query = query.Where(m => m.MetaTagTypeId == metaTagTypeId);

            if (productId > 0)
            {
                // Keeps a meta tag when at least one product link row with this product points to
                // it. The Any subquery acts as a semi-join, so a tag linked twice to the same
                // product still appears once.
                var popupWindowProductQuery = _metaTagProductMapRepository.Table.Where(pm => pm.ProductId == productId);
                query = from m in query
                        where popupWindowProductQuery.Any(pm => pm.MetaTagId == m.Id)
                        select m;
            }

            if (categoryId > 0)
            {
                // Exact category match only. Unlike the page lookup, this filter does not walk
                // parent categories.
                var popupWindowCategoryQuery = _metaTagCategoryMapRepository.Table.Where(pm => pm.CategoryId == categoryId);
                query = from m in query
                        where popupWindowCategoryQuery.Any(pm => pm.MetaTagId == m.Id)
                        select m;
            }

            if (manufacturerId > 0)
            {
                // Exact manufacturer match through the manufacturer link rows, built the same way
                // as the product filter.
                var popupWindowManufacturerQuery = _metaTagManufacturerMapRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId);
                query = from m in query
                        where popupWindowManufacturerQuery.Any(pm => pm.MetaTagId == m.Id)
                        select m;
            }

            // The order decides which tag GetMetaTagByPageAsync returns, because that method
            // returns the first match. Lower Priority comes first, and ties are broken by Id, then
            // by type. For example, tags with Priority 5 and Priority 1 are tried with the
            // Priority 1 tag first. Distinct guards against duplicate rows before paging.
            query = query.Distinct().OrderBy(m => m.Priority).ThenBy(m => m.Id).ThenBy(m => m.MetaTagTypeId);

            // The query runs only here. With the default pageIndex 0 and the default pageSize, the
            // whole sorted result comes back as a single page.
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null meta tag instead of passing null to the
        /// repository.
        /// </summary>
        public virtual async Task InsertMetaTagAsync(MetaTag metaTag)
        {
            if (metaTag == null)
                throw new ArgumentNullException(nameof(metaTag));

            await _metaTagMapRepository.InsertAsync(metaTag);
        }

        /// <summary>
        /// Returns null for id 0 without querying. Any other id, including a negative one, is
        /// passed to the repository.
        /// </summary>
        public virtual async Task<MetaTag> GetMetaTagByIdAsync(int metaTagId)
        {
            if (metaTagId == 0)
                return null;

            return await _metaTagMapRepository.GetByIdAsync(metaTagId);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise updates the row through the repository.
        /// </summary>
        public virtual async Task UpdateMetaTagAsync(MetaTag metaTag)
        {
            if (metaTag == null)
                throw new ArgumentNullException(nameof(metaTag));

            await _metaTagMapRepository.UpdateAsync(metaTag);
        }

        /// <summary>
        /// Throws ArgumentNullException on null. The link rows in the other repositories are not
        /// touched here.
        /// </summary>
        public virtual async Task DeleteMetaTagAsync(MetaTag metaTag)
        {
            if (metaTag == null)
                throw new ArgumentNullException(nameof(metaTag));

            await _metaTagMapRepository.DeleteAsync(metaTag);
        }

        #endregion

        #region MetaTagProduct

        /// <summary>
        /// Returns one page of product links for a meta tag. Unlike the list methods below, id 0 is
        /// not short-circuited and is passed to the query like any other id.
        /// </summary>
        public virtual async Task<IPagedList<MetaTagProduct>> GetMetaTagProductsByMetaTagIdAsync(int metaTagId, int pageIndex, int pageSize)
        {
            return await _metaTagProductMapRepository.GetAllPagedAsync(query => query.Where(pm => pm.MetaTagId == metaTagId), pageIndex, pageSize);
        }

        /// <summary>
        /// Returns null for id 0 without querying, otherwise loads the link row by its own id,
        /// which is not the meta tag id.
        /// </summary>
        public virtual async Task<MetaTagProduct> GetMetaTagProductByIdAsync(int metaTagProductId)
        {
            if (metaTagProductId == 0)
                return null;

            return await _metaTagProductMapRepository.GetByIdAsync(metaTagProductId);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise deletes the single link row.
        /// </summary>
        public virtual async Task DeleteMetaTagProductAsync(MetaTagProduct metaTagProduct)
        {
            if (metaTagProduct == null)
                throw new ArgumentNullException(nameof(metaTagProduct));

            await _metaTagProductMapRepository.DeleteAsync(metaTagProduct);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise inserts the link row as given.
        /// </summary>
        public virtual async Task InsertMetaTagProductAsync(MetaTagProduct metaTagProduct)
        {
            if (metaTagProduct == null)
                throw new ArgumentNullException(nameof(metaTagProduct));

            await _metaTagProductMapRepository.InsertAsync(metaTagProduct);
        }

        #endregion

        #region MetaTagCategory

        /// <summary>
        /// Returns every category link of a meta tag, unpaged. For id 0 it returns a new empty
        /// list, so callers always get a non-null list.
        /// </summary>
        public virtual async Task<IList<MetaTagCategory>> GetMetaTagCategoriesByMetaTagIdAsync(int metaTagId)
        {
            if (metaTagId == 0)
                return new List<MetaTagCategory>();

            // Filters on MetaTagId only. Enabled state and store play no part for link rows.
            var query = from o in _metaTagCategoryMapRepository.Table
                        where o.MetaTagId == metaTagId
                        select o;

            return await query.ToListAsync();
        }

        /// <summary>
        /// Returns null for id 0 without querying, otherwise loads the category link by its own id.
        /// </summary>
        public virtual async Task<MetaTagCategory> GetMetaTagCategoryByIdAsync(int metaTagCategoryId)
        {
            if (metaTagCategoryId == 0)
                return null;

            return await _metaTagCategoryMapRepository.GetByIdAsync(metaTagCategoryId);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise deletes the category link row.
        /// </summary>
        public virtual async Task DeleteMetaTagCategoryAsync(MetaTagCategory metaTagCategory)
        {
            if (metaTagCategory == null)
                throw new ArgumentNullException(nameof(metaTagCategory));

            await _metaTagCategoryMapRepository.DeleteAsync(metaTagCategory);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise inserts the category link row.
        /// </summary>
        public virtual async Task InsertMetaTagCategoryAsync(MetaTagCategory metaTagCategory)
        {
            if (metaTagCategory == null)
                throw new ArgumentNullException(nameof(metaTagCategory));

            await _metaTagCategoryMapRepository.InsertAsync(metaTagCategory);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise updates the category link row.
        /// </summary>
        public virtual async Task UpdateMetaTagCategoryAsync(MetaTagCategory metaTagCategory)
        {
            if (metaTagCategory == null)
                throw new ArgumentNullException(nameof(metaTagCategory));

            await _metaTagCategoryMapRepository.UpdateAsync(metaTagCategory);
        }

        #endregion

        #region MetaTagManufacturer

        /// <summary>
        /// Returns every manufacturer link of a meta tag, unpaged. For id 0 it returns a new empty
        /// list rather than null.
        /// </summary>
        public virtual async Task<IList<MetaTagManufacturer>> GetMetaTagManufacturersByMetaTagIdAsync(int metaTagId)
        {
            if (metaTagId == 0)
                return new List<MetaTagManufacturer>();

            // Filters on MetaTagId only. The result feeds the cached manufacturer list in
            // GetMetaTagByPageAsync.
            var query = from o in _metaTagManufacturerMapRepository.Table
                        where o.MetaTagId == metaTagId
                        select o;

            return await query.ToListAsync();
        }

        /// <summary>
        /// Returns null for id 0 without querying, otherwise loads the manufacturer link by its own
        /// id.
        /// </summary>
        public virtual async Task<MetaTagManufacturer> GetMetaTagManufacturerByIdAsync(int metaTagManufacturerId)
        {
            if (metaTagManufacturerId == 0)
                return null;

            return await _metaTagManufacturerMapRepository.GetByIdAsync(metaTagManufacturerId);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise deletes the manufacturer link row.
        /// </summary>
        public virtual async Task DeleteMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer)
        {
            if (metaTagManufacturer == null)
                throw new ArgumentNullException(nameof(metaTagManufacturer));

            await _metaTagManufacturerMapRepository.DeleteAsync(metaTagManufacturer);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise inserts the manufacturer link row.
        /// </summary>
        public virtual async Task InsertMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer)
        {
            if (metaTagManufacturer == null)
                throw new ArgumentNullException(nameof(metaTagManufacturer));

            await _metaTagManufacturerMapRepository.InsertAsync(metaTagManufacturer);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise updates the manufacturer link row.
        /// </summary>
        public virtual async Task UpdateMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer)
        {
            if (metaTagManufacturer == null)
                throw new ArgumentNullException(nameof(metaTagManufacturer));

            await _metaTagManufacturerMapRepository.UpdateAsync(metaTagManufacturer);
        }

        #endregion

        #region MetaTagCondition

        /// <summary>
        /// Returns every condition row linked to the meta tag, unpaged and unfiltered apart from
        /// MetaTagId. For id 0 it returns a new empty list.
        /// </summary>
        public virtual async Task<IList<MetaTagCondition>> GetMetaTagConditionsByMetaTagIdAsync(int metaTagId, bool showHidden = false)
        {
            if (metaTagId == 0)
                return new List<MetaTagCondition>();

            // These rows are later evaluated in list order, and evaluation stops at the first one
            // that fails.
            var query = from o in _metaTagConditionMapRepository.Table
                        where o.MetaTagId == metaTagId
                        select o;

            return await query.ToListAsync();
        }

        /// <summary>
        /// Returns null for id 0 without querying, otherwise loads the condition by its own id.
        /// </summary>
        public virtual async Task<MetaTagCondition> GetMetaTagConditionByIdAsync(int metaTagConditionId)
        {
            if (metaTagConditionId == 0)
                return null;

            return await _metaTagConditionMapRepository.GetByIdAsync(metaTagConditionId);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise deletes the condition row.
        /// </summary>
        public virtual async Task DeleteMetaTagConditionAsync(MetaTagCondition metaTagCondition)
        {
            if (metaTagCondition == null)
                throw new ArgumentNullException(nameof(metaTagCondition));

            await _metaTagConditionMapRepository.DeleteAsync(metaTagCondition);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise inserts the condition row.
        /// </summary>
        public virtual async Task InsertMetaTagConditionAsync(MetaTagCondition metaTagCondition)
        {
            if (metaTagCondition == null)
                throw new ArgumentNullException(nameof(metaTagCondition));

            await _metaTagConditionMapRepository.InsertAsync(metaTagCondition);
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise updates the condition row.
        /// </summary>
        public virtual async Task UpdateMetaTagConditionAsync(MetaTagCondition metaTagCondition)
        {
            if (metaTagCondition == null)
                throw new ArgumentNullException(nameof(metaTagCondition));

            await _metaTagConditionMapRepository.UpdateAsync(metaTagCondition);
        }

        #endregion

        #region Condition adjustments

        /// <summary>
        /// Gets the condition types with their localized names
        /// </summary>
        /// <param name="conditionTypeId">Identifier of the selected condition type</param>
        public virtual async Task<IList<(int ConditionTypeId, string ConditionTypeName)>> GetConditionTypeAdjustmentsByIdAsync(int conditionTypeId)
        {
            // Produces one pair for every ConditionTypeAdjustment value, in the ascending numeric
            // order that Enum.GetValues returns. Each pair holds the integer value and its
            // localized name.
            var result = new List<(int ConditionTypeId, string ConditionTypeName)>();
            // Names are looked up one at a time with await, so the list order matches the enum
            // order.
            foreach (var conditionType in Enum.GetValues<ConditionTypeAdjustment>())
                result.Add(((int)conditionType, await _localizationService.GetLocalizedEnumAsync(conditionType)));

            return result;
        }

        /// <summary>
        /// Gets the product condition properties with their localized names
        /// </summary>
        /// <param name="conditionProductId">Identifier of the selected product condition property</param>
        public virtual async Task<IList<(int ConditionProductId, string ConditionProductName)>> GetConditionProductAdjustmentsByIdAsync(int conditionProductId)
        {
            // Produces one pair for every ConditionProductAdjustment value, in ascending numeric
            // order, each with its integer value and localized name.
            var result = new List<(int ConditionProductId, string ConditionProductName)>();
            // The integer stored here is what a condition's ConditionPropertyId holds.
            // GetMetaTagByPageAsync casts it back to this enum.
            foreach (var conditionProduct in Enum.GetValues<ConditionProductAdjustment>())
                result.Add(((int)conditionProduct, await _localizationService.GetLocalizedEnumAsync(conditionProduct)));

            return result;
        }

        #endregion

        #region Entity

        /// <summary>
        /// Returns the first enabled, store-authorized meta tag of the given type that matches the
        /// page, in GetAllMetaTagsAsync order, or null if none does. For the Product type it also
        /// returns null at once when entityId names no product. Each type has its own rules for
        /// entityId, controller and action.
        /// </summary>
        public virtual async Task<MetaTag> GetMetaTagByPageAsync(MetaTagType metaTagType, 
            string controller,
            string action,
            int entityId = 0, 
            int storeId = 0,
            bool secondPage = false)
        {
            // Collects debug lines for the whole call. Each LogMessageAsync call writes everything
            // gathered so far, so later log entries repeat the earlier lines.
            StringBuilder sb = new StringBuilder();

            if (_logMode)
            {
                // Records every input of the lookup first, so each written entry starts with the
                // request being resolved.
                sb.AppendLine($"Start Get Metatag for type {metaTagType}, controller = {controller}, action = {action}, entity={entityId} Store = {storeId}, secondPage = {secondPage}");
            }

            // Stays null for every type except Product. The Product case and the product
            // conditions read its fields only after the null check below.
            Product product = null;

            //product
            if (metaTagType == MetaTagType.Product)
            {
                //get product by id
                product = await _productService.GetProductByIdAsync(entityId);

                // A missing product ends the lookup before any meta tag is examined, even tags
                // whose rules need nothing from the product.
                if (product == null)
                {
                    if (_logMode)
                    {
                        sb.AppendLine($"Product does not exists");
                        await LogMessageAsync(sb.ToString());
                    }
                    // Returns null rather than throwing, so the caller simply gets no meta tag for
                    // that page.
                    return null;
                }
            }
        
            // Passes only the type, so the list holds the enabled tags of that type, sorted by
            // Priority, then Id, as one page.
            foreach (var metaTag in await GetAllMetaTagsAsync((int)metaTagType))
            {
                // Appended even when debug mode is off, but the text is only written out through
                // LogMessageAsync, which checks the flag.
                sb.AppendLine($"Meta tag id = {metaTag.Id}");

                //first check secondary page, then check load mode

                if (await _storeMappingService.AuthorizeAsync(metaTag))
                {
                    // For the ten listed page types, a tag applies only when its ForSecondPages
                    // flag equals secondPage. For example, a Category tag with ForSecondPages
                    // false is skipped on page 2. For Product, Custom and any other type, the
                    // first part of the condition is already true, so the flag is ignored.
                    if (!(metaTagType == MetaTagType.Category || metaTagType == MetaTagType.Vendor ||
                        metaTagType == MetaTagType.SearchPage || metaTagType == MetaTagType.Manufacturer ||
                        metaTagType == MetaTagType.BlogsTopPage || metaTagType == MetaTagType.BlogByMonthPage ||
                        metaTagType == MetaTagType.NewsTopPage || metaTagType == MetaTagType.ArticleTopPage ||
                        metaTagType == MetaTagType.ProductTagPage || metaTagType == MetaTagType.BlogPostTagPage) ||
                        metaTag.ForSecondPages == secondPage)
                    {
                        #region Check metatag

                        // Each case either returns the current tag or breaks, and a break moves on
                        // to the next tag in priority order.
                        switch (metaTagType)
                        {
                            // A category tag with no category links applies to every category.
                            // Otherwise it applies to a linked category and to every descendant of
                            // one.
                            case MetaTagType.Category:

                                // One cache entry per meta tag id. The Product case below reuses
                                // the same key.
                                var metaTagCategoriesCk = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Categories_CacheKey, metaTag.Id);

                                // On a cache miss the factory loads the links through
                                // GetMetaTagCategoriesByMetaTagIdAsync and stores them as a list.
                                // Later lookups for the same meta tag id read the cached list.
                                var metaTagCategories = await _staticCacheManager.GetAsync(metaTagCategoriesCk,
                                    async () => (await GetMetaTagCategoriesByMetaTagIdAsync(metaTag.Id)).ToList());
                                if (_logMode)
                                {
                                    // Logs how many category links the current tag has before the
                                    // match is tried.
                                    sb.AppendLine($"Categories for metatag checking = {metaTagCategories.Count()}");
                                    await LogMessageAsync(sb.ToString());
                                }
                                // An empty link list is treated as a wildcard, not as no match.
                                if (!metaTagCategories.Any())
                                {
                                    if (_logMode)
                                    {
                                        sb.AppendLine($"Loading metatag {metaTag.Id} for all categories");
                                        await LogMessageAsync(sb.ToString());
                                    }
                                    // Returned without looking at entityId, so an unlinked
                                    // category tag wins over later tags.
                                    return metaTag;
                                }

                                // Walks from the page's category up through its parents. For
                                // example, with category 12 whose parent is 5 whose parent is 0, a
                                // tag linked to 5 fails at 12, loads 12, moves to 5 and matches.
                                var categoryId = entityId;
                                // Stops at 0, the top of the chain. An entityId of 0 or below
                                // skips the walk entirely.
                                while (categoryId > 0)
                                {
                                    // Checks the current category in the chain against the tag's
                                    // links, starting with the page's own category.
                                    if (metaTagCategories.Any(c => c.CategoryId == categoryId))
                                    {
                                        if (_logMode)
                                        {
                                            sb.AppendLine($"Loading metatag {metaTag.Id} for category {categoryId}");
                                            await LogMessageAsync(sb.ToString());
                                        }
                                        // Returns the tag for the closest category in the chain
                                        // that it is linked to.
                                        return metaTag;
                                    }

                                    // A category id that no longer exists yields null, which the
                                    // next line turns into 0 and so ends the walk.
                                    var category = await _categoryService.GetCategoryByIdAsync(categoryId);
                                    // Moves one level up. A top-level category is expected to have
                                    // ParentCategoryId 0, which ends the loop.
                                    categoryId = category?.ParentCategoryId ?? 0;
                                }
                                // No category in the chain is linked to this tag, so the next tag
                                // is tried.
                                break;
                            // Manufacturer tags match by exact id only. A tag with no manufacturer
                            // links applies to every manufacturer page.
                            case MetaTagType.Manufacturer:

                                // Same key shape as the category case, with the manufacturer key
                                // and the meta tag id.
                                var metaTagManufacturersCk = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Manufacturers_CacheKey, metaTag.Id);

                                // On a miss the factory loads through
                                // GetMetaTagManufacturersByMetaTagIdAsync and caches the result as
                                // a list.
                                var metaTagManufacturers = await _staticCacheManager.GetAsync(metaTagManufacturersCk,
                                    async () => (await GetMetaTagManufacturersByMetaTagIdAsync(metaTag.Id)).ToList());

                                // Either the wildcard (no links) or a direct link to the page's
                                // manufacturer id returns the tag.
                                if (!metaTagManufacturers.Any() || metaTagManufacturers.Any(c => c.ManufacturerId == entityId))
                                {
                                    if (_logMode)
                                    {
                                        // Logs the manufacturer match before the tag is returned.
                                        sb.AppendLine($"Loading metatag {metaTag.Id} for the manufaturer");
                                        await LogMessageAsync(sb.ToString());
                                    }
                                    // Returns the first manufacturer tag, in priority order, that
                                    // is unlinked or linked to this manufacturer.
                                    return metaTag;
                                }
                                else
                                {
                                    if (_logMode)
                                    {
                                        // The tag is linked to other manufacturers only. The loop
                                        // moves on to the next tag.
                                        sb.AppendLine($"There is no metatag for the manufacturer");
                                        await LogMessageAsync(sb.ToString());
                                    }
                                }
                                // Moves on to the next manufacturer tag in priority order.
                                break;
                            // Product tags are tried in this order: a direct product link, then
                            // category links including ancestors, then manufacturer links, then
                            // conditions. Any one of these can return the tag.
                            case MetaTagType.Product:

                                // The cacheKey variable is reused for each link list in this case,
                                // with a different key constant each time.
                                var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Products_CacheKey, metaTag.Id);

                                // The product links are read straight from the repository here.
                                // The cached list holds every product link of the tag.
                                var metaTagProducts = await _staticCacheManager.GetAsync(cacheKey,
                                    async () => await _metaTagProductMapRepository.Table.Where(mp => mp.MetaTagId == metaTag.Id).ToListAsync());

                                // A direct link to this product is the strongest match and is
                                // checked before anything else.
                                if (metaTagProducts.Any(c => c.ProductId == entityId))
                                {
                                    if (_logMode)
                                    {
                                        sb.AppendLine($"Loading metatag {metaTag.Id} for the product");
                                        await LogMessageAsync(sb.ToString());
                                    }
                                    // Returns on the direct product link, without looking at
                                    // categories, manufacturers or conditions.
                                    return metaTag;
                                }

                                //check categoryes
                                cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Categories_CacheKey, metaTag.Id);

                                // Shares its cache entry with the Category case, because both use
                                // the category key and the meta tag id.
                                var metaTagCategories1 = await _staticCacheManager.GetAsync(cacheKey,
                                    async () => (await GetMetaTagCategoriesByMetaTagIdAsync(metaTag.Id)).ToList());

                                // When the tag has no category links, this step is skipped, unlike
                                // the Category page type, where no links means every category.
                                if (metaTagCategories1.Any())
                                {
                                    //get product categories
                                    var productCategories = await _categoryService.GetProductCategoriesByProductIdAsync(product.Id);
                                    // Checks each category the product is assigned to, including
                                    // its parents. The first category chain that reaches a linked
                                    // category returns the tag.
                                    foreach (var productCategory in productCategories)
                                    {
                                        var productCategoryId = productCategory.CategoryId;
                                        // The same upward walk as in the Category case, starting
                                        // from the product's category instead of the page's.
                                        while (productCategoryId > 0)
                                        {
                                            // Checks the current ancestor against the tag's
                                            // category links.
                                            if (metaTagCategories1.Any(c => c.CategoryId == productCategoryId))
                                            {
                                                if (_logMode)
                                                {
                                                    sb.AppendLine($"Loading metatag {metaTag.Id} by category");
                                                    await LogMessageAsync(sb.ToString());
                                                }
                                                // Returns on the first linked category found in any
                                                // of the product's category chains.
                                                return metaTag;
                                            }

                                            // A missing category ends this chain, because the next
                                            // line turns null into 0. The loop then continues with
                                            // the product's next category.
                                            var category = await _categoryService.GetCategoryByIdAsync(productCategoryId);
                                            productCategoryId = category?.ParentCategoryId ?? 0;
                                        }
                                    }
                                }

                                //check Manufacturers
                                cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Manufacturers_CacheKey, metaTag.Id);

                                // Shares its cache entry with the Manufacturer page case.
                                var metaTagManufacturers1 = await _staticCacheManager.GetAsync(cacheKey,
                                    async () => (await GetMetaTagManufacturersByMetaTagIdAsync(metaTag.Id)).ToList());

                                // When the tag has no manufacturer links, this step is skipped.
                                if (metaTagManufacturers1.Any())
                                {
                                    //get product manufacturers
                                    var pms = await _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id);
                                    // Manufacturers are matched by exact id only. There is no
                                    // manufacturer hierarchy to walk.
                                    foreach (var pm in pms)
                                    {
                                        // Compares each of the product's manufacturers with the
                                        // tag's manufacturer links.
                                        if (metaTagManufacturers1.Any(c => c.ManufacturerId == pm.ManufacturerId))
                                        {
                                            if (_logMode)
                                            {
                                                sb.AppendLine($"Loading metatag {metaTag.Id} by manufacturer");
                                                await LogMessageAsync(sb.ToString());
                                            }
                                            // Returns on the first shared manufacturer.
                                            return metaTag;
                                        }
                                    }
                                }

                                cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(
                                     ModelCacheEventConsumer.MetaTag_Conditions_CacheKey, metaTag.Id);

                                // On a miss the factory loads through
                                // GetMetaTagConditionsByMetaTagIdAsync, and the result is cached
                                // for each meta tag.
                                var metaTagConditions = await _staticCacheManager.GetAsync(cacheKey,
                                    async () => (await GetMetaTagConditionsByMetaTagIdAsync(metaTag.Id)).ToList());

                                // Reached only when no link has matched the product.
                                if (!metaTagConditions.Any())
                                {
                                    // A tag with no links and no conditions is a catch-all for
                                    // products and is returned. A tag whose links exist but did
                                    // not match is skipped. For example, a tag linked only to
                                    // category 7 is skipped for a product outside category 7.
                                    if (!metaTagCategories1.Any() && !metaTagManufacturers1.Any() && !metaTagProducts.Any())
                                    {
                                        if (_logMode)
                                        {
                                            // Logs that the catch-all tag is being returned.
                                            sb.AppendLine($"Load metatag {metaTag.Id} without conditions");
                                            await LogMessageAsync(sb.ToString());
                                        }
                                        // Returns the catch-all product tag, which applies because
                                        // it has neither links nor conditions.
                                        return metaTag;
                                    }
                                    else
                                    {
                                        if (_logMode)
                                        {
                                            // Links exist but none matched, and there are no
                                            // conditions to fall back on, so this tag is skipped.
                                            sb.AppendLine($"No metatag and no conditions");
                                            await LogMessageAsync(sb.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    // When conditions exist they alone decide, even if the tag has
                                    // unmatched links. All conditions must pass, which makes them
                                    // an AND chain.
                                    if (_logMode)
                                    {
                                        // Logs how many conditions will be checked for the current
                                        // tag.
                                        sb.AppendLine($"Checking exists {metaTagConditions.Count} conditions for metatag {metaTag.Id}");
                                    }

                                    // Set by the first failing condition. The loop below then
                                    // stops.
                                    var hasWrongCondition = false;

                                    // Conditions are evaluated in the order the repository
                                    // returned them.
                                    foreach (var metaTagCondition in metaTagConditions)
                                    {
                                        if (_logMode)
                                        {
                                            // Logs each condition as it is checked.
                                            sb.AppendLine($"Checking metatag {metaTagCondition.Id}");
                                        }

                                        // Shared scratch value for the HasSpecialPrice and
                                        // ProductSpecification checks.
                                        var bConditionValue = false;
                                        // Only the Product and ProductSpecification condition
                                        // types are evaluated. A row with any other type value
                                        // leaves hasWrongCondition false and so counts as passed.
                                        switch (metaTagCondition.ConditionType)
                                        {
                                            //Condition type: Property [1]
                                            case ConditionTypeAdjustment.Product:
                                                // ConditionPropertyId holds a
                                                // ConditionProductAdjustment value. A value outside
                                                // the cases below leaves the condition passed.
                                                switch ((ConditionProductAdjustment)metaTagCondition.ConditionPropertyId)
                                                {
                                                    // With ConditionValueId 0 or below the check is
                                                    // skipped and the condition passes. Only EqualTo and
                                                    // NotEqualTo are handled. They test the product's
                                                    // direct category assignments, without parents.
                                                    case ConditionProductAdjustment.Category:
                                                        //Category [1]
                                                        //-----------
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // EqualTo fails unless the product is assigned
                                                            // directly to ConditionValueId.
                                                            if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                            {
                                                                // Loads the product's category assignments. entityId
                                                                // is the product id here, because the product was
                                                                // loaded by it.
                                                                if ((await _categoryService.GetProductCategoriesByProductIdAsync(entityId))
                                                                    .FirstOrDefault(c => c.CategoryId == metaTagCondition.ConditionValueId) == null)
                                                                {
                                                                    hasWrongCondition = true;
                                                                    // This break leaves the ConditionProductAdjustment
                                                                    // switch. The failure flag then ends the condition
                                                                    // loop.
                                                                    break;
                                                                }
                                                            }

                                                            // NotEqualTo fails when the product is assigned
                                                            // directly to that category.
                                                            if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                            {
                                                                // Loads the product's category assignments again for
                                                                // this operator.
                                                                if ((await _categoryService.GetProductCategoriesByProductIdAsync(entityId))
                                                                    .FirstOrDefault(c => c.CategoryId ==
                                                                    metaTagCondition.ConditionValueId) != null)
                                                                {
                                                                    // Marks the condition as failed because the product
                                                                    // is in the excluded category.
                                                                    hasWrongCondition = true;
                                                                    // Leaves the inner switch with the failure flag set.
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        // The category condition ends here. Any operator
                                                        // other than EqualTo or NotEqualTo counts as passed.
                                                        break;
                                                    // Same shape as the category condition, checked
                                                    // against the product's manufacturer assignments. A
                                                    // value of 0 or below passes.
                                                    case ConditionProductAdjustment.Manufacturer:
                                                        //Manufacturer [2]
                                                        //-----------
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // EqualTo fails unless one of the product's
                                                            // manufacturers is ConditionValueId.
                                                            if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                            {
                                                                // Loads the product's manufacturer assignments.
                                                                if ((await _manufacturerService.GetProductManufacturersByProductIdAsync(entityId))
                                                                    .FirstOrDefault(c => c.ManufacturerId == metaTagCondition.ConditionValueId) == null)
                                                                {
                                                                    // Marks the condition as failed because the product
                                                                    // has no assignment to the required manufacturer.
                                                                    hasWrongCondition = true;
                                                                    // Leaves the inner switch with the failure flag set.
                                                                    break;
                                                                }
                                                            }

                                                            // NotEqualTo fails when the product has that
                                                            // manufacturer.
                                                            if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                            {
                                                                // Loads the product's manufacturer assignments again
                                                                // for this operator.
                                                                if ((await _manufacturerService.GetProductManufacturersByProductIdAsync(entityId))
                                                                    .FirstOrDefault(c => c.ManufacturerId ==
                                                                    metaTagCondition.ConditionValueId) != null)
                                                                {
                                                                    // Marks the condition as failed because the product
                                                                    // has the excluded manufacturer.
                                                                    hasWrongCondition = true;
                                                                    // Leaves the inner switch with the failure flag set.
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        // The manufacturer condition ends here. Any other
                                                        // operator counts as passed.
                                                        break;
                                                    // The condition value is read as a flag, where any
                                                    // positive value means true. For example,
                                                    // ConditionValueId 1 with EqualTo requires
                                                    // IsFreeShipping true, and 0 with EqualTo requires
                                                    // false.
                                                    case ConditionProductAdjustment.FreeShipping:
                                                        //isFreeShipping [6]
                                                        //-----------
                                                        var isFreeShipping = false;
                                                        // Any positive value sets the flag. Zero and
                                                        // negative values mean false.
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // Sets the expected free-shipping state to true.
                                                            isFreeShipping = true;
                                                        }

                                                        // EqualTo passes only when the product's
                                                        // free-shipping state equals the expected one.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                        {
                                                            // Compares the product's free-shipping state with
                                                            // the expected one.
                                                            if (product.IsFreeShipping != isFreeShipping)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // differ.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }

                                                        // NotEqualTo passes only when the product's state
                                                        // differs from the expected one.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                        {
                                                            // Compares the product's free-shipping state with
                                                            // the expected one.
                                                            if (product.IsFreeShipping == isFreeShipping)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // are equal.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }
                                                        // Free-shipping check done. Operators other than
                                                        // EqualTo and NotEqualTo pass.
                                                        break;
                                                    // The condition value is read as a flag here too. A
                                                    // positive value means the product must have a
                                                    // special price.
                                                    case ConditionProductAdjustment.HasSpecialPrice:
                                                        //isSpecial [7]
                                                        //-------------
                                                        bConditionValue = false;
                                                        // Any positive value sets the expected state to
                                                        // true.
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // Marks that a special price is expected.
                                                            bConditionValue = true;
                                                        }

                                                        // The plugin's GetSpecialPriceAsync extension
                                                        // provides the special price. A null result counts
                                                        // as no special price.
                                                        var specialPrice = await product.GetSpecialPriceAsync();
                                                        // A special price counts only when it exists and is
                                                        // below the regular price. For example, Price 100
                                                        // with special 100 is not special.
                                                        var isSpecial = (specialPrice != null && product.Price > specialPrice.Value);

                                                        // EqualTo requires the product's state to equal the
                                                        // expected state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                        {
                                                            // Compares the product's special-price state with
                                                            // the expected one.
                                                            if (isSpecial != bConditionValue)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // differ.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }

                                                        // NotEqualTo requires the opposite state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                        {
                                                            // Compares the product's special-price state with
                                                            // the expected one.
                                                            if (isSpecial == bConditionValue)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // are equal.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }
                                                        // Special-price check done. Other operators pass.
                                                        break;
                                                    // The condition value is read as a flag. A positive
                                                    // value expects an old price.
                                                    case ConditionProductAdjustment.HasOldPrice:
                                                        //HasOldPrice [9]
                                                        //-------------
                                                        var hasOldPrice = false;
                                                        // Any positive value sets the expected state to
                                                        // true.
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // Marks that an old price is expected.
                                                            hasOldPrice = true;
                                                        }

                                                        // An old price counts only when it is positive and
                                                        // above the current price. For example, OldPrice 120
                                                        // with Price 100 counts, but 90 with Price 100 does
                                                        // not.
                                                        var productHasOldPrice = product.OldPrice > decimal.Zero && product.OldPrice > product.Price;

                                                        // EqualTo requires the product's state to equal the
                                                        // expected state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                        {
                                                            // Compares the product's old-price state with the
                                                            // expected one.
                                                            if (productHasOldPrice != hasOldPrice)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // differ.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }

                                                        // NotEqualTo requires the opposite state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                        {
                                                            // Compares the product's old-price state with the
                                                            // expected one.
                                                            if (productHasOldPrice == hasOldPrice)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // are equal.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }
                                                        // Old-price check done. Other operators pass.
                                                        break;
                                                    // The condition value is read as a flag and compared
                                                    // with AvailableForPreOrder.
                                                    case ConditionProductAdjustment.PreOrder:
                                                        //AvailableForPreOrder [5]
                                                        //------------------
                                                        var availableForPreOrder = false;

                                                        // Any positive value sets the expected state to
                                                        // true.
                                                        if (metaTagCondition.ConditionValueId > 0)
                                                        {
                                                            // Marks that pre-order availability is expected.
                                                            availableForPreOrder = true;
                                                        }

                                                        // EqualTo requires the product's pre-order state to
                                                        // equal the expected state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo)
                                                        {
                                                            // Compares the product's pre-order state with the
                                                            // expected one.
                                                            if (product.AvailableForPreOrder != availableForPreOrder)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // differ.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }

                                                        // NotEqualTo requires the opposite pre-order state.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo)
                                                        {
                                                            // Compares the product's pre-order state with the
                                                            // expected one.
                                                            if (product.AvailableForPreOrder == availableForPreOrder)
                                                            {
                                                                // Marks the condition as failed because the states
                                                                // are equal.
                                                                hasWrongCondition = true;
                                                                // Leaves the inner switch with the failure flag set.
                                                                break;
                                                            }
                                                        }
                                                        // Pre-order check done. Other operators pass.
                                                        break;
                                                    // Price, Quantity, ProductAgeDays and HasDiscount
                                                    // fall through into one shared block. The block
                                                    // computes one number, tSource, and compares it with
                                                    // ConditionValueId using any of the six operators.
                                                    case ConditionProductAdjustment.Price:
                                                        //Price [3]
                                                        //------------------
                                                    case ConditionProductAdjustment.Quantity:
                                                        //QuantityInStock [4]
                                                        //------------------
                                                    case ConditionProductAdjustment.ProductAgeDays:
                                                        //CreatedOnUtc [8]
                                                        //------------------
                                                    case ConditionProductAdjustment.HasDiscount:
                                                        //CombinationDiscount [10]
                                                        //------------------
                                                        if (product.ProductType != ProductType.SimpleProduct)
                                                        {
                                                            // Any product that is not a simple product fails all
                                                            // four numeric conditions before a number is
                                                            // computed.
                                                            hasWrongCondition = true;
                                                            // Leaves the inner switch, so no comparison is made.
                                                            break;
                                                        }

                                                        // Starts at 0. Exactly one of the four property
                                                        // checks below assigns the real value.
                                                        decimal? tSource = 0;
                                                        // Uses the product's regular price as the number.
                                                        if (metaTagCondition.ConditionPropertyId == (int)ConditionProductAdjustment.Price)
                                                        {
                                                            // цена товара
                                                            tSource = product.Price;
                                                        }

                                                        // Uses the whole days since creation, truncated. For
                                                        // example, a product created 3.9 days ago gives 3.
                                                        if (metaTagCondition.ConditionPropertyId == (int)ConditionProductAdjustment.ProductAgeDays)
                                                        {
                                                            // количество дней со дня создания
                                                            tSource = (int)((DateTime.UtcNow - product.CreatedOnUtc).TotalDays);
                                                        }

                                                        // Only products with ManageStock inventory can
                                                        // satisfy a quantity condition.
                                                        if (metaTagCondition.ConditionPropertyId == (int)ConditionProductAdjustment.Quantity)
                                                        {
                                                            // общая сумма запасов на складе
                                                            if (product.ManageInventoryMethod != ManageInventoryMethod.ManageStock)
                                                            {
                                                                // Marks the condition as failed for products that do
                                                                // not use ManageStock.
                                                                hasWrongCondition = true;
                                                                // Exits the shared block before the comparison, so
                                                                // the failure stands whatever the operator.
                                                                break;
                                                            }

                                                            // Uses the product's total stock quantity as
                                                            // reported by the product service.
                                                            tSource = await _productService.GetTotalStockQuantityAsync(product);
                                                        }

                                                        // Uses the larger of two whole-number discount
                                                        // percentages: one from the old price and one from
                                                        // the special price.
                                                        if (metaTagCondition.ConditionPropertyId == (int)ConditionProductAdjustment.HasDiscount)
                                                        {
                                                            // Stays 0 when neither price source gives a
                                                            // discount.
                                                            decimal discount = 0;

                                                            //special price
                                                            decimal old = product.OldPrice;
                                                            decimal price = product.Price;


                                                            // Computes the old-price discount as a percentage of
                                                            // the old price. For example, OldPrice 200 with
                                                            // Price 150 gives 25. Math.Round on decimal rounds
                                                            // halves to even, so 12.5 becomes 12.
                                                            if (old > decimal.Zero && old > price)
                                                                discount = Math.Round((old - price) / old * 100, 0);


                                                            // The special price is read again through the same
                                                            // extension as in the HasSpecialPrice case.
                                                            decimal? special = await product.GetSpecialPriceAsync(); 
                                                            // A special-price discount is counted only when both
                                                            // prices are positive and the special price is below
                                                            // the regular price. This also prevents division by
                                                            // zero.
                                                            if (
                                                                (price > decimal.Zero) &&
                                                                (special != null) &&
                                                                (special.Value > decimal.Zero) &&
                                                                (price > special.Value)
                                                               )
                                                            {
                                                                // Computes the special-price discount as a
                                                                // percentage of the regular price. For example,
                                                                // Price 150 with special 120 gives 20. Against the
                                                                // 25 from the old price, the value stays 25.
                                                                decimal special_discount = Math.Round((price - (decimal)special) / price * 100, 0);
                                                                if (special_discount > discount)
                                                                    discount = special_discount;
                                                            }
                                                            // The final discount percentage becomes the number
                                                            // compared below.
                                                            tSource = discount;
                                                        }

                                                        // Compares the decimal tSource with the integer
                                                        // ConditionValueId, and the operator names the
                                                        // relation that must hold. For example, Price 99.5
                                                        // passes GreaterThan 99 but fails EqualTo 99. An
                                                        // operator not listed here leaves the condition
                                                        // passed.
                                                        if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo &&
                                                            tSource != metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;
                                                        else if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo &&
                                                                    tSource == metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;
                                                        else if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.LessThan &&
                                                                    tSource >= metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;
                                                        else if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.GreaterThan &&
                                                                    tSource <= metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;
                                                        else if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.GreaterThanOrEqualTo &&
                                                                    tSource < metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;
                                                        else if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.LessThanOrEqualTo &&
                                                                    tSource > metaTagCondition.ConditionValueId)
                                                            hasWrongCondition = true;

                                                        // Leaves the ConditionProductAdjustment switch after
                                                        // the numeric comparison.
                                                        break;
                                                }
                                                // Leaves the ConditionType switch once a product
                                                // property condition has been evaluated.
                                                break;
                                            // Tests whether the product has the specification
                                            // attribute option ConditionValueId. EqualTo starts
                                            // false and becomes true on a match. NotEqualTo starts
                                            // true and becomes false on a match. Any other
                                            // operator stays false and so fails.
                                            case ConditionTypeAdjustment.ProductSpecification:
                                                //Condition type: Specification attribute [2]
                                                bConditionValue = metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo;
                                                // Loads every specification attribute assignment of
                                                // the product.
                                                var specAttributes = await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);

                                                //Условия выполняются не только по цепочке И, но и по цепочке ИЛИ, поэтому ищем хоть 
                                                foreach (var productSpecificationAttribute in specAttributes)
                                                {
                                                    // Compares option ids, not attribute ids.
                                                    var equal = (productSpecificationAttribute.SpecificationAttributeOptionId == metaTagCondition.ConditionValueId);
                                                    // EqualTo succeeds on the first matching option.
                                                    if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.EqualTo && equal)
                                                    {
                                                        // Records that the required option was found.
                                                        bConditionValue = true;
                                                        // Stops scanning once the result is known.
                                                        break;
                                                    }
                                                    // NotEqualTo fails on the first matching option.
                                                    if (metaTagCondition.ConditionOperator == ConditionOperatorAdjustment.NotEqualTo && equal)
                                                    {
                                                        // Records that the excluded option was found.
                                                        bConditionValue = false;
                                                        // Stops scanning once the result is known.
                                                        break;
                                                    }
                                                }
                                                // A false result marks the condition as failed. This
                                                // happens when EqualTo found no match, NotEqualTo
                                                // found one, or the operator is some other value.
                                                if (bConditionValue == false)
                                                {
                                                    // Marks the specification condition as failed.
                                                    hasWrongCondition = true;
                                                    // Leaves the ConditionType switch with the failure
                                                    // flag set.
                                                    break;
                                                }
                                                // Leaves the ConditionType switch after the
                                                // specification check.
                                                break;
                                        }

                                        // Checked after each condition, so evaluation stops at the
                                        // first failure.
                                        if (hasWrongCondition)
                                        {
                                            if (_logMode)
                                            {
                                                // Logs which condition failed for the current tag.
                                                sb.AppendLine($"Found condition {metaTagCondition.Id} with unsuitable parameters");
                                            }
                                            // Leaves the condition loop. The flag stays true for
                                            // the check below.
                                            break;
                                        }

                                    }
                                    // True only when every condition passed, or when each one was
                                    // passed because of an unhandled type, property or operator.
                                    if (!hasWrongCondition)
                                    {
                                        if (_logMode)
                                        {
                                            // Logs that every condition matched for the current
                                            // tag.
                                            sb.AppendLine($"All conditions patched for meta tag with Id = {metaTag.Id}");
                                            await LogMessageAsync(sb.ToString());
                                        }
                                        // Returns the first product tag, in priority order, whose
                                        // conditions all hold.
                                        return metaTag;
                                    }

                                    else
                                    {
                                        if (_logMode)
                                        {
                                            // A condition failed, so the loop moves on to the next
                                            // tag.
                                            sb.AppendLine($"No metatag and no conditions");
                                            await LogMessageAsync(sb.ToString());
                                        }
                                    }

                                }
                                // The Product case ends without a match, so the next tag in
                                // priority order is tried.
                                break;
                            // Custom tags match on controller and action names instead of on an
                            // entity id.
                            case MetaTagType.Custom:
                                //get controller and action from metatag
                                var customController = (metaTag.ControllerName ?? "").ToLower();
                                // Removes a trailing "controller" (10 characters). For example,
                                // "CatalogController" becomes "catalog", which matches the
                                // controller argument "Catalog".
                                if (customController.EndsWith("controller"))
                                {
                                    // Cuts the 10-character suffix from the lowercased name.
                                    customController = customController.Substring(0, customController.Length - 10);
                                }

                                // Both comparisons ignore case. The controller and action
                                // arguments must be non-null, because Equals is called on them. A
                                // null ActionName on the tag simply makes the action comparison
                                // false.
                                if (controller.Equals(customController, StringComparison.InvariantCultureIgnoreCase) &&
                                    action.Equals(metaTag.ActionName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (_logMode)
                                    {
                                        sb.AppendLine($"Loading metatag {metaTag.Id} for the action");
                                        await LogMessageAsync(sb.ToString());
                                    }
                                    // Returns the first custom tag, in priority order, whose
                                    // controller and action both match.
                                    return metaTag;
                                }
                                // The names do not match, so the next custom tag is tried.
                                break;
                            // Every other type needs no further matching. The first authorized tag
                            // that passes the second-page check is returned.
                            default:
                                if (_logMode)
                                {
                                    sb.AppendLine($"Loading metatag {metaTag.Id} for the page category {metaTagType}");
                                    await LogMessageAsync(sb.ToString());
                                }
                                // Returns the first such tag of the page type.
                                return metaTag;
                        }
                        #endregion
                    }
                }
            }

            // Reached only when no tag of this type matched.
            if (_logMode)
            {
                sb.AppendLine($"No metatag found for the page Category = {metaTagType}");
                await LogMessageAsync(sb.ToString());
            }

            // Returns null for no match, the same result as for a missing product.
            return null;
        }

        #endregion

    }
}
