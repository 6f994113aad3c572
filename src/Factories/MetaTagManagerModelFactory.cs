/*
 * Builds the admin view models for meta tags: the search page, the paged meta tag grids, the edit
 * form, the grids of products, categories, manufacturers and conditions linked to one meta tag,
 * and the condition pop-up. Data flows from the meta tag service and the catalog services into
 * models, and paged results become grid models through PrepareToGridAsync, whose row projection
 * runs asynchronously through SelectAwait. Both meta tag list methods reuse
 * PrepareMetaTagModelAsync in its light mode (excludeProperties true), which fills only the type
 * text and the store names, while a call with false fills every dropdown, locale and token list.
 * The debug flag and the logger are fixed at construction, and the factory keeps no other state
 * between calls.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Stores;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Extensions;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Models.Extensions;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using System.Linq.Expressions;
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Factories;
/// <summary>
/// Represents the meta tag manager model factory implementation
/// </summary>
public class MetaTagManagerModelFactory : IMetaTagManagerModelFactory
{
    #region Fields
    private readonly ILocalizedModelFactory _localizedModelFactory;
    private readonly IStoreMappingSupportedModelFactory _storeMappingSupportedModelFactory;
    private readonly IBaseAdminModelFactory _baseAdminModelFactory;
    private readonly IMetaTagManagerService _metaTagManagerService;
    private readonly IStoreService _storeService;
    private readonly IProductService _productService;
    private readonly ICategoryService _categoryService;
    private readonly IManufacturerService _manufacturerService;
    private readonly ISpecificationAttributeService _specificationAttributeService;
    private readonly ILocalizationService _localizationService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly IMetaTagTokenProvider _metaTagTokenProvider;
    private readonly CatalogSettings _catalogSettings;
    private readonly MetaTagManagerSettings _metaTagManagerSettings;
    private readonly ZENDATRALogger _logger;
    /// <summary>
    /// Copied from the settings once in the constructor, so a later change to showDebugInfo is not
    /// seen by this instance.
    /// </summary>
    private bool _debuggingEnabled;
    #endregion

    #region Ctor
    public MetaTagManagerModelFactory
        (ILocalizedModelFactory localizedModelFactory, IStoreMappingSupportedModelFactory storeMappingSupportedModelFactory, IBaseAdminModelFactory baseAdminModelFactory,
        IMetaTagManagerService metaTagManagerService, IStoreService storeService, 
        IProductService productService, ICategoryService categoryService, IManufacturerService manufacturerService, ISpecificationAttributeService specificationAttributeService, 
        ILocalizationService localizationService,IStoreMappingService storeMappingService, IMetaTagTokenProvider metaTagTokenProvider,
        CatalogSettings catalogSettings, MetaTagManagerSettings metaTagManagerSettings)
    {
        _localizedModelFactory = localizedModelFactory;
        _storeMappingSupportedModelFactory = storeMappingSupportedModelFactory;
        _baseAdminModelFactory = baseAdminModelFactory;
        _metaTagManagerService = metaTagManagerService;
        _storeService = storeService;
        _productService = productService;
        _categoryService = categoryService;
        _manufacturerService = manufacturerService;
        _specificationAttributeService = specificationAttributeService;
        _localizationService = localizationService;
        _storeMappingService = storeMappingService;
        _metaTagTokenProvider = metaTagTokenProvider;
        _catalogSettings = catalogSettings;
        _metaTagManagerSettings = metaTagManagerSettings;
        // The flag is read before the logger is built because the logger receives it too, and Log
        // checks the same value before writing.
        _debuggingEnabled = _metaTagManagerSettings.showDebugInfo;
        // The logger is created here from the flag rather than supplied by the container, so every
        // factory instance owns its own logger.
        _logger = new ZENDATRALogger(_debuggingEnabled);
    }
    #endregion

    #region Debugging
    private async Task Log(string message)
    {
        // When debugging is off the message is dropped without reaching the logger, so callers can
        // log freely at no cost.
        if (_debuggingEnabled)
            await _logger.LogMessageAsync(message);
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Prepares the meta tag search model
    /// </summary>
    /// <param name="searchModel">Meta tag search model</param>
    /// <param name="metaTag">Meta tag</param>
    protected virtual void PrepareMetaTagSearchModel(MetaTagSearchModel searchModel, MetaTag metaTag)
    {
        // Both arguments are required; a null throws ArgumentNullException before the nested model
        // is touched.
        ArgumentNullException.ThrowIfNull(searchModel);
        ArgumentNullException.ThrowIfNull(metaTag);

        // Links the nested search model to this meta tag, so list requests built from it are
        // filtered by this meta tag's id.
        searchModel.MetaTagId = metaTag.Id;
        searchModel.SetGridPageSize();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Prepare MetaTag search model
    /// </summary>
    /// <param name="searchModel">MetaTag search model</param>
    /// <returns>MetaTag search model</returns>
    public virtual async Task<MetaTagSearchModel> PrepareMetaTagSearchModelAsync(MetaTagSearchModel searchModel)
    {
        // A null search model throws at once instead of failing later on a property access.
        ArgumentNullException.ThrowIfNull(searchModel);

        //Prepare available metatag types
        searchModel.AvailableMetaTagTypes = (await MetaTagType.Product.ToSelectListAsync(false)).ToList();
        // A placeholder item with value "0" is put at the top of the type list, ahead of the enum
        // items added by ToSelectListAsync, where false leaves every item unselected; the same 0
        // is what the list queries receive as "no type filter".
        searchModel.AvailableMetaTagTypes.Insert(0, new SelectListItem { Text = await _localizationService.GetResourceAsync("Admin.MetaTagManager.SearchMetaTagTypeList.Select"), Value = "0" });

        //Prepare stores
        await _baseAdminModelFactory.PrepareStoresAsync(searchModel.AvailableStores);
        // The store dropdown is hidden when the catalog ignores store limitations or when the
        // prepared store list offers no real choice.
        searchModel.HideStoresList = _catalogSettings.IgnoreStoreLimitations || searchModel.AvailableStores.SelectionIsNotPossible();

        //Fill in grid elements
        searchModel.SetGridPageSize();

        return searchModel;

    }
    /// <summary>
    /// Prepare paged meta tag list model
    /// </summary>
    /// <param name="searchModel">Meta tag search model</param>
    /// <returns>Meta tag category list model</returns>
    public virtual async Task<MetaTagListModel> PrepareMetaTagListModelAsync(MetaTagSearchModel searchModel)
    {
        // Guards the search model, whose SearchMetaTagTypeId, Page and PageSize feed the query.
        ArgumentNullException.ThrowIfNull(searchModel);

        // The three zeros leave the product, category and manufacturer filters unset, so only the
        // type filter applies; grid pages are 1-based and the service index is 0-based, so page 1
        // becomes pageIndex 0, and showHidden true includes meta tags that would otherwise be
        // hidden.
        var metaTags = await _metaTagManagerService.GetAllMetaTagsAsync(searchModel.SearchMetaTagTypeId,0,0,0,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize, showHidden: true);

        //prepare grid model
        var model = await new MetaTagListModel().PrepareToGridAsync(searchModel, metaTags, () =>
        {
            // Each row is mapped from its entity and then finished in light mode, which adds the
            // localized type name and the store names without loading dropdowns for every row.
            return metaTags.SelectAwait(async x =>
            {
                var model = x.ToModel<MetaTagModel>();
                return await PrepareMetaTagModelAsync(model, x, true);
            });
        });

        // The grid model carries the current page of rows together with the paging data taken from
        // the search model and the paged result.
        return model;
    }
    /// <summary>
    /// Prepare meta tag model
    /// </summary>
    /// <param name="model">Meta tag model</param>
    /// <param name="metaTag">Meta tag</param>
    /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
    /// <returns>Meta tag model</returns>
    public virtual async Task<MetaTagModel> PrepareMetaTagModelAsync(MetaTagModel model, MetaTag metaTag, bool excludeProperties)
    {
        // Stays null when there is no meta tag, so the localized models for a new meta tag are
        // prepared without any values copied into them.
        Func<MetaTagLocalizedModel, int, Task> localizedModelConfiguration = null;

        if (model == null)
        {
            // A model passed in by the caller (for example one being redisplayed) is kept as it
            // is; only when none is given is it mapped from the entity, or created blank when
            // there is no entity either.
            model = (metaTag == null) ? new MetaTagModel() : metaTag.ToModel<MetaTagModel>();            
        }
        
        // Full mode for the edit form; the else branch is the light mode used for grid rows.
        if (!excludeProperties)
        {
            // The nested search model and the locale values depend on an existing meta tag, so a
            // new one skips them.
            if (metaTag != null)
            {
                //prepare nested search model
                PrepareMetaTagSearchModel(model.MetaTagSearchModel, metaTag);                

                //define localized model configuration action
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    // The two false arguments ask for the stored translation of that language
                    // only, without falling back to the default value, so an untranslated field
                    // stays empty in its locale tab instead of showing the standard text.
                    locale.MetaKeywords = await _localizationService.GetLocalizedAsync(metaTag, x => x.MetaKeywords, languageId, false, false);
                    locale.MetaDescription = await _localizationService.GetLocalizedAsync(metaTag, x => x.MetaDescription, languageId, false, false);
                    locale.MetaTitle = await _localizationService.GetLocalizedAsync(metaTag, x => x.MetaTitle, languageId, false, false);
                };
            }

            //prepare MetaTag localized models
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            // Each token list is joined with ", " for display; product tokens go to
            // AllowedProductTokens, category tokens to AllowedPagesTokens and home page tokens to
            // AllowedTokens.
            model.AllowedProductTokens = string.Join(", ", _metaTagTokenProvider.GetMetaTagTokens(MetaTagType.Product));
            model.AllowedPagesTokens = string.Join(", ", _metaTagTokenProvider.GetMetaTagTokens(MetaTagType.Category));
            model.AllowedTokens = string.Join(", ", _metaTagTokenProvider.GetMetaTagTokens(MetaTagType.HomePage));

            // Lists every MetaTagType value, with the integer as the value and a converted enum
            // name as the text; the item whose integer equals MetaTagTypeId is marked selected, so
            // a meta tag stored with the Category type shows Category preselected.
            foreach (MetaTagType metaTagType in Enum.GetValues(typeof(MetaTagType)))
            {
                model.AvailableMetaTagTypes.Add(new SelectListItem
                {
                    Text = CommonHelper.ConvertEnum(metaTagType.ToString()),
                    Value = ((int)metaTagType).ToString(),
                    Selected = (int)metaTagType == model.MetaTagTypeId
                });
            }

            //prepare available stores
            await _storeMappingSupportedModelFactory.PrepareModelStoresAsync(model, metaTag, excludeProperties);
            // Store id 0 and showHidden true load every category, hidden ones included, as
            // candidates for the meta tag; inside this branch excludeProperties is always false
            // when it is passed to PrepareModelStoresAsync just above.
            var allCategories = await _categoryService.GetAllCategoriesAsync(0, showHidden: true);

            // The count is stored beside the list so the form can know how many categories exist
            // without counting the items itself.
            model.NumberOfAvailableCategories = allCategories.Count;
            foreach (var category in allCategories)
            {
                // Passing the already loaded category list to the breadcrumb helper lets it
                // resolve parent names from that list, giving text such as a parent name followed
                // by the child name.
                model.AvailableCategories.Add(new SelectListItem { Value = category.Id.ToString(), Text = await _categoryService.GetFormattedBreadCrumbAsync(category, allCategories) });
            }

            //prepare available manufacturers
            var manufacturers = await _manufacturerService.GetAllManufacturersAsync(showHidden: true);
            // Manufacturers are loaded with showHidden true as well, and the count is kept next to
            // the dropdown just as for categories.
            model.NumberOfAvailableManufacturers = manufacturers.Count;
            foreach (var manufacturer in manufacturers)
            {
                model.AvailableManufacturers.Add(new SelectListItem { Value = manufacturer.Id.ToString(), Text = manufacturer.Name });
            }
        }
        else
        {
            // Starts empty so that a missing meta tag, a tag not limited to stores, or a tag with
            // no mappings all lead to the "no store" text below.
            string commaSeparatedStores = "";
            if (metaTag != null)
            {
                model.MetaTagType   = await _localizationService.GetLocalizedEnumAsync(metaTag.MetaTagType);

                // Store names are looked up only for tags limited to stores; an unlimited tag is
                // shown with the "no store" text.
                if (metaTag.LimitedToStores)
                {   
                    IList<StoreMapping> existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(metaTag);

                    if (existingStoreMappings.Count > 0)
                    {
                        // Names are joined in mapping order with ", " added after every name
                        // except the last, so mappings to stores named A and B give "A, B".
                        for (int i = 0; i < existingStoreMappings.Count; i++)
                        {
                            var store = await _storeService.GetStoreByIdAsync(existingStoreMappings[i].StoreId);
                            commaSeparatedStores += store.Name;
                            if (i != existingStoreMappings.Count - 1)
                                commaSeparatedStores += ", ";
                        }
                    }
                }
            }
            // Also covers store names that are empty or only whitespace, which would otherwise
            // leave an empty cell.
            if (string.IsNullOrWhiteSpace(commaSeparatedStores))
            {
                commaSeparatedStores = await _localizationService.GetResourceAsync("Admin.MetaTagManager.MetaTags.Fields.NoStore");
            }
            model.Stores = commaSeparatedStores;
        }
        return model;
    }
    /// <summary>
    /// Prepare paged meta tag product list model
    /// </summary>
    /// <param name="searchModel">Meta tag product search model</param>
    /// <returns>Meta tag product list model</returns>
    public virtual async Task<MetaTagProductListModel> PrepareMetaTagProductListModelAsync(MetaTagProductSearchModel searchModel)
    {
        // Paging happens in the service: the 1-based grid page becomes a 0-based index, so page 2
        // with size 15 asks for items 16 to 30.
        var metaTagProducts = await _metaTagManagerService.GetMetaTagProductsByMetaTagIdAsync(searchModel.MetaTagId,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

        //prepare grid model
        var model = await new MetaTagProductListModel().PrepareToGridAsync(searchModel, metaTagProducts, () =>
        {
            return metaTagProducts.SelectAwait(async x =>
            {
                // Each row loads its product separately; when the product no longer exists the row
                // shows "n/a" and counts as unpublished instead of failing.
                var product = await _productService.GetProductByIdAsync(x.ProductId);
                return new MetaTagProductModel
                {
                    Id = x.Id,
                    MetaTagId = x.MetaTagId,
                    ProductId = x.ProductId,
                    ProductName = product?.Name ?? "n/a",
                    Published = product?.Published ?? false
                };
            });
        });

        return model;
    }
    /// <summary>
    /// Prepare paged meta tag category list model
    /// </summary>
    /// <param name="searchModel">Meta tag category search model</param>
    /// <returns>Meta tag category list model</returns>
    public virtual async Task<MetaTagCategoryListModel> PrepareMetaTagCategoryListModelAsync(MetaTagCategorySearchModel searchModel)
    {
        // All category links of the meta tag are loaded and then paged in memory by ToPagedList
        // using the search model's page and page size, unlike the product grid, which pages in the
        // service.
        var metaTagCategories = (await _metaTagManagerService.GetMetaTagCategoriesByMetaTagIdAsync(
            metaTagId: searchModel.MetaTagId)).ToPagedList(searchModel);

        //prepare grid model
        var model = await new MetaTagCategoryListModel().PrepareToGridAsync(searchModel, metaTagCategories, () =>
        {
            return metaTagCategories.SelectAwait(async x =>
            {
                // A missing category shows "n/a" and unpublished; an existing one shows its full
                // breadcrumb path rather than just its own name.
                var category = await _categoryService.GetCategoryByIdAsync(x.CategoryId);
                return new MetaTagCategoryModel
                {
                    Id = x.Id,
                    MetaTagId = x.MetaTagId,
                    CategoryId = x.CategoryId,
                    Category = category != null ? await _categoryService.GetFormattedBreadCrumbAsync(category) : "n/a",
                    Published = category?.Published ?? false
                };
            });
        });

        return model;
    }
    /// <summary>
    /// Prepare paged meta tag manufacturer list model
    /// </summary>
    /// <param name="searchModel">Meta tag manufacturer search model</param>
    /// <returns>Meta tag manufacturer list model</returns>
    public virtual async Task<MetaTagManufacturerListModel> PrepareMetaTagManufacturerListModelAsync(MetaTagManufacturerSearchModel searchModel)
    {
        // Manufacturer links are loaded in full and paged in memory, like the category links.
        var metaTagManufacturers = (await _metaTagManagerService.GetMetaTagManufacturersByMetaTagIdAsync(
            metaTagId: searchModel.MetaTagId)).ToPagedList(searchModel);

        //prepare grid model
        var model = await new MetaTagManufacturerListModel().PrepareToGridAsync(searchModel, metaTagManufacturers, () =>
        {
            return metaTagManufacturers.SelectAwait(async x =>
            {
                // A missing manufacturer shows "n/a" and unpublished instead of breaking the row.
                var manufacturer = await _manufacturerService.GetManufacturerByIdAsync(x.ManufacturerId);
                return new MetaTagManufacturerModel
                {
                    Id = x.Id,
                    MetaTagId = x.MetaTagId,
                    ManufacturerId = x.ManufacturerId,
                    Manufacturer = manufacturer?.Name ?? "n/a",
                    Published = manufacturer?.Published ?? false
                };
            });
        });

        return model;
    }
        /// <summary>
    /// Prepare paged meta tag condition list model
    /// </summary>
    /// <param name="searchModel">Meta tag condition search model</param>
    /// <returns>Meta tag condition list model</returns>
    public virtual async Task<MetaTagConditionListModel> PrepareMetaTagConditionListModelAsync(MetaTagConditionSearchModel searchModel)
    {
        // Conditions are loaded in full for the meta tag and then paged in memory with the grid's
        // page settings.
        var metaTagConditions = (await _metaTagManagerService.GetMetaTagConditionsByMetaTagIdAsync(
            searchModel.MetaTagId, false)).ToPagedList(searchModel);

        // All specification attributes are loaded once with page 0 and size int.MaxValue, so each
        // row below finds its attribute name in memory instead of querying per row.
        var specificationAttributes = await _specificationAttributeService.GetSpecificationAttributesAsync(0, int.MaxValue);

                //prepare grid model
        var model = await new MetaTagConditionListModel().PrepareToGridAsync(searchModel, metaTagConditions, () =>
        {
            return metaTagConditions.SelectAwait(async x =>
            {
                // Defaults first: the property text is the "None" member's converted name, and the
                // value is the stored text or, when that is blank, the id as text, so an empty
                // ConditionValue with ConditionValueId 12 shows "12" until a better name is found
                // below.
                var conditionModel = new MetaTagConditionModel
                {
                    Id = x.Id,
                    MetaTagId = searchModel.MetaTagId,
                    ConditionGroupId = x.ConditionGroupId,
                    ConditionTypeId = x.ConditionTypeId,
                    ConditionType = await _localizationService.GetLocalizedEnumAsync(x.ConditionType),
                    ConditionPropertyId = x.ConditionPropertyId,
                    ConditionProperty = CommonHelper.ConvertEnum(ConditionProductAdjustment.None.ToString()),
                    ConditionOperatorId = x.ConditionOperatorId,
                    ConditionOperator = await _localizationService.GetLocalizedEnumAsync(x.ConditionOperator),
                    ConditionValueId = x.ConditionValueId,
                    ConditionValue = string.IsNullOrWhiteSpace(x.ConditionValue) ? x.ConditionValueId.ToString() : x.ConditionValue
                };

                // For product conditions the property id is cast to ConditionProductAdjustment for
                // its localized name; category and manufacturer ids are then swapped for names,
                // and if that entity no longer exists the fallback value is kept.
                if (conditionModel.ConditionTypeId == (int)ConditionTypeAdjustment.Product)
                {
                    conditionModel.ConditionProperty = await _localizationService.GetLocalizedEnumAsync((ConditionProductAdjustment)x.ConditionPropertyId);

                    if (conditionModel.ConditionPropertyId == (int)ConditionProductAdjustment.Category)
                    {
                        var category = await _categoryService.GetCategoryByIdAsync(conditionModel.ConditionValueId);
                        if (category != null)
                        {
                            conditionModel.ConditionValue = category.Name;
                        }
                    }
                    if (conditionModel.ConditionPropertyId == (int)ConditionProductAdjustment.Manufacturer)
                    {
                        var manufacturer = await _manufacturerService.GetManufacturerByIdAsync(conditionModel.ConditionValueId);
                        if (manufacturer != null)
                        {
                            conditionModel.ConditionValue = manufacturer.Name;
                        }
                    }
                }

                // For specification conditions the property id is an attribute id, so its name
                // comes from the list loaded above (null when no attribute matches) and the value
                // id is an option id whose name replaces the fallback when the option exists.
                if (conditionModel.ConditionTypeId == (int)ConditionTypeAdjustment.ProductSpecification)
                {
                    conditionModel.ConditionProperty = specificationAttributes.Where(p => p.Id == conditionModel.ConditionPropertyId).Select(p => p.Name).FirstOrDefault();
                    var specificationAttributeOption = await _specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(conditionModel.ConditionValueId);
                    if (specificationAttributeOption != null)
                    {
                        conditionModel.ConditionValue = specificationAttributeOption.Name;
                    }
                }
                // Condition types other than Product and ProductSpecification keep the default
                // property text and the fallback value.
                return conditionModel;
            });
        });

        return model;
    }
    /// <summary>
    /// Prepare paged meta tag pop up model
    /// </summary>
    /// <param name="searchModel">Meta tag condition pop up model</param>
    /// <returns>Meta tag condition pop up list model</returns>
    public virtual async Task<MetaTagConditionPopUpModel> PrepareMetaTagConditionPopUpModelAsync(MetaTagConditionPopUpModel model, MetaTagCondition metaTagCondition)
    {
        // As with the meta tag model, a model that is passed in is kept; otherwise one is mapped
        // from the condition or created empty.
        if (model == null)
        {
            model = (metaTagCondition == null) ? new MetaTagConditionPopUpModel() : metaTagCondition.ToModel<MetaTagConditionPopUpModel>();
        }

        // When a condition is given, its stored values overwrite the matching fields of the model,
        // even if the model was passed in with other values.
        if (metaTagCondition != null)
        {
            model.Id = metaTagCondition.Id;
            model.MetaTagId = metaTagCondition.MetaTagId;
            model.ConditionGroupId = metaTagCondition.ConditionGroupId;
            model.ConditionTypeId = metaTagCondition.ConditionTypeId;
            model.ConditionPropertyId = metaTagCondition.ConditionPropertyId;
            model.ConditionOperatorId = metaTagCondition.ConditionOperatorId;
            model.ConditionValue = metaTagCondition.ConditionValue;
            model.ConditionValueId = metaTagCondition.ConditionValueId;

        }

        //prepare available condition types
        model.AvailableConditionTypes = (await _metaTagManagerService.GetConditionTypeAdjustmentsByIdAsync(model.ConditionTypeId)).Select(x => new SelectListItem
        {
            Text = x.ConditionTypeName,
            Value = x.ConditionTypeId.ToString(),
            Selected = x.ConditionTypeId == model.ConditionTypeId
        }).ToList();

        // The property list depends on the condition type: product adjustments for Product,
        // specification attributes for ProductSpecification, and none for any other type.
        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.Product)
        {
            //prepare available product condition properties
            model.AvailableConditionProperties = (await _metaTagManagerService.GetConditionProductAdjustmentsByIdAsync(model.ConditionPropertyId)).Select(x => new SelectListItem
            {
                Text = x.ConditionProductName,
                Value = x.ConditionProductId.ToString(),
                Selected = x.ConditionProductId == model.ConditionPropertyId
            }).ToList();
        }
        // Here each property is a specification attribute identified by its id, which is also what
        // ConditionPropertyId holds for this type.
        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.ProductSpecification)
        {
            //prepare available specification attributes
            var specificationAttributes = await _specificationAttributeService.GetSpecificationAttributesAsync(0, int.MaxValue);

            foreach (var specificationAttribute in specificationAttributes)
            {
                model.AvailableConditionProperties.Add(new SelectListItem
                {
                    Text = specificationAttribute.Name,
                    Value = specificationAttribute.Id.ToString(),
                    Selected = specificationAttribute.Id == model.ConditionPropertyId
                });
            }
        }


        // Operators depend on both type and property; a type or property not matched below leaves
        // this list, and so the operator dropdown, empty.
        var availableConditionOperators = new List<ConditionOperatorAdjustment>();

        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.Product)
        {
            // Yes/no and reference properties such as category or manufacturer allow only equality
            // checks, while numeric ones such as price or quantity also get the four ordering
            // comparisons, six operators in all.
            switch (model.ConditionPropertyId)
            {
                case (int)ConditionProductAdjustment.Category:
                case (int)ConditionProductAdjustment.Manufacturer:
                case (int)ConditionProductAdjustment.PreOrder:
                case (int)ConditionProductAdjustment.FreeShipping:
                case (int)ConditionProductAdjustment.HasSpecialPrice:
                case (int)ConditionProductAdjustment.HasOldPrice:
                    availableConditionOperators.Add(ConditionOperatorAdjustment.EqualTo);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.NotEqualTo);
                    break;
                case (int)ConditionProductAdjustment.Price:
                case (int)ConditionProductAdjustment.Quantity:
                case (int)ConditionProductAdjustment.ProductAgeDays:
                case (int)ConditionProductAdjustment.HasDiscount:
                    availableConditionOperators.Add(ConditionOperatorAdjustment.EqualTo);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.NotEqualTo);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.LessThan);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.GreaterThan);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.LessThanOrEqualTo);
                    availableConditionOperators.Add(ConditionOperatorAdjustment.GreaterThanOrEqualTo);
                    break;
            }
        }
        // Specification options are compared by identity, so only equal and not equal are offered.
        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.ProductSpecification)
        {
                availableConditionOperators.Add(ConditionOperatorAdjustment.EqualTo);
                availableConditionOperators.Add(ConditionOperatorAdjustment.NotEqualTo);
        }

        //prepare available operators
        foreach (var condition in availableConditionOperators)
        {
            // Each operator is shown by its converted enum name with its integer value, and the
            // one matching ConditionOperatorId is selected.
            model.AvailableConditionOperators.Add(new SelectListItem
            {
                Text = CommonHelper.ConvertEnum(condition.ToString()),
                Value = ((int)condition).ToString(),
                Selected = (int)condition == model.ConditionOperatorId
            });
        }

        //prepare condition value
        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.Product)
        {
            // The value control depends on the property: a category or manufacturer list, a
            // True/False pair, or a free text box for everything else.
            switch (model.ConditionPropertyId)
            {
                case (int)ConditionProductAdjustment.Category:
                    // All categories, hidden ones included, are offered with names in the current
                    // language, and the one matching ConditionValueId is selected.
                    var categories = await _categoryService.GetAllCategoriesAsync(0, true);

                    foreach (var category in categories)
                    {
                        model.AvailableConditionValues.Add(new SelectListItem
                        {
                            Text = await _localizationService.GetLocalizedAsync(category, x => x.Name, showHidden: true),
                            Value = category.Id.ToString(),
                            Selected = category.Id == model.ConditionValueId
                        });
                    }

                    // Tells the view to draw a dropdown instead of a text box for the value.
                    model.ConditionValueComboBox = true;
                    break;
                case (int)ConditionProductAdjustment.Manufacturer:
                    // Manufacturers are offered the same way as categories, including hidden ones
                    // and with localized names.
                    var manufacturers = await _manufacturerService.GetAllManufacturersAsync(showHidden: true);

                    foreach (var manufacturer in manufacturers)
                    {
                        model.AvailableConditionValues.Add(new SelectListItem
                        {
                            Text = await _localizationService.GetLocalizedAsync(manufacturer, x => x.Name, showHidden: true),
                            Value = manufacturer.Id.ToString(),
                            Selected = manufacturer.Id == model.ConditionValueId
                        });
                    }

                    model.ConditionValueComboBox = true;
                    break;
                case (int)ConditionProductAdjustment.PreOrder:
                case (int)ConditionProductAdjustment.FreeShipping:
                case (int)ConditionProductAdjustment.HasSpecialPrice:
                case (int)ConditionProductAdjustment.HasOldPrice:
                    // Yes/no properties store 1 for True and 0 for False; any positive
                    // ConditionValueId selects True and 0 selects False, so a negative id leaves
                    // neither item selected.
                    model.AvailableConditionValues.Add(new SelectListItem
                    {
                        Text = "True",
                        Value = "1",
                        Selected = model.ConditionValueId > 0
                    });
                    model.AvailableConditionValues.Add(new SelectListItem
                    {
                        Text = "False",
                        Value = "0",
                        Selected = model.ConditionValueId == 0
                    });
                    model.ConditionValueComboBox = true;
                    break;
                default:
                    // Numeric properties such as price or quantity, and a property that is not
                    // chosen yet, use a free text box.
                    model.ConditionValueComboBox = false;
                    break;
            }
        }

        if (model.ConditionTypeId == (int)ConditionTypeAdjustment.ProductSpecification)
        {
            // Values for a specification condition are the options of the attribute chosen as its
            // property, each identified by option id.
            var specificationAttributeOptions = await _specificationAttributeService.GetSpecificationAttributeOptionsBySpecificationAttributeAsync(model.ConditionPropertyId);

            foreach (var specificationAttributeOption in specificationAttributeOptions)
            {
                model.AvailableConditionValues.Add(new SelectListItem
                {
                    Text = specificationAttributeOption.Name,
                    Value = specificationAttributeOption.Id.ToString(),
                    Selected = specificationAttributeOption.Id == model.ConditionValueId
                });
            }
            // ConditionValueComboBox is set only for Product and ProductSpecification conditions;
            // for any other type it keeps whatever the model already held.
            model.ConditionValueComboBox = true;
        }

        return model;

    }
    /// <summary>
    /// Prepare add meta tag model
    /// </summary>
    /// <param name="searchModel">Meta tag search model</param>
    /// <returns>Meta tag list model</returns>
    public virtual Task<AddMetaTagModel> PrepareAddMetaTagModelAsync(AddMetaTagModel searchModel)
    {
        // Only the page size is set; the model is returned through Task.FromResult because nothing
        // here awaits.
        ArgumentNullException.ThrowIfNull(searchModel);

        //fill in grid elements
        searchModel.SetGridPageSize();

        return Task.FromResult(searchModel);

    }
    /// <summary>
    /// Prepares tabcontent meta tag search mode
    /// </summary>
    /// <param name="searchModel">Meta tag search model</param>
    /// <returns>Meta tag category list model</returns>
    public virtual Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel)
    {
        // A null search model throws before any field is set.
        ArgumentNullException.ThrowIfNull(searchModel);

        //fill in grid elements
        searchModel.SetGridPageSize();
        // Only the catalog setting decides here; unlike the main search page, the number of stores
        // is not checked.
        searchModel.HideStoresList = _catalogSettings.IgnoreStoreLimitations;//don't show stores dropdown list

        return Task.FromResult(searchModel);
    }
    /// <summary>
    /// Prepare paged meta tag list model
    /// </summary>
    /// <param name="searchModel">Meta tag search model</param>
    /// <returns>Meta tag list model</returns>
    public virtual async Task<MetaTagListModel> PrepareMetaTagListModelAsync(TabContentSearchModel searchModel)
    {
        // The search model carries an entity group name and an entity id, and the group decides
        // which of the three filters receives that id.
        ArgumentNullException.ThrowIfNull(searchModel);

        var productId = 0;
        var categoryId = 0;
        var manufacturerId = 0;

        // Group names are matched ignoring case with invariant culture rules, so the same name in
        // upper or lower case sets the same filter.
        if (searchModel.EntityGroup.Equals(ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_PRODUCT, StringComparison.InvariantCultureIgnoreCase))
            productId = searchModel.EntityId;//set product Id 

        if (searchModel.EntityGroup.Equals(ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_CATEGORY, StringComparison.InvariantCultureIgnoreCase))
            categoryId = searchModel.EntityId;//set category Id 

        if (searchModel.EntityGroup.Equals(ZENDATRAKeyNames.ADDON_CONDITION_ENTITY_GROUP_MANUFACTURER, StringComparison.InvariantCultureIgnoreCase))
            manufacturerId = searchModel.EntityId;//set manufacturer Id 

        // When the group matches none of the three names, or the entity id is 0, an empty list
        // model is returned without querying the service.
        if (productId == 0 &&categoryId == 0 &&manufacturerId == 0)
            return new MetaTagListModel();

        // Type 0 is the same "no type filter" value the search page's placeholder posts; at most
        // one of the three ids is non-zero, which limits the result to meta tags linked to that
        // product, category or manufacturer.
        var metaTags = await _metaTagManagerService.GetAllMetaTagsAsync(0, 
            productId, categoryId, manufacturerId,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize, showHidden: true);

        //prepare grid model
        var model = await new MetaTagListModel().PrepareToGridAsync(searchModel, metaTags, () =>
        {
            // Rows are finished in light mode exactly as in the main meta tag grid, with type text
            // and store names.
            return metaTags.SelectAwait(async x =>
            {
                var model = x.ToModel<MetaTagModel>();
                return await PrepareMetaTagModelAsync(model, x, true);

            });
        });

        return model;
    }

    #endregion

}
