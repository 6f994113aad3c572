// Stand-in for nopCommerce (stubs/, README): the domain entities that the plugin and the stand-in shop use.
using Nop.Core.Configuration;
using Nop.Core.Domain.Localization;

namespace Nop.Core.Domain.Localization
{
    /// <summary>An entity whose properties can have per-language values</summary>
    public interface ILocalizedEntity
    {
    }

    public class Language : BaseEntity
    {
        public string Name { get; set; }
        public string LanguageCulture { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class LocaleStringResource : BaseEntity
    {
        public int LanguageId { get; set; }
        public string ResourceName { get; set; }
        public string ResourceValue { get; set; }
    }

    public class LocalizedProperty : BaseEntity
    {
        public int EntityId { get; set; }
        public int LanguageId { get; set; }
        public string LocaleKeyGroup { get; set; }
        public string LocaleKey { get; set; }
        public string LocaleValue { get; set; }
    }
}

namespace Nop.Core.Domain.Configuration
{
    public class Setting : BaseEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Stores
{
    /// <summary>An entity that can be limited to stores</summary>
    public interface IStoreMappingSupported
    {
        bool LimitedToStores { get; set; }
    }

    public class Store : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string DefaultTitle { get; set; }
        public string DefaultMetaDescription { get; set; }
        public string DefaultMetaKeywords { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class StoreMapping : BaseEntity
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    /// <summary>
    /// Only Email is kept here, while nopCommerce's Customer has many more columns, such as the
    /// customer GUID and the user name.
    /// </summary>
    public class Customer : BaseEntity
    {
        public string Email { get; set; }
    }
}

namespace Nop.Core.Domain.Cms
{
    public class WidgetSettings : ISettings
    {
        public List<string> ActiveWidgetSystemNames { get; set; } = new();
    }
}

namespace Nop.Core.Domain.Seo
{
    /// <summary>
    /// Holds no settings in this stub, while nopCommerce's SeoSettings carries the SEO options,
    /// such as the page title separator.
    /// </summary>
    public class SeoSettings : ISettings
    {
    }
}

namespace Nop.Core.Domain.Catalog
{
    using Nop.Core.Domain.Stores;

    public enum ProductType
    {
        SimpleProduct = 5,
        GroupedProduct = 10,
    }

    /// <summary>
    /// nopCommerce also defines ManageStockByAttributes (2); here a stored ManageInventoryMethodId
    /// of 2 casts to an unnamed value of this enum.
    /// </summary>
    public enum ManageInventoryMethod
    {
        DontManageStock = 0,
        ManageStock = 1,
    }

    public class CatalogSettings : ISettings
    {
        public bool IgnoreStoreLimitations { get; set; }
    }

    public class Product : BaseEntity, ILocalizedEntity, IStoreMappingSupported
    {
        public int ProductTypeId { get; set; }
        public string Name { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public string Sku { get; set; }
        public string ManufacturerPartNumber { get; set; }
        public string Gtin { get; set; }
        public bool IsFreeShipping { get; set; }
        public int ManageInventoryMethodId { get; set; }
        public int StockQuantity { get; set; }
        public bool AvailableForPreOrder { get; set; }
        public decimal Price { get; set; }
        public decimal OldPrice { get; set; }
        public bool HasTierPrices { get; set; }
        public int VendorId { get; set; }
        public bool Published { get; set; }
        public bool LimitedToStores { get; set; }
        public DateTime CreatedOnUtc { get; set; }

        public ProductType ProductType
        {
            get => (ProductType)ProductTypeId;
            set => ProductTypeId = (int)value;
        }

        public ManageInventoryMethod ManageInventoryMethod
        {
            get => (ManageInventoryMethod)ManageInventoryMethodId;
            set => ManageInventoryMethodId = (int)value;
        }
    }

    public class Category : BaseEntity, ILocalizedEntity, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public int ParentCategoryId { get; set; }
        public bool Published { get; set; }
        public bool LimitedToStores { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class Manufacturer : BaseEntity, ILocalizedEntity, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public bool Published { get; set; }
        public bool LimitedToStores { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductCategory : BaseEntity
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductManufacturer : BaseEntity
    {
        public int ProductId { get; set; }
        public int ManufacturerId { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class TierPrice : BaseEntity
    {
        public int ProductId { get; set; }
        public int StoreId { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }

    public class ProductTag : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
    }

    public class ProductProductTagMapping : BaseEntity
    {
        public int ProductId { get; set; }
        public int ProductTagId { get; set; }
    }

    public class SpecificationAttribute : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class SpecificationAttributeOption : BaseEntity, ILocalizedEntity
    {
        public int SpecificationAttributeId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductSpecificationAttribute : BaseEntity
    {
        public int ProductId { get; set; }
        public int SpecificationAttributeOptionId { get; set; }
    }
}

namespace Nop.Core.Domain.Vendors
{
    public class Vendor : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
    }
}

namespace Nop.Core.Domain.Blogs
{
    public class BlogPost : BaseEntity
    {
        public int LanguageId { get; set; }
        public string Title { get; set; }
        public string Tags { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Core.Domain.News
{
    public class NewsItem : BaseEntity
    {
        public int LanguageId { get; set; }
        public string Title { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
    }
}
