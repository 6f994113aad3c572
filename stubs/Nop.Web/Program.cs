// Stand-in for nopCommerce (stubs/, README): the host program; it starts the shop with the plugin.
using AutoMapper;
using FluentMigrator.Runner;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.Mapper;
using Nop.Data;
using Nop.Services.Blogs;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.News;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Vendors;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.UI;
using Nop.Web.Services;

var builder = WebApplication.CreateBuilder(args);
var contentRoot = builder.Environment.ContentRootPath;
Directory.CreateDirectory(Path.Combine(contentRoot, "App_Data"));
Directory.CreateDirectory(Path.Combine(contentRoot, "Plugins"));
var connectionString = builder.Configuration["ConnectionString"] ?? $"Data Source={Path.Combine(contentRoot, "App_Data", "nop.db")};Foreign Keys=True";
var pluginManager = new PluginManager(contentRoot);
var assemblies = new[] { typeof(Program).Assembly, typeof(BaseEntity).Assembly, pluginManager.Assembly };
var services = builder.Services;

//the host's own registrations
services.AddHttpContextAccessor();
services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
services.AddControllersWithViews().ConfigureApplicationPartManager(manager =>
{
    foreach (var part in ApplicationPartFactory.GetApplicationPartFactory(pluginManager.Assembly).GetApplicationParts(pluginManager.Assembly))
        if (!manager.ApplicationParts.Any(p => p.Name == part.Name && p.GetType() == part.GetType()))
            manager.ApplicationParts.Add(part);
});
services.AddFluentValidationAutoValidation();
services.AddWebOptimizer();
services.AddSingleton(pluginManager);
services.AddSingleton<IPluginService>(pluginManager);
services.AddSingleton<AppSettings>();
services.AddSingleton<IStaticCacheManager, MemoryStaticCacheManager>();
services.AddScoped(_ => new NopDataConnection(connectionString));
services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));
services.AddScoped<IEventPublisher, EventPublisher>();
services.AddScoped<ISettingService, SettingService>();
services.AddScoped<IWorkContext, WorkContext>();
services.AddScoped<IStoreContext, StoreContext>();
services.AddScoped<IWebHelper, WebHelper>();
services.AddSingleton<INopFileProvider, NopFileProvider>();
services.AddScoped<ILanguageService, LanguageService>();
services.AddScoped<LocalizationService>();
services.AddScoped<ILocalizationService>(sp => sp.GetRequiredService<LocalizationService>());
services.AddScoped<ILocalizedEntityService>(sp => sp.GetRequiredService<LocalizationService>());
services.AddScoped(sp => new Lazy<ILocalizationService>(sp.GetRequiredService<ILocalizationService>));
services.AddScoped<IStoreService, StoreService>();
services.AddScoped<IStoreMappingService, StoreMappingService>();
services.AddScoped<CatalogService>();
foreach (var catalogInterface in typeof(CatalogService).GetInterfaces())
    services.AddScoped(catalogInterface, sp => sp.GetRequiredService<CatalogService>());
services.AddScoped<AdminModelFactory>();
services.AddScoped<ILocalizedModelFactory>(sp => sp.GetRequiredService<AdminModelFactory>());
services.AddScoped<IStoreMappingSupportedModelFactory>(sp => sp.GetRequiredService<AdminModelFactory>());
services.AddScoped<IBaseAdminModelFactory>(sp => sp.GetRequiredService<AdminModelFactory>());
services.AddSingleton<IPermissionService, PermissionService>();
services.AddSingleton<Nop.Services.Logging.ILogger, Nop.Web.Services.NullLogger>();
services.AddScoped<INotificationService, NotificationService>();
services.AddScoped<INopHtmlHelper, NopHtmlHelper>();
services.AddFluentMigratorCore().ConfigureRunner(runner => runner.AddSQLite().WithGlobalConnectionString(connectionString).ScanIn(pluginManager.Assembly).For.Migrations());

var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract).ToList();

//settings, loaded per request
var loadSetting = typeof(ISettingService).GetMethod(nameof(ISettingService.LoadSettingAsync));
// Each settings class is loaded for store 0, the all-stores value, once per scope. nopCommerce
// loads settings for the current store, so store-specific settings are never seen here.
foreach (var settingsType in types.Where(t => typeof(ISettings).IsAssignableFrom(t)))
    services.AddScoped(settingsType, sp => ((dynamic)loadSetting.MakeGenericMethod(settingsType).Invoke(sp.GetRequiredService<ISettingService>(), [0])).Result);

//event consumers
foreach (var consumerType in types)
    foreach (var consumer in consumerType.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
        services.AddScoped(consumer, consumerType);

//mapper profiles
AutoMapperConfiguration.Mapper = new MapperConfiguration(config =>
{
    foreach (var profile in types.Where(t => typeof(IOrderedMapperProfile).IsAssignableFrom(t)).Select(t => (IOrderedMapperProfile)Activator.CreateInstance(t)).OrderBy(p => p.Order))
        config.AddProfile((Profile)profile);
}).CreateMapper();

//the plugin's startups, after the host's own registrations
var startups = types.Where(t => typeof(INopStartup).IsAssignableFrom(t)).Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order).ToList();
foreach (var startup in startups)
    startup.ConfigureServices(services, builder.Configuration);

var app = builder.Build();
EngineContext.Current.ServiceProvider = app.Services;

using (var scope = app.Services.CreateScope())
{
    var dataConnection = scope.ServiceProvider.GetRequiredService<NopDataConnection>();
    var createTable = typeof(SampleData).GetMethod(nameof(SampleData.CreateTable));
    foreach (var entityType in SampleData.HostEntities)
        createTable.MakeGenericMethod(entityType).Invoke(null, [dataConnection]);
    // Sample data is made at startup, whereas nopCommerce fills a new database through its
    // installation page.
    await SampleData.InstallAsync(scope.ServiceProvider, app.Configuration["urls"]?.Split(';')[0] ?? "http://localhost/");
    await pluginManager.UpdateAsync(scope.ServiceProvider);
}

app.UseRouting();
foreach (var startup in startups)
    startup.Configure(app);
app.MapAreaControllerRoute("admin", "Admin", "Admin/{controller=Home}/{action=Index}/{id?}");
// Storefront URLs are controller/action/id paths that all go to one page action, not nopCommerce's
// SEO slug routes.
app.MapControllerRoute("storefront", "{pageController=Home}/{pageAction=Index}/{id?}", new { controller = "Storefront", action = "Page" });
app.Run();

/// <summary>The host program</summary>
public partial class Program
{
}
