// Stand-in for nopCommerce (stubs/, README): the shop's services, doing their work on the SQLite data.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using LinqToDB;
using LinqToDB.Async;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Blogs;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.News;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Vendors;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Models;

namespace Nop.Web.Services;

/// <summary>In-memory cache; keys from CacheKey and their parameters, removal by prefix</summary>
public class MemoryStaticCacheManager : IStaticCacheManager
{
    private readonly ConcurrentDictionary<string, (object Value, CacheKey Key)> _entries = new();

    public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters) =>
        cacheKey.Create(p => p is BaseEntity entity ? entity.Id : p, cacheKeyParameters);

    /// <summary>
    /// Entries here never expire and CacheTime is never read, whereas nopCommerce's memory cache
    /// drops an entry after its CacheTime and does not store the result when CacheTime is zero or
    /// less.
    /// </summary>
    public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
    {
        if (_entries.TryGetValue(key.Key, out var entry))
            return (T)entry.Value;
        var value = await acquire();
        _entries[key.Key] = (value, key);
        return value;
    }

    public Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        _entries.TryRemove(PrepareKeyForDefaultCache(cacheKey, cacheKeyParameters).Key, out _);
        return Task.CompletedTask;
    }

    public Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
    {
        prefix = prefixParameters.Length > 0 ? string.Format(prefix, prefixParameters) : prefix;
        foreach (var entry in _entries.Where(e => e.Key.StartsWith(prefix) || e.Value.Key.Prefixes.Any(p => p.StartsWith(prefix))).ToList())
            _entries.TryRemove(entry.Key, out _);
        return Task.CompletedTask;
    }
}

/// <summary>Settings: an ISettings class is stored as keys "ClassName.Property"</summary>
public class SettingService(IRepository<Setting> settingRepository) : ISettingService
{
    private static string ToText(object value, Type type) => value is IEnumerable<string> list && type != typeof(string)
        ? string.Join(",", list)
        : TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);

    private static object FromText(string text, Type type) => type == typeof(List<string>)
        ? text.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()
        : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);

    private static IEnumerable<PropertyInfo> SettingProperties<T>() =>
        typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite);

    private async Task<Setting> GetSettingAsync(string key, int storeId)
    {
        key = key.Trim().ToLowerInvariant();
        return await settingRepository.Table.FirstOrDefaultAsync(s => s.Name.ToLower() == key && s.StoreId == storeId);
    }

    public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new()
    {
        var settings = new T();
        foreach (var property in SettingProperties<T>())
        {
            var setting = await GetSettingAsync($"{typeof(T).Name}.{property.Name}", storeId) ?? await GetSettingAsync($"{typeof(T).Name}.{property.Name}", 0);
            if (setting?.Value != null)
                property.SetValue(settings, FromText(setting.Value, property.PropertyType));
        }
        return settings;
    }

    public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        foreach (var property in SettingProperties<T>())
        {
            var name = $"{typeof(T).Name}.{property.Name}";
            var value = ToText(property.GetValue(settings), property.PropertyType) ?? string.Empty;
            var setting = await GetSettingAsync(name, storeId);
            if (setting == null)
                await settingRepository.InsertAsync(new Setting { Name = name.ToLowerInvariant(), Value = value, StoreId = storeId });
            else
            {
                setting.Value = value;
                await settingRepository.UpdateAsync(setting);
            }
        }
    }

    public async Task DeleteSettingAsync<T>() where T : ISettings, new()
    {
        var prefix = $"{typeof(T).Name}.".ToLowerInvariant();
        foreach (var setting in await settingRepository.Table.Where(s => s.Name.ToLower().StartsWith(prefix)).ToListAsync())
            await settingRepository.DeleteAsync(setting);
    }

    public async Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
    {
        var setting = await GetSettingAsync(key, storeId);
        if (setting == null && loadSharedValueIfNotFound && storeId > 0)
            setting = await GetSettingAsync(key, 0);
        return setting?.Value == null ? defaultValue : (T)FromText(setting.Value, typeof(T));
    }
}

/// <summary>The working language (query string "languageid", else the first published one) and the guest customer</summary>
public class WorkContext(IHttpContextAccessor httpContextAccessor, ILanguageService languageService) : IWorkContext
{
    private Language _language;

    public async Task<Language> GetWorkingLanguageAsync()
    {
        if (_language != null)
            return _language;
        var languages = await languageService.GetAllLanguagesAsync();
        int.TryParse(httpContextAccessor.HttpContext?.Request.Query["languageid"], out var languageId);
        // nopCommerce takes the working language from the URL's language code, the customer's
        // saved choice or the store default; this stub reads only the "languageid" query value,
        // else the first listed language, and keeps the result in _language for later calls on the
        // same instance.
        return _language = languages.FirstOrDefault(l => l.Id == languageId) ?? languages.FirstOrDefault() ?? new Language();
    }

    /// <summary>
    /// Each call gives a new, unsaved Customer with Id 1, whereas nopCommerce returns the signed-in
    /// customer or the guest tied to the request's cookie, creating that guest when needed.
    /// </summary>
    public Task<Customer> GetCurrentCustomerAsync() => Task.FromResult(new Customer { Id = 1 });
}

/// <summary>The store whose Url has the request's host, else the first one</summary>
public class StoreContext(IHttpContextAccessor httpContextAccessor, IStoreService storeService) : IStoreContext
{
    public async Task<Store> GetCurrentStoreAsync()
    {
        var stores = await storeService.GetAllStoresAsync();
        var host = httpContextAccessor.HttpContext?.Request.Host.Value;
        // nopCommerce matches the request host against each store's comma-separated Hosts list;
        // this stub compares it with the authority of the store's Url instead.
        return stores.FirstOrDefault(s => host != null && Uri.TryCreate(s.Url, UriKind.Absolute, out var url) && url.Authority.Equals(host, StringComparison.OrdinalIgnoreCase))
            ?? stores.FirstOrDefault();
    }
}

/// <summary>The request's own scheme and host; with no request, the store's Url</summary>
public class WebHelper(IHttpContextAccessor httpContextAccessor, IRepository<Store> storeRepository) : IWebHelper
{
    /// <summary>
    /// useSsl is ignored and the scheme is the request's own, whereas nopCommerce builds the host
    /// with https when useSsl is true and http otherwise.
    /// </summary>
    public string GetStoreHost(bool useSsl)
    {
        var request = httpContextAccessor.HttpContext?.Request;
        if (request != null && request.Host.HasValue)
            return $"{request.Scheme}://{request.Host.Value}/";
        var url = storeRepository.Table.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id).Select(s => s.Url).FirstOrDefault();
        return string.IsNullOrWhiteSpace(url) ? "http://localhost/" : url.TrimEnd('/') + "/";
    }

    public string GetStoreLocation(bool? useSsl = null) => GetStoreHost(useSsl ?? false);

    public string GetThisPageUrl(bool includeQueryString, bool? useSsl = null, bool lowercaseUrl = false)
    {
        var request = httpContextAccessor.HttpContext?.Request;
        if (request == null)
            return string.Empty;
        var url = $"{GetStoreHost(false).TrimEnd('/')}{request.PathBase}{request.Path}{(includeQueryString ? request.QueryString.Value : string.Empty)}";
        return lowercaseUrl ? url.ToLowerInvariant() : url;
    }

    public T QueryString<T>(string name)
    {
        var value = httpContextAccessor.HttpContext?.Request.Query[name].ToString();
        return string.IsNullOrEmpty(value) ? default : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
    }
}

/// <summary>Paths under the content root: "~/" is the content root</summary>
public class NopFileProvider(IWebHostEnvironment environment) : INopFileProvider
{
    public string MapPath(string path) =>
        Path.Combine(environment.ContentRootPath, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));

    public bool FileExists(string filePath) => File.Exists(filePath);

    public long FileLength(string path) => File.Exists(path) ? new FileInfo(path).Length : -1;

    public void DeleteFile(string filePath) => File.Delete(filePath);

    public string GetFileName(string path) => Path.GetFileName(path);

    public Task<byte[]> ReadAllBytesAsync(string filePath) => File.ReadAllBytesAsync(filePath);
}

public class LanguageService(IRepository<Language> languageRepository) : ILanguageService
{
    /// <summary>
    /// storeId is ignored, so no store-mapping filter applies, unlike nopCommerce, which filters by
    /// store when storeId is above zero.
    /// </summary>
    public async Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0) =>
        await languageRepository.Table.Where(l => showHidden || l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).ToListAsync();
}

/// <summary>Locale resources per language and localized properties of entities</summary>
public class LocalizationService(IRepository<LocaleStringResource> resourceRepository, IRepository<LocalizedProperty> propertyRepository,
    ILanguageService languageService, IWorkContext workContext) : ILocalizationService, ILocalizedEntityService
{
    public async Task<string> GetResourceAsync(string resourceKey)
    {
        var languageId = (await workContext.GetWorkingLanguageAsync()).Id;
        var key = resourceKey.Trim().ToLowerInvariant();
        var resource = await resourceRepository.Table.FirstOrDefaultAsync(r => r.LanguageId == languageId && r.ResourceName.ToLower() == key);
        return resource?.ResourceValue ?? resourceKey;
    }

    public async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true, bool showHidden = false)
        where TEntity : BaseEntity, ILocalizedEntity
    {
        languageId ??= (await workContext.GetWorkingLanguageAsync()).Id;
        if (languageId > 0 && (!ensureTwoPublishedLanguages || (await languageService.GetAllLanguagesAsync()).Count > 1))
        {
            var group = typeof(TEntity).Name;
            var key = ((MemberExpression)keySelector.Body).Member.Name;
            var value = await propertyRepository.Table
                .Where(p => p.EntityId == entity.Id && p.LanguageId == languageId && p.LocaleKeyGroup == group && p.LocaleKey == key)
                .Select(p => p.LocaleValue).FirstOrDefaultAsync();
            if (!string.IsNullOrEmpty(value))
                return (TPropType)TypeDescriptor.GetConverter(typeof(TPropType)).ConvertFromInvariantString(value);
        }
        return returnDefaultValue ? keySelector.Compile()(entity) : default;
    }

    /// <summary>
    /// languageId is ignored and the resource is read in the working language, whereas nopCommerce
    /// looks it up in the given language.
    /// </summary>
    public async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct
    {
        var key = $"Enums.{typeof(TEnum).FullName}.{enumValue}";
        var text = await GetResourceAsync(key);
        return text == key ? CommonHelper.ConvertEnum(enumValue.ToString()) : text;
    }

    public async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
    {
        foreach (var language in await languageService.GetAllLanguagesAsync(true))
        {
            if (languageId.HasValue && language.Id != languageId)
                continue;
            var existing = await resourceRepository.Table.Where(r => r.LanguageId == language.Id).ToListAsync();
            foreach (var (name, value) in resources)
            {
                var resource = existing.FirstOrDefault(r => r.ResourceName.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (resource == null)
                    await resourceRepository.InsertAsync(new LocaleStringResource { LanguageId = language.Id, ResourceName = name, ResourceValue = value });
                else
                {
                    resource.ResourceValue = value;
                    await resourceRepository.UpdateAsync(resource);
                }
            }
        }
    }

    public async Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null)
    {
        var names = resourceNames.Select(n => n.ToLowerInvariant()).ToList();
        var resources = await resourceRepository.Table.Where(r => languageId == null || r.LanguageId == languageId).ToListAsync();
        foreach (var resource in resources.Where(r => names.Contains(r.ResourceName.ToLowerInvariant())))
            await resourceRepository.DeleteAsync(resource);
    }

    public async Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
        where T : BaseEntity, ILocalizedEntity
    {
        var group = typeof(T).Name;
        var key = ((MemberExpression)keySelector.Body).Member.Name;
        var property = await propertyRepository.Table
            .FirstOrDefaultAsync(p => p.EntityId == entity.Id && p.LanguageId == languageId && p.LocaleKeyGroup == group && p.LocaleKey == key);
        if (property != null && string.IsNullOrEmpty(localeValue))
            await propertyRepository.DeleteAsync(property);
        else if (property != null)
        {
            property.LocaleValue = localeValue;
            await propertyRepository.UpdateAsync(property);
        }
        else if (!string.IsNullOrEmpty(localeValue))
            await propertyRepository.InsertAsync(new LocalizedProperty { EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = group, LocaleKey = key, LocaleValue = localeValue });
    }
}

public class StoreService(IRepository<Store> storeRepository) : IStoreService
{
    public async Task<IList<Store>> GetAllStoresAsync() => await storeRepository.Table.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id).ToListAsync();

    public Task<Store> GetStoreByIdAsync(int storeId) => storeRepository.GetByIdAsync(storeId);
}

public class StoreMappingService(IRepository<StoreMapping> storeMappingRepository, IStoreContext storeContext) : IStoreMappingService
{
    public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
    {
        if (entity == null)
            return false;
        if (!entity.LimitedToStores)
            return true;
        var storeId = (await storeContext.GetCurrentStoreAsync()).Id;
        return (await GetStoreMappingsAsync(entity)).Any(m => m.StoreId == storeId);
    }

    public async Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
    {
        var name = typeof(TEntity).Name;
        return await storeMappingRepository.Table.Where(m => m.EntityId == entity.Id && m.EntityName == name).ToListAsync();
    }

    public Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported =>
        storeMappingRepository.InsertAsync(new StoreMapping { EntityId = entity.Id, EntityName = typeof(TEntity).Name, StoreId = storeId });

    public Task DeleteStoreMappingAsync(StoreMapping storeMapping) => storeMappingRepository.DeleteAsync(storeMapping);
}

/// <summary>Catalog reads</summary>
public class CatalogService(IRepository<Product> productRepository, IRepository<Category> categoryRepository, IRepository<Manufacturer> manufacturerRepository,
    IRepository<ProductCategory> productCategoryRepository, IRepository<ProductManufacturer> productManufacturerRepository, IRepository<TierPrice> tierPriceRepository,
    IRepository<ProductTag> productTagRepository, IRepository<ProductProductTagMapping> productTagMappingRepository,
    IRepository<SpecificationAttribute> specificationAttributeRepository, IRepository<SpecificationAttributeOption> specificationAttributeOptionRepository,
    IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository, IRepository<Vendor> vendorRepository,
    IRepository<BlogPost> blogPostRepository, IRepository<NewsItem> newsItemRepository)
    : IProductService, ICategoryService, IManufacturerService, ISpecificationAttributeService, IProductTagService, IVendorService, IBlogService, INewsService
{
    public Task<Product> GetProductByIdAsync(int productId) => productRepository.GetByIdAsync(productId);

    /// <summary>
    /// Returns StockQuantity whatever the product's inventory method; nopCommerce returns 0 unless
    /// stock is managed and, with multiple warehouses, sums the warehouse quantities.
    /// </summary>
    public Task<int> GetTotalStockQuantityAsync(Product product) => Task.FromResult(product.StockQuantity);

    /// <summary>
    /// customer is ignored and no dates are checked, whereas nopCommerce also filters tier prices
    /// by the customer's roles and start and end dates and returns none when HasTierPrices is
    /// false.
    /// </summary>
    public async Task<IList<TierPrice>> GetTierPricesAsync(Product product, Customer customer, Store store) =>
        await tierPriceRepository.Table.Where(tp => tp.ProductId == product.Id && (tp.StoreId == 0 || tp.StoreId == store.Id)).ToListAsync();

    public Task<Category> GetCategoryByIdAsync(int categoryId) => categoryRepository.GetByIdAsync(categoryId);

    /// <summary>
    /// storeId is ignored and no store or access filtering happens; nopCommerce applies both unless
    /// showHidden and sorts the result as a category tree, not by parent id.
    /// </summary>
    public async Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false) =>
        await categoryRepository.Table.Where(c => showHidden || c.Published).OrderBy(c => c.ParentCategoryId).ThenBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();

    public async Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId) =>
        await productCategoryRepository.Table.Where(pc => pc.ProductId == productId).OrderBy(pc => pc.DisplayOrder).ToListAsync();

    public async Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>")
    {
        var names = new List<string>();
        for (var current = category; current != null && names.Count < 100;
             current = current.ParentCategoryId == 0 ? null : allCategories?.FirstOrDefault(c => c.Id == current.ParentCategoryId) ?? await GetCategoryByIdAsync(current.ParentCategoryId))
            names.Insert(0, current.Name);
        return string.Join($" {separator} ", names);
    }

    public Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId) => manufacturerRepository.GetByIdAsync(manufacturerId);

    public async Task<IList<Manufacturer>> GetAllManufacturersAsync(bool showHidden = false) =>
        await manufacturerRepository.Table.Where(m => showHidden || m.Published).OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToListAsync();

    public async Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId) =>
        await productManufacturerRepository.Table.Where(pm => pm.ProductId == productId).OrderBy(pm => pm.DisplayOrder).ToListAsync();

    public Task<IPagedList<SpecificationAttribute>> GetSpecificationAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue) =>
        specificationAttributeRepository.GetAllPagedAsync(q => q.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id), pageIndex, pageSize);

    public Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId) =>
        specificationAttributeOptionRepository.GetByIdAsync(specificationAttributeOptionId);

    public async Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId) =>
        await specificationAttributeOptionRepository.Table.Where(o => o.SpecificationAttributeId == specificationAttributeId).OrderBy(o => o.DisplayOrder).ToListAsync();

    public async Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId) =>
        await productSpecificationAttributeRepository.Table.Where(a => a.ProductId == productId).ToListAsync();

    public Task<ProductTag> GetProductTagByIdAsync(int productTagId) => productTagRepository.GetByIdAsync(productTagId);

    public async Task<IList<ProductTag>> GetAllProductTagsByProductIdAsync(int productId) =>
        await (from tag in productTagRepository.Table
               join mapping in productTagMappingRepository.Table on tag.Id equals mapping.ProductTagId
               where mapping.ProductId == productId
               select tag).ToListAsync();

    public Task<Vendor> GetVendorByIdAsync(int vendorId) => vendorRepository.GetByIdAsync(vendorId);

    public Task<BlogPost> GetBlogPostByIdAsync(int blogPostId) => blogPostRepository.GetByIdAsync(blogPostId);

    public Task<NewsItem> GetNewsByIdAsync(int newsId) => newsItemRepository.GetByIdAsync(newsId);
}

/// <summary>Sign-in is not rebuilt: the admin is granted every permission</summary>
public class PermissionService : IPermissionService
{
    public Task<bool> AuthorizeAsync(PermissionRecord permission) => Task.FromResult(true);
}

/// <summary>The host's log: nothing is written</summary>
public class NullLogger : Nop.Services.Logging.ILogger
{
}

/// <summary>Notifications kept in TempData until the next admin page shows them</summary>
public class NotificationService(IHttpContextAccessor httpContextAccessor, ITempDataDictionaryFactory tempDataDictionaryFactory) : INotificationService
{
    public const string TempDataKey = "nop.notifications";

    private void Add(string type, string message)
    {
        var tempData = tempDataDictionaryFactory.GetTempData(httpContextAccessor.HttpContext);
        var list = tempData.Peek(TempDataKey) is string json ? JsonSerializer.Deserialize<List<string[]>>(json) : new List<string[]>();
        list.Add([type, message]);
        tempData[TempDataKey] = JsonSerializer.Serialize(list);
    }

    /// <summary>
    /// The encode flag is ignored, so the message is stored as given, whereas nopCommerce
    /// HTML-encodes it when encode is true.
    /// </summary>
    public void SuccessNotification(string message, bool encode = true) => Add("success", message);

    public void ErrorNotification(string message, bool encode = true) => Add("error", message);
}

/// <summary>The admin model factories: languages, stores</summary>
public class AdminModelFactory(ILanguageService languageService, IStoreService storeService, IStoreMappingService storeMappingService)
    : ILocalizedModelFactory, IStoreMappingSupportedModelFactory, IBaseAdminModelFactory
{
    public async Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel, new()
    {
        var locales = new List<T>();
        foreach (var language in await languageService.GetAllLanguagesAsync(true))
        {
            var locale = new T { LanguageId = language.Id };
            if (configure != null)
                await configure(locale, language.Id);
            locales.Add(locale);
        }
        return locales;
    }

    public async Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
        where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported
    {
        if (!ignoreStoreMappings && entity != null)
            model.SelectedStoreIds = (await storeMappingService.GetStoreMappingsAsync(entity)).Select(m => m.StoreId).ToList();
        await PrepareStoresAsync(model.AvailableStores, false);
        foreach (var item in model.AvailableStores)
            item.Selected = model.SelectedStoreIds.Contains(int.Parse(item.Value));
    }

    /// <summary>
    /// With no defaultItemText the first item reads the literal "All", where nopCommerce uses the
    /// localized "Admin.Common.All" resource.
    /// </summary>
    public async Task PrepareStoresAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
    {
        foreach (var store in await storeService.GetAllStoresAsync())
            items.Add(new SelectListItem { Value = store.Id.ToString(), Text = store.Name });
        if (withSpecialDefaultItem)
            items.Insert(0, new SelectListItem { Value = "0", Text = defaultItemText ?? "All" });
    }
}
