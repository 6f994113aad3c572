/*
 * Drives the plugin's admin controller over HTTP through the test client, then checks what the
 * screens return, what ends up in the database and what storefront pages show. Form posts go
 * through PostAsync, which URL-encodes name/value pairs. PostPageAsync reads the reply body, and
 * ListAsync turns a grid action's JSON into joined rows plus a total. Most tests first switch the
 * plugin on with ConfigureAsync, so a saved tag changes a storefront title, and confirm that with
 * TitleAsync or HeadAsync. Redirects are checked by AssertBackTo against the controller's route
 * prefix.
 */
using System.Text.Json;
using MelveVo.Plugin.Misc.MetaTagManager;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Stores;
using Xunit;

namespace MetaTagManager.Tests;

/// <summary>The admin screens (ZENDATRAMetaTagManagerController, its views and the entity widget) used as a shop owner uses them</summary>
public class AdminScreenTests : ShopTest
{
    /// <summary>
    /// Route prefix of the plugin's admin controller. Every action name is appended to it, and
    /// redirect targets are compared against it plus the action.
    /// </summary>
    private const string Admin = "/Admin/ZENDATRAMetaTagManager/";
    /// <summary>
    /// Storefront product page prefix; appending the id gives, for example, /Product/Product/1.
    /// </summary>
    private const string Product = "/Product/Product/";
    /// <summary>
    /// Title the storefront shows when no meta tag applies. Seeing it proves a tag stopped matching
    /// a page.
    /// </summary>
    private const string Default = "Stand-in shop";

    /// <summary>
    /// Each value is sent as its ToString text, so true posts as "True". Repeating a name, as with
    /// SelectedMetaTagIds, posts that field several times. AssertBackTo reads the Location header
    /// straight off this response.
    /// </summary>
    private Task<HttpResponseMessage> PostAsync(string action, params (string Name, object Value)[] fields) =>
        Client.PostAsync(Admin + action, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value.ToString()))));

    /// <summary>
    /// Returns the body whatever the status code, so a form rejected by validation can be searched
    /// for its error messages and retyped values.
    /// </summary>
    private async Task<string> PostPageAsync(string action, params (string, object)[] fields) =>
        await (await PostAsync(action, fields)).Content.ReadAsStringAsync();

    /// <summary>A list action's rows (the columns joined by " | ") and total</summary>
    private async Task<(string[] Rows, int Total)> ListAsync(string action, string[] columns, params (string, object)[] fields)
    {
        // Expects a JSON object with a data array and a recordsTotal number; if either is missing,
        // an exception is thrown and the test fails.
        var list = JsonDocument.Parse(await PostPageAsync(action, fields)).RootElement;
        // Each row becomes its chosen columns joined by " | ". For example, metaTagType and
        // metaTitle give "Product | product 3". The total is recordsTotal, which counts every
        // match and not just the rows of the requested page.
        return (list.GetProperty("data").EnumerateArray().Select(d => string.Join(" | ", columns.Select(c => d.GetProperty(c).ToString()))).ToArray(),
            list.GetProperty("recordsTotal").GetInt32());
    }

    /// <summary>
    /// Keeps only the title from what HeadAsync returns.
    /// </summary>
    private async Task<string> TitleAsync(string url) => (await HeadAsync(url)).Title;

    /// <summary>A redirect to the plugin's screen</summary>
    private static void AssertBackTo(string action, HttpResponseMessage response) => Assert.Equal(Admin + action, response.Headers.Location?.OriginalString);

    /// <summary>
    /// The settings page must offer the Enabled, showDebugInfo, SerialNumber and StoreUrl fields
    /// and the not-registered notice before anything is saved.
    /// </summary>
    [Fact]
    public async Task ConfigureShowsAndSavesTheSettings()
    {
        await AddTagAsync(MetaTagType.HomePage, "home");
        var page = await PageAsync(Admin + "Configure");
        foreach (var text in new[] { "Enabled\"", "showDebugInfo\"", "SerialNumber\"", "StoreUrl\"", "not registered</p>", "is not registered. Enter the serial" })
            Assert.Contains(text, page);
        Assert.DoesNotContain("The meta tags are not shown", page);

        // The serial number posted is three spaces, and the saved setting is expected back as an
        // empty string.
        page = await PostPageAsync("Configure", ("Enabled", true), ("showDebugInfo", true), ("SerialNumber", "   "));

        Assert.Contains("The settings have been updated.", page);
        var settings = await Get<ISettingService>().LoadSettingAsync<MetaTagManagerSettings>();
        Assert.Equal((true, true, ""), (settings.Enabled, settings.showDebugInfo, settings.SerialNumber));
        // With Enabled now saved, the home page title comes from the home tag added at the start.
        Assert.Equal("home", await TitleAsync("/"));
    }

    [Fact]
    public async Task LogIsDownloadedAndClearedFromConfigure()
    {
        // The log file sits in the shop root's Plugins folder.
        var log = Path.Combine(Shop.Root, "Plugins", "ZENDATRA.MetaTagManager.log");
        // Both log actions redirect back to Configure even before debug logging has been switched
        // on.
        AssertBackTo("Configure", await Client.GetAsync(Admin + "GetLogFile"));
        AssertBackTo("Configure", await Client.GetAsync(Admin + "ClearLogFile"));
        await ConfigureAsync(s => { s.Enabled = true; s.showDebugInfo = true; });
        // A product page visit with debug info on writes to the log, so there is something to
        // download.
        await PageAsync(Product + 1);

        var download = await Client.GetAsync(Admin + "GetLogFile");

        // The download is sent as an attachment named after the log file.
        Assert.Equal("ZENDATRA.MetaTagManager.log", download.Content.Headers.ContentDisposition?.FileName);
        // The downloaded bytes must equal the file on disk byte for byte.
        Assert.Equal(File.ReadAllBytes(log), await download.Content.ReadAsByteArrayAsync());
        AssertBackTo("Configure", await Client.GetAsync(Admin + "ClearLogFile"));
        // Clearing deletes the file rather than emptying it.
        Assert.False(File.Exists(log));
    }

    [Fact]
    public async Task ListFiltersByTypeAndPagesWithTheStores()
    {
        // A category tag is added so that the type filter has something to leave out.
        await AddTagAsync(MetaTagType.Category, "category");
        MetaTag last = null;
        for (var i = 1; i <= 4; i++)
            last = await AddTagAsync(MetaTagType.Product, $"product {i}", t => t.Priority = i);
        await LimitToOtherStoreAsync(last);
        Assert.Contains("SearchMetaTagTypeId", await PageAsync(Admin + "List"));

        // SearchMetaTagTypeId 1 selects product tags, and Start 2 with Length 2 asks for the
        // second page of two. So of the four product tags only priorities 3 and 4 come back, and
        // the category tag never counts toward the total.
        var (rows, total) = await ListAsync("List", ["metaTagType", "metaTitle", "stores"], ("SearchMetaTagTypeId", 1), ("Start", 2), ("Length", 2));

        Assert.Equal(4, total);
        // The stores column names the store for a limited tag and reads "All stores" otherwise.
        Assert.Equal(["Product | product 3 | All stores", "Product | product 4 | Other store"], rows);
    }

    [Fact]
    public async Task CreateEditAndDeleteATag()
    {
        // The plugin is enabled so that the created tag shows on storefront pages.
        await ConfigureAsync(s => s.Enabled = true);
        // The create form has a locale block per language, here including German.
        Assert.Contains("<legend>Deutsch</legend>", await PageAsync(Admin + "Create"));

        // Locales[0] carries only language 1, while Locales[1] carries language 2's texts.
        // continueEditing makes the save redirect to the new tag's edit screen instead of the
        // list. Type id 1 is stored as the Product type.
        var response = await PostAsync("Create", ("MetaTagTypeId", 1), ("Enabled", true), ("Priority", 5), ("ForSecondPages", true),
            ("MetaTitle", "%ProductName%"), ("MetaKeywords", "keys"), ("MetaDescription", "text"), ("AdminComment", "note"), ("ControllerName", "Product"),
            ("ActionName", "Details"), ("Locales[0].LanguageId", 1), ("Locales[1].LanguageId", 2), ("Locales[1].MetaTitle", "%SKU% kaufen"),
            ("Locales[1].MetaKeywords", "Worte"), ("Locales[1].MetaDescription", "Text"), ("SelectedStoreIds", 1), ("continueEditing", true));

        // Exactly one tag must have been saved.
        var tag = Assert.Single(Get<IRepository<MetaTag>>().Table);
        AssertBackTo($"Edit/{tag.Id}", response);
        // Choosing a store also sets LimitedToStores to true.
        Assert.Equal((MetaTagType.Product, true, 5, true, "%ProductName%", "keys", "text", "note", "Product", "Details", true),
            (tag.MetaTagType, tag.Enabled, tag.Priority, tag.ForSecondPages, tag.MetaTitle, tag.MetaKeywords, tag.MetaDescription, tag.AdminComment,
            tag.ControllerName, tag.ActionName, tag.LimitedToStores));
        // The chosen store is kept as a single store mapping for store 1.
        Assert.Equal(1, Assert.Single(await Get<IStoreMappingService>().GetStoreMappingsAsync(tag)).StoreId);
        // HeadAsync yields title, description and keywords. %ProductName% in the title is replaced
        // by product 1's name.
        Assert.Equal(("Contoso Notebook 14", "text", "keys"), await HeadAsync(Product + 1));
        // languageid=2 switches to the localized texts, where %SKU% becomes the product's SKU.
        Assert.Equal(("CN-14 kaufen", "Text", "Worte"), await HeadAsync(Product + "1?languageid=2"));
        // The edit form shows the localized title with its placeholder left unreplaced.
        Assert.Contains("value=\"%SKU% kaufen\"", await PageAsync(Admin + $"Edit/{tag.Id}"));

        // Saving without continueEditing returns to the list. Fields and stores left out of this
        // post do not keep their earlier values.
        AssertBackTo("List", await PostAsync("Edit", ("Id", tag.Id), ("MetaTagTypeId", 1), ("Enabled", true), ("MetaTitle", "changed"),
            ("Locales[0].LanguageId", 1), ("Locales[1].LanguageId", 2), ("Locales[1].MetaTitle", "neu")));

        tag = await Service.GetMetaTagByIdAsync(tag.Id);
        // Posting no store ids clears LimitedToStores, and the ActionName that was left out comes
        // back null.
        Assert.Equal(("changed", false, null), (tag.MetaTitle, tag.LimitedToStores, tag.ActionName));
        // The earlier store mapping is removed along with the limit.
        Assert.Empty(await Get<IStoreMappingService>().GetStoreMappingsAsync(tag));
        Assert.Equal("changed", await TitleAsync(Product + 1));
        Assert.Equal("neu", await TitleAsync(Product + "1?languageid=2"));

        // Delete takes the tag id from the route and redirects to the list.
        AssertBackTo("List", await PostAsync($"Delete/{tag.Id}"));
        Assert.Empty(Get<IRepository<MetaTag>>().Table);
        // With the tag gone, the product falls back to the shop's own title.
        Assert.Equal(Default, await TitleAsync(Product + 1));
    }

    [Fact]
    public async Task CustomTagWithoutControllerOrActionComesBackWithWhatWasTyped()
    {
        // Type 9999 is the Custom type named in the errors. The controller name is a single space
        // and no action name is sent, so validation must reject the post.
        var page = await PostPageAsync("Create", ("MetaTagTypeId", 9999), ("MetaTitle", "typed"), ("ControllerName", " "),
            ("Locales[0].LanguageId", 1), ("Locales[1].LanguageId", 2), ("Locales[1].MetaTitle", "getippt"), ("SelectedStoreIds", 1));

        // The form comes back with both errors, and the typed main and localized titles, the
        // chosen type and the selected store are still filled in.
        foreach (var text in new[] { "A Custom meta tag needs a controller name.", "A Custom meta tag needs an action name.", "value=\"typed\"",
            "value=\"getippt\"", "<option selected=\"selected\" value=\"9999\">", "<option selected=\"selected\" value=\"1\">Stand-in shop</option>" })
            Assert.Contains(text, page);
        // Nothing is saved when validation fails.
        Assert.Empty(Get<IRepository<MetaTag>>().Table);
    }

    [Fact]
    public async Task ATagsCategoriesAndManufacturersAreAddedOnceAndDeleted()
    {
        await ConfigureAsync(s => s.Enabled = true);
        var tag = await AddTagAsync(MetaTagType.Product, "mapped");
        // Each mapping is posted twice to show that adding the same category or manufacturer again
        // is ignored.
        for (var i = 0; i < 2; i++)
        {
            await PostAsync("CategoryAdd", ("metaTagId", tag.Id), ("categoryId", 4));
            await PostAsync("ManufacturerAdd", ("metaTagId", tag.Id), ("manufacturerId", 2));
        }

        // A single row per list proves that the duplicate was not stored.
        Assert.Equal(["Apparel | True"], (await ListAsync("CategoryList", ["category", "published"], ("MetaTagId", tag.Id))).Rows);
        Assert.Equal(["Fabrikam | True"], (await ListAsync("ManufacturerList", ["manufacturer", "published"], ("MetaTagId", tag.Id))).Rows);
        // Once mapped, the tag applies only to products in category 4 or from manufacturer 2.
        // Products 3 and 2 get it, and product 1, which has neither, keeps the shop title.
        Assert.Equal(("mapped", "mapped", Default), (await TitleAsync(Product + 3), await TitleAsync(Product + 2), await TitleAsync(Product + 1)));

        // Delete takes the mapping row's id, not the category id.
        await PostAsync("CategoryDelete", ("id", Assert.Single(await Service.GetMetaTagCategoriesByMetaTagIdAsync(tag.Id)).Id));
        await PostAsync("ManufacturerDelete", ("id", Assert.Single(await Service.GetMetaTagManufacturersByMetaTagIdAsync(tag.Id)).Id));

        // With both mappings gone the tag has no restriction left and applies to product 1 as
        // well.
        Assert.Equal("mapped", await TitleAsync(Product + 1));
    }

    [Fact]
    public async Task ATagsProductsAreListedAndDeleted()
    {
        await ConfigureAsync(s => s.Enabled = true);
        var tag = await AddTagAsync(MetaTagType.Product, "mapped");
        // Product mappings are inserted through the service directly, since this test covers only
        // listing and deleting them.
        foreach (var productId in new[] { 1, 2 })
            await Service.InsertMetaTagProductAsync(new MetaTagProduct { MetaTagId = tag.Id, ProductId = productId });

        // Length 1 returns one row while the total still counts both mappings.
        var (rows, total) = await ListAsync("ProductList", ["productName", "published"], ("MetaTagId", tag.Id), ("Start", 0), ("Length", 1));
        Assert.Equal(2, total);
        Assert.Equal(["Contoso Notebook 14 | True"], rows);

        // Deletes, by mapping id, the single mapping in the service's first page of size 1, which
        // is product 1's.
        await PostAsync("ProductDelete", ("id", (await Service.GetMetaTagProductsByMetaTagIdAsync(tag.Id, 0, 1))[0].Id));

        Assert.Equal(["Fabrikam Desktop Pro"], (await ListAsync("ProductList", ["productName"], ("MetaTagId", tag.Id))).Rows);
        // Product 1 lost its mapping and shows the shop title, while product 2 still matches.
        Assert.Equal((Default, "mapped"), (await TitleAsync(Product + 1), await TitleAsync(Product + 2)));
    }

    [Fact]
    public async Task ConditionsAreAddedAndEditedInThePopupWithListsFollowingTypeAndPropertyAndDeleted()
    {
        await ConfigureAsync(s => s.Enabled = true);
        var tag = await AddTagAsync(MetaTagType.Product, "conditional");
        // Popup address for a new condition on this tag. The type and property appended below
        // reload the popup's lists as if the admin had picked them.
        var popup = Admin + "ConditionPopup?MetaTagId=" + tag.Id;
        // Condition type 2 is offered as Product Specification.
        Assert.Contains("<option value=\"2\">Product Specification</option>", await PageAsync(popup));
        // Type 1, property 3 is price. Its operators include ordered comparisons, and its value is
        // a free input rather than a drop-down.
        var price = await PageAsync(popup + "&ConditionTypeId=1&ConditionPropertyId=3");
        Assert.Contains("Greater Than Or Equal To", price);
        Assert.Matches("<input [^>]*name=\"ConditionValueId\"", price);
        // Property 1 offers the categories as values.
        var category = await PageAsync(popup + "&ConditionTypeId=1&ConditionPropertyId=1");
        Assert.Contains("<option value=\"4\">Apparel</option>", category);
        // Properties 5, 6, 7 and 9 are yes/no. Their value list is True then False, with False
        // preselected.
        foreach (var yesNo in new[] { 5, 6, 7, 9 })
            Assert.Matches("<option value=\"1\">True</option>\\s*<option selected=\"selected\" value=\"0\">False</option>", await PageAsync(popup + "&ConditionTypeId=1&ConditionPropertyId=" + yesNo));

        // A successful save answers with a page that closes the popup window.
        Assert.Contains("window.close()", await PostPageAsync("ConditionPopup", ("MetaTagId", tag.Id), ("ConditionTypeId", 1),
            ("ConditionPropertyId", 1), ("ConditionOperatorId", 0), ("ConditionValueId", 4)));

        var condition = Assert.Single(await Service.GetMetaTagConditionsByMetaTagIdAsync(tag.Id));
        string[] columns = ["conditionType", "conditionProperty", "conditionOperator", "conditionValue"];
        // Operator 0 shows as Equal To, and value 4 is shown as the category's name.
        Assert.Equal(["Product | Category | Equal To | Apparel"], (await ListAsync("ConditionList", columns, ("MetaTagId", tag.Id))).Rows);
        // Product 1 is not in category 4, so it keeps the shop title, while product 3 matches.
        Assert.Equal((Default, "conditional"), (await TitleAsync(Product + 1), await TitleAsync(Product + 3)));
        // Opening the popup by id preselects the saved value.
        Assert.Contains("<option selected=\"selected\" value=\"4\">Apparel</option>", await PageAsync(Admin + "ConditionPopup?id=" + condition.Id));
        // Passing Id together with a new type and property reloads the value list, so editing can
        // switch the condition to a specification.
        Assert.Contains("<option value=\"2\">17 inch</option>", await PageAsync(popup + $"&Id={condition.Id}&ConditionTypeId=2&ConditionPropertyId=1"));

        // Changes the condition to specification 1 with value 1, which product 1 has and product 3
        // lacks.
        await PostAsync("ConditionPopup", ("Id", condition.Id), ("MetaTagId", tag.Id), ("ConditionTypeId", 2), ("ConditionPropertyId", 1),
            ("ConditionOperatorId", 0), ("ConditionValueId", 1));

        Assert.Equal(["Product Specification | Screen size | Equal To | 14 inch"], (await ListAsync("ConditionList", columns, ("MetaTagId", tag.Id))).Rows);
        Assert.Equal(("conditional", Default), (await TitleAsync(Product + 1), await TitleAsync(Product + 3)));

        await PostAsync("ConditionDelete", ("id", condition.Id));
        // With its only condition deleted, the tag matches product 3 again.
        Assert.Equal("conditional", await TitleAsync(Product + 3));
    }

    [Theory]
    [InlineData("Product", MetaTagType.Product)]
    [InlineData("Category", MetaTagType.Category)]
    [InlineData("Manufacturer", MetaTagType.Manufacturer)]
    public async Task EntityWidgetListsAddsChosenTagsOnceAndRemovesOne(string entity, MetaTagType type)
    {
        await ConfigureAsync(s => s.Enabled = true);
        // Three tags of the entity's type with rising priority; only the first two are linked to
        // the entity.
        var first = await AddTagAsync(type, "first", t => t.Priority = 1);
        var second = await AddTagAsync(type, "second", t => t.Priority = 2);
        await AddTagAsync(type, "other", t => t.Priority = 3);
        // The entity group is the lower-case entity name, for example product.
        var group = entity.ToLowerInvariant();
        // Storefront page of entity 1, such as /Category/Category/1.
        var storefront = $"/{entity}/{entity}/1";
        // The entity's admin edit page embeds the widget with its group and id.
        Assert.Contains($"EntityGroup: '{group}', EntityId: 1", await PageAsync($"/Admin/{entity}/Edit/1"));
        Assert.Contains("name=\"EntityGroup\"", await PageAsync(Admin + $"AddMetaTagPopup?entityGroup={group}&entityId=1"));

        (string, object)[] widget = [("EntityGroup", group), ("EntityId", 1)];

        // Both chosen tags are posted as repeated SelectedMetaTagIds fields in one request.
        Assert.Contains("window.close()", await PostPageAsync("AddMetaTagPopup", [.. widget, ("SelectedMetaTagIds", first.Id), ("SelectedMetaTagIds", second.Id)]));
        // Adding the first tag again must not duplicate it, and adding it to entity 2 must not
        // appear in entity 1's list.
        await PostAsync("AddMetaTagPopup", [.. widget, ("SelectedMetaTagIds", first.Id)]);
        await PostAsync("AddMetaTagPopup", ("EntityGroup", group), ("EntityId", 2), ("SelectedMetaTagIds", first.Id));

        // The list holds just the two linked tags in priority order, and the storefront takes the
        // priority 1 tag.
        Assert.Equal(["first", "second"], (await ListAsync("TabContentList", ["metaTitle"], widget)).Rows);
        Assert.Equal("first", await TitleAsync(storefront));

        // Removal is keyed by entity group, entity id and tag id rather than by a row id.
        await PostAsync("TabContentDelete", [.. widget, ("metaTagId", first.Id)]);

        Assert.Equal(["second"], (await ListAsync("TabContentList", ["metaTitle"], widget)).Rows);
        // Once the first tag is removed, the second takes over the page.
        Assert.Equal("second", await TitleAsync(storefront));
    }
}
