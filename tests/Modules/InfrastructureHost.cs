/*
 * Gives each test its own service container, wired the way the application wires it. The
 * constructor fills a ServiceCollection with in-memory configuration, logging, cache options and a
 * shared request context. It then runs that collection through the three WSHUBInfrastructure setup
 * calls, builds the provider and opens one scope, which Get resolves from. Dispose takes these
 * down in reverse and then removes the temporary folder.
 */
using DataBrowser.INF.Modules;
using DataBrowser.Interfaces;
using DataBrowser.Interfaces.Configuration;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Tests.Modules;

/// <summary>
/// What a host does: its settings, logging, options and request context, then the three
/// WSHUBInfrastructure calls; one scope, a storage folder of its own.
/// </summary>
public sealed class InfrastructureHost : IDisposable
{
    public class RequestContext : IRequestContext
    {
        public int NodeId { get; set; }
    }

    /// <summary>
    /// A new temporary folder for each host, created during construction. Its path also goes into
    /// configuration as StorageDirectory, so file databases are created there.
    /// </summary>
    public string StorageDirectory { get; } = Directory.CreateTempSubdirectory().FullName;
    public RequestContext Request { get; } = new();
    public IServiceProvider Services => _scope.ServiceProvider;
    private readonly ServiceProvider _provider;
    private readonly IServiceScope _scope;

    /// <summary>
    /// With the defaults the tests expect the relative "main.db" to end up as a file under
    /// StorageDirectory.
    /// </summary>
    public InfrastructureHost(string dbType = "SQLite", string connectionString = "Data Source=main.db", int expiration = 60)
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Database:DbType"] = dbType,
            ["Database:ConnectionString"] = connectionString,
            ["StorageDirectory"] = StorageDirectory,
        }).Build();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(configuration);
        services.Configure<CatalogCacheConfig>(c => c.Expiration = expiration);
        // The same instance is registered, so a test that sets Request.NodeId changes what every
        // service taking IRequestContext reads.
        services.AddSingleton<IRequestContext>(Request);
        WSHUBInfrastructure.ConfigureDatabase(services, configuration, StorageDirectory);
        WSHUBInfrastructure.ConfigureIdentity(services, new AuthenticationConfig
        {
            UserPolicy = new UserPolicy
            {
                PasswordRequiredLength = 8, PasswordRequireDigit = true, PasswordRequireLowercase = true,
                PasswordRequireUppercase = true, PasswordRequireNonAlphanumeric = true
            }
        });
        WSHUBInfrastructure.ConfigureOthersInfrastructure(services);
        _provider = services.BuildServiceProvider();
        // Scoped services such as the EF contexts come from this one scope, so repeated Get calls
        // on a host return the same scoped instance.
        _scope = _provider.CreateScope();
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    public void Dispose()
    {
        _scope.Dispose();
        _provider.Dispose();
        // Pooled SQLite connections can keep main.db open, so the pools are cleared before the
        // folder is deleted recursively.
        SqliteConnection.ClearAllPools();
        Directory.Delete(StorageDirectory, true);
    }
}
