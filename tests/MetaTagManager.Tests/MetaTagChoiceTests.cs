/*
 * Calls the service's page lookup directly, without HTTP, to pin down which tag wins for a page
 * type, entity, page number and route. ChooseAsync defaults to no entity, the first page and
 * Home/Index, and tests override only what they need. The cases show several rules. Disabled tags
 * and tags limited to another store are skipped. A tag with category, manufacturer or product
 * mappings fits only matching entities, while an unmapped tag fits all. The lower Priority number
 * wins. Conditions can exclude a tag that otherwise fits.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Xunit;

namespace MetaTagManager.Tests;

/// <summary>Which meta tag MetaTagManagerService.GetMetaTagByPageAsync chooses for a page, on the sample catalog:
/// product 1 (Notebooks under Computers, Contoso, price 900, old price 1000, tier price 850, 12 in stock, free shipping, 10 days old, "14 inch", "Silver"),
/// product 2 (Desktops under Computers, Fabrikam, pre-order, no specification), product 3 (Apparel, no manufacturer)</summary>
public class MetaTagChoiceTests : ShopTest
{
    /// <summary>
    /// Fills in the remaining arguments of the service lookup, including a fixed 1, so each test
    /// states only the type, entity, page and route.
    /// </summary>
    private Task<MetaTag> ChooseAsync(MetaTagType type, int entityId = 0, bool secondPage = false, string controller = "Home", string action = "Index") =>
        Service.GetMetaTagByPageAsync(type, controller, action, entityId, 1, secondPage);

    [Fact]
    public async Task PageTypeEnabledAndStoreLimitsDecide()
    {
        // A disabled tag is never chosen, even when it is the only candidate.
        await AddTagAsync(MetaTagType.HomePage, "off", t => t.Enabled = false);
        Assert.Null(await ChooseAsync(MetaTagType.HomePage));

        // ForSecondPages set to true still lets the tag serve the first page.
        var home = await AddTagAsync(MetaTagType.HomePage, "home", t => t.ForSecondPages = true);
        Assert.Equal(home.Id, (await ChooseAsync(MetaTagType.HomePage))?.Id);
        // Tags are chosen only for their own page type.
        Assert.Null(await ChooseAsync(MetaTagType.NewProducts));

        // Limiting the tag to another store hides it from this lookup.
        await LimitToOtherStoreAsync(home);
        Assert.Null(await ChooseAsync(MetaTagType.HomePage));
    }

    [Fact]
    public async Task ProductsMatchByManufacturerCategoryWithParentsAndProduct()
    {
        // Three mapped tags with priorities 1, 2 and 3: manufacturer 1, category 1 and product 3.
        var byManufacturer = await AddTagAsync(MetaTagType.Product, "contoso", t => t.Priority = 1);
        await Service.InsertMetaTagManufacturerAsync(new MetaTagManufacturer { MetaTagId = byManufacturer.Id, ManufacturerId = 1 });
        var byCategory = await AddTagAsync(MetaTagType.Product, "computers", t => t.Priority = 2);
        await Service.InsertMetaTagCategoryAsync(new MetaTagCategory { MetaTagId = byCategory.Id, CategoryId = 1 });
        var byProduct = await AddTagAsync(MetaTagType.Product, "shirt", t => t.Priority = 3);
        await Service.InsertMetaTagProductAsync(new MetaTagProduct { MetaTagId = byProduct.Id, ProductId = 3 });

        // A new published product with no category or manufacturer matches none of the mapped
        // tags, so nothing is chosen until an unmapped tag exists.
        var unmatched = new Product { Name = "Unmatched", Published = true };
        await Get<IRepository<Product>>().InsertAsync(unmatched);
        Assert.Null(await ChooseAsync(MetaTagType.Product, unmatched.Id));
        // An unmapped tag matches any product, but at priority 4 it loses wherever a mapped tag
        // also matches.
        var forAll = await AddTagAsync(MetaTagType.Product, "all", t => t.Priority = 4);

        // Product 1 matches both the manufacturer tag and, through its parent category, the
        // category tag; priority 1 wins.
        Assert.Equal(byManufacturer.Id, (await ChooseAsync(MetaTagType.Product, 1))?.Id);
        // Product 2 sits under category 1 through its child category, so a parent-category mapping
        // reaches it.
        Assert.Equal(byCategory.Id, (await ChooseAsync(MetaTagType.Product, 2))?.Id);
        Assert.Equal(byProduct.Id, (await ChooseAsync(MetaTagType.Product, 3))?.Id);
        Assert.Equal(forAll.Id, (await ChooseAsync(MetaTagType.Product, unmatched.Id))?.Id);
        // An unknown product id gets no tag, not even the unmapped one.
        Assert.Null(await ChooseAsync(MetaTagType.Product, 999));
    }

    [Fact]
    public async Task CategoryAndManufacturerPagesMatchTheirMappings()
    {
        var computers = await AddTagAsync(MetaTagType.Category, "computers", t => t.Priority = 1);
        await Service.InsertMetaTagCategoryAsync(new MetaTagCategory { MetaTagId = computers.Id, CategoryId = 1 });
        // Category 2 lies under category 1, so the mapping covers it, while category 4 is outside
        // it.
        Assert.Equal(computers.Id, (await ChooseAsync(MetaTagType.Category, 2))?.Id);
        Assert.Null(await ChooseAsync(MetaTagType.Category, 4));
        var allCategories = await AddTagAsync(MetaTagType.Category, "all", t => t.Priority = 2);
        // The unmapped category tag fills in for category 4.
        Assert.Equal(allCategories.Id, (await ChooseAsync(MetaTagType.Category, 4))?.Id);

        var fabrikam = await AddTagAsync(MetaTagType.Manufacturer, "fabrikam");
        await Service.InsertMetaTagManufacturerAsync(new MetaTagManufacturer { MetaTagId = fabrikam.Id, ManufacturerId = 2 });
        Assert.Equal(fabrikam.Id, (await ChooseAsync(MetaTagType.Manufacturer, 2))?.Id);
        // A manufacturer tag mapped to manufacturer 2 does not fit manufacturer 1.
        Assert.Null(await ChooseAsync(MetaTagType.Manufacturer, 1));
    }

    [Fact]
    public async Task ListingPagesTakeTagsForTheirPage()
    {
        var firstPage = await AddTagAsync(MetaTagType.BlogsTopPage, "first", t => t.Priority = 1);
        var secondPages = await AddTagAsync(MetaTagType.BlogsTopPage, "second", t => { t.Priority = 2; t.ForSecondPages = true; });

        // The first page takes the priority 1 tag. A second page takes only the tag marked
        // ForSecondPages, even though its priority is lower.
        Assert.Equal(firstPage.Id, (await ChooseAsync(MetaTagType.BlogsTopPage))?.Id);
        Assert.Equal(secondPages.Id, (await ChooseAsync(MetaTagType.BlogsTopPage, secondPage: true))?.Id);
    }

    [Fact]
    public async Task CustomTagsMatchControllerAndAction()
    {
        // The stored controller name keeps its Controller suffix and mixed case.
        var cart = await AddTagAsync(MetaTagType.Custom, "cart", t => { t.ControllerName = "ShoppingCartController"; t.ActionName = "Cart"; });

        // Matching ignores case and the Controller suffix, and both controller and action must
        // agree.
        Assert.Equal(cart.Id, (await ChooseAsync(MetaTagType.Custom, controller: "shoppingcart", action: "cart"))?.Id);
        Assert.Null(await ChooseAsync(MetaTagType.Custom, controller: "ShoppingCart", action: "Wishlist"));
        Assert.Null(await ChooseAsync(MetaTagType.Custom, controller: "Checkout", action: "Cart"));
    }

    /// <summary>One condition on a product tag; whether the product (product 1 if not given) matches it</summary>
    [Theory]
    [InlineData(1, 1, 0, 2, true)] //category is Notebooks
    [InlineData(1, 1, 1, 2, false)] //category is not Notebooks
    [InlineData(1, 2, 0, 2, false)] //manufacturer is Fabrikam
    [InlineData(1, 2, 1, 2, true)] //manufacturer is not Fabrikam
    [InlineData(1, 3, 0, 900, true)] //price = 900
    [InlineData(1, 3, 1, 900, false)] //price <> 900
    [InlineData(1, 3, 2, 900, false)] //price < 900
    [InlineData(1, 3, 3, 899, true)] //price > 899
    [InlineData(1, 3, 4, 899, false)] //price <= 899
    [InlineData(1, 3, 5, 900, true)] //price >= 900
    [InlineData(1, 4, 3, 11, true)] //quantity > 11
    [InlineData(1, 5, 0, 1, false)] //pre-order
    [InlineData(1, 6, 0, 1, true)] //free shipping
    [InlineData(1, 6, 1, 1, false)] //not free shipping
    [InlineData(1, 7, 0, 1, true)] //has a special price (tier price for one)
    [InlineData(1, 8, 4, 10, true)] //at most 10 days old
    [InlineData(1, 9, 0, 0, false)] //has no old price
    [InlineData(1, 10, 5, 10, true)] //discount of at least 10 percent
    [InlineData(2, 1, 0, 1, true)] //specification "14 inch"
    [InlineData(2, 1, 1, 1, false)] //specification other than "14 inch"
    [InlineData(2, 1, 1, 1, true, 2)] //product 2 has no "14 inch"
    public async Task ConditionsDecideForProducts(int type, int property, int conditionOperator, int value, bool matches, int productId = 1)
    {
        // Each case stores one condition on the only product tag. The columns are condition type
        // (1 product, 2 specification), property, operator (0 equal, 1 not equal, 2 less, 3
        // greater, 4 at most, 5 at least) and value. For example, 1, 3, 3, 899 asks whether
        // product 1's price of 900 is above 899; it is, so the tag is chosen.
        var tag = await AddTagAsync(MetaTagType.Product, "conditional");
        await Service.InsertMetaTagConditionAsync(new MetaTagCondition
        {
            MetaTagId = tag.Id, ConditionTypeId = type, ConditionPropertyId = property, ConditionOperatorId = conditionOperator, ConditionValueId = value
        });

        // A failed condition leaves no tag at all, because this is the only candidate.
        Assert.Equal(matches ? tag.Id : null, (await ChooseAsync(MetaTagType.Product, productId))?.Id);
    }
}
