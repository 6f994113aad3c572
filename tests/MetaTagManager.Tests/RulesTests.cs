/*
 * Checks three rule areas against a shop from ShopTest: how IMetaTagTokenProvider replaces tokens
 * for each page type, the MetaTagModel validator's rule for Custom tags, and the licence state
 * TestDataPlugin reports for several serial numbers. The expected strings come from the shop's
 * seeded catalogue and store settings, and each service comes from a fresh scope through Get.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using FluentValidation;
using Nop.Core.Domain.Catalog;
using Nop.Services.Localization;
using Xunit;

namespace MetaTagManager.Tests;

/// <summary>The token replacement, the validator's Custom rule and the licence check</summary>
public class RulesTests : ShopTest
{
    [Fact]
    public async Task ReplaceTokensAsyncReplacesThePagesTokensInTheLanguage()
    {
        var tokens = Get<IMetaTagTokenProvider>();
        var product = await Get<Nop.Services.Catalog.IProductService>().GetProductByIdAsync(1);
        // Gives product 1 a name for language id 2 only, so the call with language 1 keeps the
        // plain name and the review-page call with language 2 gets this one.
        await Get<ILocalizedEntityService>().SaveLocalizedValueAsync(product, p => p.Name, "Contoso Notebook 14 (de)", 2);

        Assert.Equal("Contoso Notebook 14 CN-14 Notebooks Computers Contoso laptop, sale Stand-in shop",
            await tokens.ReplaceTokensAsync(MetaTagType.Product, "%ProductName% %SKU% %ProductCategory% %CategoryName% %ProductManufacturer% %ProductTags% %StoreName%", 1, "", 1));
        Assert.Equal("Contoso Notebook 14 (de)", await tokens.ReplaceTokensAsync(MetaTagType.ProductReviewPage, "%ProductName%", 1, "", 2));
        // Product 3 yields no manufacturer value, so that token becomes empty and the leading
        // space stays: " Apparel".
        Assert.Equal(" Apparel", await tokens.ReplaceTokensAsync(MetaTagType.Product, "%ProductManufacturer% %CategoryName%", 3, "", 1));
        // On a Category page %ProductName% yields the category's own name and %ZENDATRAMetaTitle%
        // its meta title.
        Assert.Equal("Computers: Computers to buy", await tokens.ReplaceTokensAsync(MetaTagType.Category, "%ProductName%: %ZENDATRAMetaTitle%", 1, "", 1));
        Assert.Equal("Contoso devices", await tokens.ReplaceTokensAsync(MetaTagType.Manufacturer, "%ZENDATRAMetaTitle%", 1, "", 1));
        // Blog month and tag pages pass entity id 0 and take their values from the fourth
        // argument: "2026-12" gives %Year% 2026 and %Month% 12.
        Assert.Equal("2026/12", await tokens.ReplaceTokensAsync(MetaTagType.BlogByMonthPage, "%Year%/%Month%", 0, "2026-12", 1));
        Assert.Equal("news", await tokens.ReplaceTokensAsync(MetaTagType.BlogPostTagPage, "%ProductName%", 0, "news", 1));
        Assert.Equal("Stand-in shop: The stand-in shop", await tokens.ReplaceTokensAsync(MetaTagType.HomePage, "%DefaultMetaTitle%: %DefaultMetaDescription%", 0, "", 1));
    }

    [Fact]
    public async Task ValidatorRequiresControllerAndActionForCustomTagsOnly()
    {
        var validator = Get<IValidator<MetaTagModel>>();

        // A ControllerName of one space counts as missing, and the errors come back in this order,
        // controller first.
        var custom = await validator.ValidateAsync(new MetaTagModel { MetaTagTypeId = (int)MetaTagType.Custom, ControllerName = " " });
        Assert.Equal(new[] { "ControllerName", "ActionName" }, custom.Errors.Select(e => e.PropertyName));
        Assert.Equal("A Custom meta tag needs a controller name.", custom.Errors[0].ErrorMessage);
        Assert.True((await validator.ValidateAsync(new MetaTagModel { MetaTagTypeId = (int)MetaTagType.Custom, ControllerName = "Blog", ActionName = "List" })).IsValid);
        // A non-Custom type with neither name set is valid.
        Assert.True((await validator.ValidateAsync(new MetaTagModel { MetaTagTypeId = (int)MetaTagType.Product })).IsValid);
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("   ", "")]
    [InlineData("10281-000014AB", "Key format error")]
    public async Task LicenceCheckReportsUnregistered(string serial, string error)
    {
        // The serial is saved before the plugin object is created. Blank and whitespace serials
        // give an empty ErrorMessage, and a malformed serial gives "Key format error". In every
        // case the plugin stays unregistered, with StoreUrl "localhost".
        await ConfigureAsync(s => s.SerialNumber = serial);

        var licence = new TestDataPlugin();

        Assert.False(licence.IsRegisted);
        Assert.False(licence.IsExpired);
        Assert.Equal(error, licence.ErrorMessage);
        Assert.Equal("localhost", licence.StoreUrl);
    }
}
