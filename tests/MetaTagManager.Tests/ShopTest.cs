/*
 * Hosts the shop in-process for each test and gives tests helpers to drive it. ShopFactory starts
 * the app with its content root in a new temporary directory. ShopTest holds one factory per
 * instance, which xUnit creates for each test. InitializeAsync opens a client and installs the
 * plugin by posting to the admin install action, and DisposeAsync disposes the factory. Parallel
 * runs are off for the assembly, so shops never run at the same time.
 */
using System.Text.RegularExpressions;
using MelveVo.Plugin.Misc.MetaTagManager;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetaTagManager.Tests;

/// <summary>The stand-in shop, in-process, on a temporary content root and database</summary>
public class ShopFactory(string root = null) : WebApplicationFactory<Program>
{
    /// <summary>
    /// Without a given root, each factory creates its own "shop-" directory; a given root is used
    /// as is.
    /// </summary>
    public string Root { get; } = root ?? Directory.CreateTempSubdirectory("shop-").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(Root);
}

/// <summary>Each test gets a shop of its own, with the plugin installed from the admin plugin list</summary>
public abstract class ShopTest : IAsyncLifetime
{
    protected ShopFactory Shop { get; set; } = new();
    protected HttpClient Client { get; set; }
    protected virtual bool InstallPlugin => true;

    public virtual async Task InitializeAsync()
    {
        // Redirects are not followed, so the 302 from the install POST reaches the assertion as
        // Redirect instead of the page it points to.
        Client = Shop.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // Derived tests can override InstallPlugin to start without the plugin.
        if (InstallPlugin)
            Assert.Equal(System.Net.HttpStatusCode.Redirect, (await Client.PostAsync("/Admin/Plugin/Install", null)).StatusCode);
    }

    public Task DisposeAsync()
    {
        Shop.Dispose();
        return Task.CompletedTask;
    }

    /// <summary>A service from a scope of its own, as outside a request</summary>
    protected T Get<T>() => Shop.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Each access resolves a new service from a new scope through Get.
    /// </summary>
    protected IMetaTagManagerService Service => Get<IMetaTagManagerService>();

    protected async Task ConfigureAsync(Action<MetaTagManagerSettings> change)
    {
        var settingService = Get<ISettingService>();
        // Loads the stored settings, lets the caller change them and saves the whole object back,
        // so later page requests read the new values.
        var settings = await settingService.LoadSettingAsync<MetaTagManagerSettings>();
        change(settings);
        await settingService.SaveSettingAsync(settings);
    }

    protected async Task<MetaTag> AddTagAsync(MetaTagType type, string title, Action<MetaTag> change = null)
    {
        // Tags start enabled, with texts derived from the title: "first" gives "first description"
        // and "first keywords". The callback runs before the insert, so its changes are stored.
        var tag = new MetaTag { MetaTagType = type, Enabled = true, MetaTitle = title, MetaDescription = title + " description", MetaKeywords = title + " keywords" };
        change?.Invoke(tag);
        await Service.InsertMetaTagAsync(tag);
        return tag;
    }

    /// <summary>Limits the tag to a second store, not the one that serves the pages</summary>
    protected async Task LimitToOtherStoreAsync(MetaTag tag)
    {
        // The store is inserted first so it has an Id. The tag is then saved as limited to stores
        // and mapped only to that store, so the store serving pages has no mapping for it.
        var store = new Store { Name = "Other store", Url = "http://other.example/" };
        await Get<IRepository<Store>>().InsertAsync(store);
        tag.LimitedToStores = true;
        await Service.UpdateMetaTagAsync(tag);
        await Get<Nop.Services.Stores.IStoreMappingService>().InsertStoreMappingAsync(tag, store.Id);
    }

    protected async Task<string> PageAsync(string url) => await (await Client.GetAsync(url)).Content.ReadAsStringAsync();

    /// <summary>The storefront page's title, meta description and meta keywords</summary>
    protected async Task<(string Title, string Description, string Keywords)> HeadAsync(string url)
    {
        var html = await PageAsync(url);
        // Find HTML-decodes the first capture of the first match, and gives an empty string when
        // nothing matches. The lazy .*? stops at the first closing tag or quote, and the patterns
        // expect name before content.
        string Find(string pattern) => System.Net.WebUtility.HtmlDecode(Regex.Match(html, pattern).Groups[1].Value);
        return (Find("<title>(.*?)</title>"), Find("name=\"description\" content=\"(.*?)\""), Find("name=\"keywords\" content=\"(.*?)\""));
    }
}
