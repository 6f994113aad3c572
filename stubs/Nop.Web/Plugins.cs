// Stand-in for nopCommerce (stubs/, README): the plugin's descriptor, its install, uninstall and update, as the host does them.
using System.Reflection;
using System.Text.Json;
using FluentMigrator;
using FluentMigrator.Runner;
using Nop.Data.Migrations;
using Nop.Services.Plugins;

namespace Nop.Web.Services;

/// <summary>Reads plugin.json, keeps which plugins are installed (App_Data/plugins.json) and runs their installation migrations</summary>
public class PluginManager : IPluginService
{
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };
    private readonly string _installedFile;

    public PluginManager(string contentRoot)
    {
        _installedFile = Path.Combine(contentRoot, "App_Data", "plugins.json");
        // Reads a single plugin.json from the application's own directory, whereas nopCommerce
        // reads one per folder under Plugins.
        var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "plugin.json"));
        Descriptor = JsonSerializer.Deserialize<PluginDescriptor>(json, _jsonOptions);
        var fileName = JsonDocument.Parse(json).RootElement.GetProperty("FileName").GetString();
        Assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, fileName));
        Descriptor.PluginType = Assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
        Descriptor.Installed = InstalledVersions.ContainsKey(Descriptor.SystemName);
    }

    public PluginDescriptor Descriptor { get; }

    public Assembly Assembly { get; }

    private Dictionary<string, string> InstalledVersions => File.Exists(_installedFile)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_installedFile))
        : new Dictionary<string, string>();

    private void SaveInstalledVersion(string version)
    {
        var versions = InstalledVersions;
        if (version == null)
            versions.Remove(Descriptor.SystemName);
        else
            versions[Descriptor.SystemName] = version;
        File.WriteAllText(_installedFile, JsonSerializer.Serialize(versions));
        Descriptor.Installed = version != null;
    }

    /// <summary>The plugin, made with the services of the given provider</summary>
    public IPlugin GetPlugin(IServiceProvider services)
    {
        var plugin = (IPlugin)ActivatorUtilities.CreateInstance(services, Descriptor.PluginType);
        plugin.PluginDescriptor = Descriptor;
        return plugin;
    }

    /// <summary>The installed plugin that implements T, if any</summary>
    public T GetInstalledPlugin<T>(IServiceProvider services) where T : class => Descriptor.Installed ? GetPlugin(services) as T : null;

    /// <summary>The plugin's descriptor, if it has that system name and is installed</summary>
    public Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin =>
        Task.FromResult(Descriptor.SystemName == systemName && Descriptor.Installed ? Descriptor : null);

    private void RunInstallationMigrations(IServiceProvider services, bool up)
    {
        var runner = services.GetRequiredService<IMigrationRunner>();
        var migrations = Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && t.GetCustomAttribute<NopMigrationAttribute>()?.TargetMigrationProcess == MigrationProcessType.Installation)
            .Select(t => (IMigration)ActivatorUtilities.CreateInstance(services, t));
        foreach (var migration in migrations)
            if (up)
                runner.Up(migration);
            else
                runner.Down(migration);
    }

    public async Task InstallAsync(IServiceProvider services)
    {
        RunInstallationMigrations(services, true);
        await GetPlugin(services).InstallAsync();
        SaveInstalledVersion(Descriptor.Version);
    }

    public async Task UninstallAsync(IServiceProvider services)
    {
        await GetPlugin(services).UninstallAsync();
        RunInstallationMigrations(services, false);
        SaveInstalledVersion(null);
    }

    /// <summary>Calls UpdateAsync when plugin.json's version is above the installed one</summary>
    public async Task UpdateAsync(IServiceProvider services)
    {
        if (!InstalledVersions.TryGetValue(Descriptor.SystemName, out var installed)
            || Version.Parse(Descriptor.Version) <= Version.Parse(installed))
            return;
        await GetPlugin(services).UpdateAsync(installed, Descriptor.Version);
        SaveInstalledVersion(Descriptor.Version);
    }
}
