// Stand-in for nopCommerce (stubs/, README): the admin pages that the plugin hooks into.
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Events;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Menu;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Services;

namespace Nop.Web.Areas.Admin.Controllers;

/// <summary>The admin home: the site map with the plugins' nodes, and the catalog's entities</summary>
[AuthorizeAdmin]
[Area("Admin")]
public class HomeController(PluginManager pluginManager) : BaseController
{
    public async Task<IActionResult> Index()
    {
        // In nopCommerce the admin menu comes from sitemap.config and every installed
        // IAdminMenuPlugin edits it. Here the root has only a Plugins node, and at most this one
        // plugin's ManageSiteMapAsync runs.
        var rootNode = new SiteMapNode { SystemName = "Home", Title = "Admin", Visible = true };
        rootNode.ChildNodes.Add(new SiteMapNode { SystemName = "Plugins", Title = "Plugins", Url = "/Admin/Plugin/List", Visible = true });
        var menuPlugin = pluginManager.GetInstalledPlugin<IAdminMenuPlugin>(HttpContext.RequestServices);
        if (menuPlugin != null)
            await menuPlugin.ManageSiteMapAsync(rootNode);
        return View(rootNode);
    }
}

/// <summary>The plugin list: install and uninstall</summary>
[AuthorizeAdmin]
[Area("Admin")]
public class PluginController(PluginManager pluginManager, IPermissionService permissionService) : BaseController
{
    public async Task<IActionResult> List()
    {
        if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManagePlugins))
            return AccessDeniedView();
        return View(pluginManager.GetPlugin(HttpContext.RequestServices));
    }

    [HttpPost]
    public async Task<IActionResult> Install()
    {
        if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManagePlugins))
            return AccessDeniedView();
        if (!pluginManager.Descriptor.Installed)
            await pluginManager.InstallAsync(HttpContext.RequestServices);
        return RedirectToAction(nameof(List));
    }

    [HttpPost]
    public async Task<IActionResult> Uninstall()
    {
        if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManagePlugins))
            return AccessDeniedView();
        if (pluginManager.Descriptor.Installed)
            await pluginManager.UninstallAsync(HttpContext.RequestServices);
        return RedirectToAction(nameof(List));
    }
}

/// <summary>Product, category and manufacturer pages with their admin widget zones</summary>
[AuthorizeAdmin]
[Area("Admin")]
public class ProductController(IRepository<Product> repository) : BaseController
{
    /// <summary>
    /// nopCommerce checks the ManageProducts permission and redirects to the list when the product
    /// is missing or deleted. This stub checks no permission and answers 404, and the category and
    /// manufacturer pages do the same.
    /// </summary>
    public async Task<IActionResult> Edit(int id) => await repository.GetByIdAsync(id) is { } product
        ? View("EntityEdit", new ProductModel { Id = product.Id, Name = product.Name })
        : NotFound();
}

[AuthorizeAdmin]
[Area("Admin")]
public class CategoryController(IRepository<Category> repository) : BaseController
{
    public async Task<IActionResult> Edit(int id) => await repository.GetByIdAsync(id) is { } category
        ? View("EntityEdit", new CategoryModel { Id = category.Id, Name = category.Name })
        : NotFound();
}

[AuthorizeAdmin]
[Area("Admin")]
public class ManufacturerController(IRepository<Manufacturer> repository) : BaseController
{
    public async Task<IActionResult> Edit(int id) => await repository.GetByIdAsync(id) is { } manufacturer
        ? View("EntityEdit", new ManufacturerModel { Id = manufacturer.Id, Name = manufacturer.Name })
        : NotFound();
}

/// <summary>The system warnings page: plugins add theirs through SystemWarningCreatedEvent</summary>
[AuthorizeAdmin]
[Area("Admin")]
public class CommonController(IEventPublisher eventPublisher) : BaseController
{
    public async Task<IActionResult> Warnings()
    {
        var warningEvent = new SystemWarningCreatedEvent();
        await eventPublisher.PublishAsync(warningEvent);
        return View(warningEvent.SystemWarnings);
    }
}
