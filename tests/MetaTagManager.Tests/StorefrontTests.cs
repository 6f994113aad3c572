/*
 * Requests storefront pages through the ShopTest client and compares the title, meta description
 * and meta keywords the plugin renders. The base class installs the plugin, and InitializeAsync
 * then enables it, so each test starts with it active. The tests cover which tag each page type
 * picks up, token replacement by language, page number and store, and the disabled plugin. They
 * also check that edits to a tag and to its mappings show on the very next request. Where no tag
 * applies, the store's default head is expected.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Nop.Services.Localization;
using Xunit;

namespace MetaTagManager.Tests;

/// <summary>The storefront head (MetaTagNopHtmlHelper) and its cache</summary>
public class StorefrontTests : ShopTest
{
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Runs after base initialization, because the settings are changed only once the plugin is
        // installed.
        await ConfigureAsync(s => s.Enabled = true);
    }

    [Fact]
    public async Task HeadShowsTheMatchingTagOnEveryPageType()
    {
        // Category, Manufacturer, Vendor, SearchPage and ProductTagPage also appear under a
        // /Catalog route, so one tag has to serve both URLs.
        var pages = new (MetaTagType Type, string Url)[]
        {
            (MetaTagType.Product, "/Product/Product/1"), (MetaTagType.Category, "/Category/Category/2"), (MetaTagType.Manufacturer, "/Manufacturer/Manufacturer/1"),
            (MetaTagType.HomePage, "/"), (MetaTagType.Vendor, "/Manufacturer/Vendor/1"), (MetaTagType.SearchPage, "/Category/Search"),
            (MetaTagType.ArticleTopPage, "/Articles/List"), (MetaTagType.NewsTopPage, "/News/List"), (MetaTagType.BlogsTopPage, "/Blog/List"),
            (MetaTagType.NewProducts, "/Product/NewProducts"), (MetaTagType.ContactUs, "/Common/ContactUs"), (MetaTagType.ArticleOnePage, "/Articles/ArticleDetails/1"),
            (MetaTagType.NewsOnePage, "/News/NewsItem/1"), (MetaTagType.BlogsOnePage, "/Blog/BlogPost/1"), (MetaTagType.ProductTagPage, "/Category/ProductsByTag/1"),
            (MetaTagType.BlogPostTagPage, "/Blog/BlogByTag/news"), (MetaTagType.ProductReviewPage, "/Product/ProductReviews/1"),
            (MetaTagType.BlogByMonthPage, "/Blog/ByMonth/2026-12"), (MetaTagType.Collection, "/Catalog/Collection/1"), (MetaTagType.Custom, "/ShoppingCart/Cart"),
            (MetaTagType.Category, "/Catalog/Category/2"), (MetaTagType.Manufacturer, "/Catalog/Manufacturer/1"), (MetaTagType.Vendor, "/Catalog/Vendor/1"),
            (MetaTagType.SearchPage, "/Catalog/Search"), (MetaTagType.ProductTagPage, "/Catalog/ProductsByTag/1")
        };
        // Adds one tag per distinct type, and all of them get ShoppingCart/Cart. The Custom row's
        // cart URL matches those names, and the other rows still expect their own tag.
        foreach (var type in pages.Select(p => p.Type).Distinct())
            await AddTagAsync(type, $"{type} page", t => { t.ControllerName = "ShoppingCart"; t.ActionName = "Cart"; });

        // Expected values follow AddTagAsync's defaults, e.g. Product gives "Product page",
        // "Product page description" and "Product page keywords".
        foreach (var (type, url) in pages)
            Assert.Equal(($"{type} page", $"{type} page description", $"{type} page keywords"), await HeadAsync(url));
    }

    [Fact]
    public async Task HeadReplacesTokensInTheLanguageWithinTheStores()
    {
        // The assertion below shows that %meta.title% in the description becomes the store's
        // default title and %ProductCategory% becomes Notebooks. The keywords are built from the
        // title, so their tokens are replaced too.
        var tag = await AddTagAsync(MetaTagType.Product, "%ProductName% | %StoreName%", t => t.MetaDescription = "%meta.title% - %ProductCategory%");
        await Get<ILocalizedEntityService>().SaveLocalizedValueAsync(tag, t => t.MetaTitle, "%SKU% kaufen", 2);
        var tokens = Get<IMetaTagTokenProvider>();
        // Takes the first token that Category pages offer and the home page doesn't; the page-3
        // assertion shows it renders the page number.
        var pageToken = tokens.GetMetaTagTokens(MetaTagType.Category).Except(tokens.GetMetaTagTokens(MetaTagType.HomePage)).First();
        await AddTagAsync(MetaTagType.Category, $"Page {pageToken}", t => t.ForSecondPages = true);

        Assert.Equal(("Contoso Notebook 14 | Stand-in shop", "Stand-in shop - Notebooks", "Contoso Notebook 14 | Stand-in shop keywords"), await HeadAsync("/Product/Product/1"));
        Assert.Equal("CN-14 kaufen", (await HeadAsync("/Product/Product/1?languageid=2")).Title);
        Assert.Equal("Page 3", (await HeadAsync("/Category/Category/2?pagenumber=3")).Title);
        // Without a page number the ForSecondPages tag is skipped and the store's own title stays.
        Assert.Equal("Stand-in shop", (await HeadAsync("/Category/Category/2")).Title);

        // Once the tag is mapped only to another store, a product page from the serving store
        // falls back to the store's own head.
        await LimitToOtherStoreAsync(tag);
        Assert.Equal(("Stand-in shop", "The stand-in shop", "shop, stand-in"), await HeadAsync("/Product/Product/2"));
    }

    [Fact]
    public async Task DisabledPluginLeavesThePagesOwnHead()
    {
        await AddTagAsync(MetaTagType.HomePage, "home");
        // The tag stays stored, and switching the setting off alone is enough to leave the home
        // page's own head.
        await ConfigureAsync(s => s.Enabled = false);

        Assert.Equal(("Stand-in shop", "The stand-in shop", "shop, stand-in"), await HeadAsync("/"));
    }

    [Fact]
    public async Task ChangesShowOnTheNextPageView()
    {
        var tag = await AddTagAsync(MetaTagType.Product, "first");
        Assert.Equal("first", (await HeadAsync("/Product/Product/1")).Title);

        tag.MetaTitle = "changed";
        // The updated title shows on the next request, so no cached copy of the tag outlives the
        // update.
        await Service.UpdateMetaTagAsync(tag);
        Assert.Equal("changed", (await HeadAsync("/Product/Product/1")).Title);

        var mapping = new MetaTagProduct { MetaTagId = tag.Id, ProductId = 2 };
        // Mapping the tag to product 2 alone takes it off product 1, and deleting the mapping
        // brings it back. The category and manufacturer mappings below do the same.
        await Service.InsertMetaTagProductAsync(mapping);
        Assert.Equal("Stand-in shop", (await HeadAsync("/Product/Product/1")).Title);
        await Service.DeleteMetaTagProductAsync(mapping);
        Assert.Equal("changed", (await HeadAsync("/Product/Product/1")).Title);

        var category = new MetaTagCategory { MetaTagId = tag.Id, CategoryId = 4 };
        await Service.InsertMetaTagCategoryAsync(category);
        Assert.Equal("Stand-in shop", (await HeadAsync("/Product/Product/1")).Title);
        await Service.DeleteMetaTagCategoryAsync(category);

        var manufacturer = new MetaTagManufacturer { MetaTagId = tag.Id, ManufacturerId = 2 };
        await Service.InsertMetaTagManufacturerAsync(manufacturer);
        Assert.Equal("Stand-in shop", (await HeadAsync("/Product/Product/1")).Title);
        await Service.DeleteMetaTagManufacturerAsync(manufacturer);

        // A condition that product 1 does not meet also removes the tag; the condition's ids are
        // used as they stand.
        await Service.InsertMetaTagConditionAsync(new MetaTagCondition { MetaTagId = tag.Id, ConditionTypeId = 1, ConditionPropertyId = 3, ConditionOperatorId = 2, ConditionValueId = 100 });
        Assert.Equal("Stand-in shop", (await HeadAsync("/Product/Product/1")).Title);
    }
}
