/*
 * Checks the plugin's lifecycle inside a running shop backed by SQLite. It covers what installing
 * leaves behind (settings, active widget, resources, tables with a cascading foreign key), what
 * uninstalling removes, and how a restart upgrades an older recorded version. It also covers the
 * admin menu, the warnings page and the debug log. PluginTables reads table names straight from
 * sqlite_master, so those checks do not go through the plugin's own data code. The update test
 * edits stored state and plugins.json, disposes the shop and builds a new factory on the same
 * root, so the start-up runs against the altered state.
 */
using System.Net;
using System.Text.Json;
using LinqToDB.Data;
using MelveVo.Plugin.Misc.MetaTagManager;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Xunit;

namespace MetaTagManager.Tests;

/// <summary>The stand-in shop started with the plugin: start, install, uninstall, update, menu, warnings, debug log</summary>
public class HostTests : ShopTest
{
    /// <summary>
    /// Lists tables whose names begin with the plugin's prefix, sorted by name so the result can be
    /// compared to a fixed array. The prefix is passed as a parameter to LIKE, where % matches any
    /// remainder.
    /// </summary>
    private string[] PluginTables => Get<NopDataConnection>()
        .Query<string>("select name from sqlite_master where type = 'table' and name like @prefix order by name", new DataParameter("prefix", "ZENDATRA%")).ToArray();

    /// <summary>
    /// Returns the resource text for a key; after uninstall the test expects the key itself back.
    /// </summary>
    private async Task<string> ResourceAsync(string key) => await Get<ILocalizationService>().GetResourceAsync(key);

    [Fact]
    public async Task InstallSavesSettingsWidgetResourcesAndTables()
    {
        // A fresh install records settings version 112; plugins.json later shows it as 1.12.
        Assert.Equal(112, (await Get<ISettingService>().LoadSettingAsync<MetaTagManagerSettings>()).Version);
        Assert.Contains("ZENDATRA.MetaTagManager", (await Get<ISettingService>().LoadSettingAsync<WidgetSettings>()).ActiveWidgetSystemNames);
        Assert.Equal("Manage meta tags", await ResourceAsync("Plugins.ZENDATRAMetaTagManager.Administration.ManageMetaTags"));
        // Exactly these five tables, in name order.
        Assert.Equal(["ZENDATRA_MetaTagManager_Categories", "ZENDATRA_MetaTagManager_Conditions", "ZENDATRA_MetaTagManager_Manufacturers",
            "ZENDATRA_MetaTagManager_MetaTag", "ZENDATRA_MetaTagManager_Products"], PluginTables);
        var schema = string.Join("\n", Get<NopDataConnection>().Query<string>("select sql from sqlite_master where tbl_name = @table",
            new DataParameter("table", "ZENDATRA_MetaTagManager_Products")));
        // The products mapping table must reference the tag table with ON DELETE CASCADE and carry
        // an index on ProductId.
        Assert.Contains("REFERENCES \"ZENDATRA_MetaTagManager_MetaTag\" (\"Id\") ON DELETE CASCADE", schema);
        Assert.Contains("IX_MetaTagProduct_ProductId", schema);

        // Deleting a tag that has a product mapping must leave no mapping rows behind.
        var tag = await AddTagAsync(MetaTagType.Product, "cascade");
        await Service.InsertMetaTagProductAsync(new MetaTagProduct { MetaTagId = tag.Id, ProductId = 1 });
        await Service.DeleteMetaTagAsync(tag);
        Assert.Empty(Get<IRepository<MetaTagProduct>>().Table);
    }

    [Fact]
    public async Task StartAndUninstallFromThePluginList()
    {
        Assert.Contains("<title>Stand-in shop</title>", await PageAsync("/"));
        Assert.Contains("Uninstall", await PageAsync("/Admin/Plugin/List"));

        // Uninstall is posted with no body and answers with a redirect.
        Assert.Equal(HttpStatusCode.Redirect, (await Client.PostAsync("/Admin/Plugin/Uninstall", null)).StatusCode);

        Assert.Contains("Install", await PageAsync("/Admin/Plugin/List"));
        // The lookup now returns its own key, showing that the resources were removed.
        Assert.Equal("Plugins.ZENDATRAMetaTagManager.Administration.ManageMetaTags",
            await ResourceAsync("Plugins.ZENDATRAMetaTagManager.Administration.ManageMetaTags"));
        // No setting row with the plugin settings' name prefix may remain.
        Assert.DoesNotContain(Get<IRepository<Setting>>().Table, s => s.Name.StartsWith("metatagmanagersettings."));
        Assert.DoesNotContain("ZENDATRA.MetaTagManager", (await Get<ISettingService>().LoadSettingAsync<WidgetSettings>()).ActiveWidgetSystemNames);
        Assert.Empty(PluginTables);
        Assert.DoesNotContain("Meta Tag Manager", await PageAsync("/Admin"));
    }

    [Fact]
    public async Task StartUpdatesAnOlderInstalledVersion()
    {
        // Stores settings version 100 and deletes one resource, so the restart must both raise the
        // version and add the missing resource back.
        await ConfigureAsync(s => s.Version = 100);
        var resources = Get<IRepository<LocaleStringResource>>();
        foreach (var resource in resources.Table.Where(r => r.ResourceName == "Admin.MetaTagManager.MetaTags.Fields.NoStore").ToList())
            await resources.DeleteAsync(resource);
        var installed = Path.Combine(Shop.Root, "App_Data", "plugins.json");
        // plugins.json is rewritten to record version 1.0 for the plugin.
        File.WriteAllText(installed, JsonSerializer.Serialize(new Dictionary<string, string> { ["ZENDATRA.MetaTagManager"] = "1.0" }));
        // The running shop is disposed so that a new factory starts over on the same root and
        // reads the altered files.
        Shop.Dispose();

        Shop = new ShopFactory(Shop.Root);
        // Creating a client starts the new host, and the assertions below expect its start-up to
        // have upgraded the plugin.
        Shop.CreateClient();

        Assert.Equal(112, (await Get<ISettingService>().LoadSettingAsync<MetaTagManagerSettings>()).Version);
        Assert.Equal("All stores", await ResourceAsync("Admin.MetaTagManager.MetaTags.Fields.NoStore"));
        // The installed-plugins file now records the new version.
        Assert.Contains("1.12", File.ReadAllText(installed));
    }

    [Fact]
    public async Task AdminMenuHasThePluginsNodesWhoseLinksOpen()
    {
        var admin = await PageAsync("/Admin");

        Assert.Contains("Meta Tag Manager", admin);
        // Each menu link must appear as a plain anchor and answer with status 200.
        foreach (var (title, url) in new[] { ("Configuration", "/Admin/ZENDATRAMetaTagManager/Configure"), ("Manage meta tags", "/Admin/ZENDATRAMetaTagManager/List") })
        {
            Assert.Contains($"<a href=\"{url}\">{title}</a>", admin);
            Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync(url)).StatusCode);
        }
    }

    [Fact]
    public async Task WarningsPageShowsTheLicenceWarning()
    {
        // Without a serial number, the shop's warnings page reports the plugin as unregistered.
        Assert.Contains("ZENDATRA.MetaTagManager is not registered.", await PageAsync("/Admin/Common/Warnings"));
    }

    [Fact]
    public async Task DebugLogAppendsStorefrontVisits()
    {
        var log = Path.Combine(Shop.Root, "Plugins", "ZENDATRA.MetaTagManager.log");
        await ConfigureAsync(s => { s.Enabled = true; s.showDebugInfo = true; });

        // A first visit makes sure the log exists and gives a length to compare against.
        await PageAsync("/Category/Category/2");
        var length = new FileInfo(log).Length;
        await PageAsync("/Product/Product/1");

        // The product visit must add to the log, not replace it.
        Assert.True(new FileInfo(log).Length > length);
        Assert.Contains("Start Get Metatag for type Product", File.ReadAllText(log));
    }
}
