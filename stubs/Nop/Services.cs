// Stand-in for nopCommerce (stubs/, README): the service contracts that the plugin calls; the stand-in shop (stubs/Nop.Web) implements them.
using System.Linq.Expressions;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Events;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
        Task DeleteSettingAsync<T>() where T : ISettings, new();
        Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        /// <summary>The resource's value in the working language; the key itself when there is none</summary>
        Task<string> GetResourceAsync(string resourceKey);

        Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
            int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true, bool showHidden = false)
            where TEntity : BaseEntity, ILocalizedEntity;

        Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct;

        /// <summary>Adds or updates resources in every language, or in the given one</summary>
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);

        Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null);
    }

    public interface ILocalizedEntityService
    {
        Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity;
    }

    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();
        Task<Store> GetStoreByIdAsync(int storeId);
    }

    public interface IStoreMappingService
    {
        /// <summary>Whether the entity is available in the current store</summary>
        Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
        Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
        Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
        Task DeleteStoreMappingAsync(StoreMapping storeMapping);
    }
}

namespace Nop.Services.Catalog
{
    public interface IProductService
    {
        Task<Product> GetProductByIdAsync(int productId);
        Task<int> GetTotalStockQuantityAsync(Product product);
        Task<IList<TierPrice>> GetTierPricesAsync(Product product, Customer customer, Store store);
    }

    public interface ICategoryService
    {
        Task<Category> GetCategoryByIdAsync(int categoryId);
        Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false);
        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId);
        Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>");
    }

    public interface IManufacturerService
    {
        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);
        Task<IList<Manufacturer>> GetAllManufacturersAsync(bool showHidden = false);
        Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId);
    }

    public interface ISpecificationAttributeService
    {
        Task<IPagedList<SpecificationAttribute>> GetSpecificationAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue);
        Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId);
        Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId);
        Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId);
    }

    public interface IProductTagService
    {
        Task<ProductTag> GetProductTagByIdAsync(int productTagId);
        Task<IList<ProductTag>> GetAllProductTagsByProductIdAsync(int productId);
    }
}

namespace Nop.Services.Vendors
{
    public interface IVendorService
    {
        Task<Vendor> GetVendorByIdAsync(int vendorId);
    }
}

namespace Nop.Services.Blogs
{
    public interface IBlogService
    {
        Task<BlogPost> GetBlogPostByIdAsync(int blogPostId);
    }
}

namespace Nop.Services.News
{
    public interface INewsService
    {
        Task<NewsItem> GetNewsByIdAsync(int newsId);
    }
}

namespace Nop.Services.Security
{
    public class PermissionRecord
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
    }

    public static class StandardPermissionProvider
    {
        public static readonly PermissionRecord AccessAdminPanel = new() { Name = "Access admin area", SystemName = "AccessAdminPanel" };
        public static readonly PermissionRecord ManageSettings = new() { Name = "Admin area. Manage Settings", SystemName = "ManageSettings" };
        public static readonly PermissionRecord ManagePlugins = new() { Name = "Admin area. Manage Plugins", SystemName = "ManagePlugins" };
    }

    public interface IPermissionService
    {
        Task<bool> AuthorizeAsync(PermissionRecord permission);
    }
}

namespace Nop.Services.Messages
{
    /// <summary>Notifications shown on the next admin page</summary>
    public interface INotificationService
    {
        void SuccessNotification(string message, bool encode = true);
        void ErrorNotification(string message, bool encode = true);
    }
}

namespace Nop.Services.Logging
{
    /// <summary>The host's log; the plugin only takes it in</summary>
    public interface ILogger
    {
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
    }
}

namespace Nop.Services.Caching
{
    /// <summary>Clears an entity's cache when it is inserted, updated or deleted</summary>
    public abstract class CacheEventConsumer<TEntity> :
        IConsumer<EntityInsertedEvent<TEntity>>,
        IConsumer<EntityUpdatedEvent<TEntity>>,
        IConsumer<EntityDeletedEvent<TEntity>>
        where TEntity : BaseEntity
    {
        protected readonly IStaticCacheManager _staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();

        protected virtual Task ClearCacheAsync(TEntity entity) => Task.CompletedTask;

        protected virtual Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters) =>
            _staticCacheManager.RemoveByPrefixAsync(prefix, prefixParameters);

        /// <summary>
        /// Each handler only passes the entity to ClearCacheAsync, while nopCommerce's handlers
        /// first also remove the entity type's own cache entries, such as the by-id and
        /// all-entities entries; this stub leaves those in place.
        /// </summary>
        public virtual Task HandleEventAsync(EntityInsertedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);

        public virtual Task HandleEventAsync(EntityUpdatedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);

        public virtual Task HandleEventAsync(EntityDeletedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);
    }
}

namespace Nop.Services.Plugins
{
    /// <summary>A plugin's descriptor, read from its plugin.json</summary>
    public class PluginDescriptor
    {
        public string Group { get; set; }
        public string FriendlyName { get; set; }
        public string SystemName { get; set; }
        public string Version { get; set; }
        public IList<string> SupportedVersions { get; set; } = new List<string>();
        public string Author { get; set; }
        public int DisplayOrder { get; set; }
        public string Description { get; set; }
        public bool Installed { get; set; }
        public Type PluginType { get; set; }
    }

    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        string GetConfigurationPageUrl();
        Task InstallAsync();
        Task UninstallAsync();
        Task UpdateAsync(string currentVersion, string targetVersion);
    }

    /// <summary>
    /// InstalledOnly is the only member here and is 0, while nopCommerce's enum also has All and
    /// NotInstalledOnly.
    /// </summary>
    public enum LoadPluginsMode
    {
        InstalledOnly = 0
    }

    /// <summary>Finds the plugins' descriptors</summary>
    public interface IPluginService
    {
        Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin;
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        public virtual string GetConfigurationPageUrl() => null;

        public virtual Task InstallAsync() => Task.CompletedTask;

        public virtual Task UninstallAsync() => Task.CompletedTask;

        public virtual Task UpdateAsync(string currentVersion, string targetVersion) => Task.CompletedTask;
    }
}

namespace Nop.Services.Common
{
    public interface IMiscPlugin : Plugins.IPlugin
    {
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : Plugins.IPlugin
    {
        bool HideInWidgetList { get; }
        Task<IList<string>> GetWidgetZonesAsync();
        Type GetWidgetViewComponent(string widgetZone);
    }
}
