// Stand-in for nopCommerce (stubs/, README): the host's own tables and the sample data made at first start.
using LinqToDB;
using LinqToDB.Async;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Data;

namespace Nop.Web.Services;

public static class SampleData
{
    /// <summary>The host's own tables, created by linq2db</summary>
    public static readonly Type[] HostEntities =
    [
        typeof(Store), typeof(Language), typeof(Setting), typeof(LocaleStringResource), typeof(LocalizedProperty), typeof(StoreMapping),
        typeof(Category), typeof(Manufacturer), typeof(Vendor), typeof(Product), typeof(ProductCategory), typeof(ProductManufacturer),
        typeof(TierPrice), typeof(ProductTag), typeof(ProductProductTagMapping), typeof(SpecificationAttribute),
        typeof(SpecificationAttributeOption), typeof(ProductSpecificationAttribute), typeof(BlogPost), typeof(NewsItem)
    ];

    /// <summary>
    /// Tables come from linq2db's mapping and are created only when they do not exist, so a changed
    /// entity never alters an existing table. nopCommerce builds its schema with FluentMigrator
    /// migrations.
    /// </summary>
    public static void CreateTable<T>(NopDataConnection dataConnection) where T : class =>
        dataConnection.CreateTable<T>(tableOptions: TableOptions.CreateIfNotExists);

    private static async Task<T> AddAsync<T>(IServiceProvider services, T entity) where T : BaseEntity
    {
        await services.GetRequiredService<IRepository<T>>().InsertAsync(entity);
        return entity;
    }

    /// <summary>One store at the given address, two languages, a catalog, a blog post and a news item; only into an empty database</summary>
    public static async Task InstallAsync(IServiceProvider services, string storeUrl)
    {
        // Returns as soon as any store exists, so sample data is written only once per database.
        // nopCommerce installs sample data only when it is chosen on the installation page.
        if (await services.GetRequiredService<IRepository<Store>>().Table.AnyAsync())
            return;

        await AddAsync(services, new Store
        {
            Name = "Stand-in shop", Url = storeUrl.TrimEnd('/') + "/", DefaultTitle = "Stand-in shop",
            DefaultMetaDescription = "The stand-in shop", DefaultMetaKeywords = "shop, stand-in"
        });
        var english = await AddAsync(services, new Language { Name = "English", LanguageCulture = "en-US", Published = true, DisplayOrder = 1 });
        await AddAsync(services, new Language { Name = "Deutsch", LanguageCulture = "de-DE", Published = true, DisplayOrder = 2 });

        var computers = await AddAsync(services, new Category { Name = "Computers", MetaTitle = "Computers to buy", Published = true, DisplayOrder = 1 });
        var notebooks = await AddAsync(services, new Category { Name = "Notebooks", ParentCategoryId = computers.Id, Published = true, DisplayOrder = 1 });
        var desktops = await AddAsync(services, new Category { Name = "Desktops", ParentCategoryId = computers.Id, Published = true, DisplayOrder = 2 });
        var apparel = await AddAsync(services, new Category { Name = "Apparel", Published = true, DisplayOrder = 2 });
        var contoso = await AddAsync(services, new Manufacturer { Name = "Contoso", MetaTitle = "Contoso devices", Published = true, DisplayOrder = 1 });
        var fabrikam = await AddAsync(services, new Manufacturer { Name = "Fabrikam", Published = true, DisplayOrder = 2 });
        await AddAsync(services, new Vendor { Name = "Northwind Traders", MetaTitle = "Northwind" });

        var screen = await AddAsync(services, new SpecificationAttribute { Name = "Screen size", DisplayOrder = 1 });
        var screen14 = await AddAsync(services, new SpecificationAttributeOption { SpecificationAttributeId = screen.Id, Name = "14 inch", DisplayOrder = 1 });
        await AddAsync(services, new SpecificationAttributeOption { SpecificationAttributeId = screen.Id, Name = "17 inch", DisplayOrder = 2 });
        var color = await AddAsync(services, new SpecificationAttribute { Name = "Color", DisplayOrder = 2 });
        var silver = await AddAsync(services, new SpecificationAttributeOption { SpecificationAttributeId = color.Id, Name = "Silver", DisplayOrder = 1 });
        var laptopTag = await AddAsync(services, new ProductTag { Name = "laptop" });
        var saleTag = await AddAsync(services, new ProductTag { Name = "sale" });

        var notebook = await AddAsync(services, new Product
        {
            Name = "Contoso Notebook 14", Sku = "CN-14", Gtin = "0001234567890", ManufacturerPartNumber = "CN14-2024", MetaTitle = "Notebook 14 deal",
            ProductType = ProductType.SimpleProduct, ManageInventoryMethod = ManageInventoryMethod.ManageStock, StockQuantity = 12,
            Price = 900m, OldPrice = 1000m, HasTierPrices = true, IsFreeShipping = true, Published = true, CreatedOnUtc = DateTime.UtcNow.AddDays(-10)
        });
        var desktop = await AddAsync(services, new Product
        {
            Name = "Fabrikam Desktop Pro", Sku = "FD-PRO", ProductType = ProductType.SimpleProduct, ManageInventoryMethod = ManageInventoryMethod.ManageStock,
            StockQuantity = 3, Price = 1500m, AvailableForPreOrder = true, Published = true, CreatedOnUtc = DateTime.UtcNow.AddDays(-100)
        });
        var shirt = await AddAsync(services, new Product
        {
            Name = "Cotton T-Shirt", Sku = "TS-1", ProductType = ProductType.SimpleProduct, Price = 20m, Published = true, CreatedOnUtc = DateTime.UtcNow.AddDays(-1)
        });

        await AddAsync(services, new ProductCategory { ProductId = notebook.Id, CategoryId = notebooks.Id });
        await AddAsync(services, new ProductCategory { ProductId = desktop.Id, CategoryId = desktops.Id });
        await AddAsync(services, new ProductCategory { ProductId = shirt.Id, CategoryId = apparel.Id });
        await AddAsync(services, new ProductManufacturer { ProductId = notebook.Id, ManufacturerId = contoso.Id });
        await AddAsync(services, new ProductManufacturer { ProductId = desktop.Id, ManufacturerId = fabrikam.Id });
        await AddAsync(services, new TierPrice { ProductId = notebook.Id, Quantity = 1, Price = 850m });
        await AddAsync(services, new TierPrice { ProductId = notebook.Id, Quantity = 5, Price = 800m });
        await AddAsync(services, new ProductSpecificationAttribute { ProductId = notebook.Id, SpecificationAttributeOptionId = screen14.Id });
        await AddAsync(services, new ProductSpecificationAttribute { ProductId = notebook.Id, SpecificationAttributeOptionId = silver.Id });
        await AddAsync(services, new ProductProductTagMapping { ProductId = notebook.Id, ProductTagId = laptopTag.Id });
        await AddAsync(services, new ProductProductTagMapping { ProductId = notebook.Id, ProductTagId = saleTag.Id });

        await AddAsync(services, new BlogPost { LanguageId = english.Id, Title = "Welcome to the shop", Tags = "news", MetaTitle = "Welcome", CreatedOnUtc = DateTime.UtcNow });
        await AddAsync(services, new NewsItem { LanguageId = english.Id, Title = "Shop opened", MetaTitle = "Opening" });
    }
}
