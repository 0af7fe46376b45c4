// The library's example: wires the infrastructure as a host does, then uses it once.
// Usage: dotnet run --project example -- <JSON-stat file>
using DataBrowser.DB.EFCore.Context;
using DataBrowser.Domain.Entities.Nodes;
using DataBrowser.Domain.Entities.Users;
using DataBrowser.INF.Modules;
using DataBrowser.Interfaces;
using DataBrowser.Interfaces.Cache;
using DataBrowser.Interfaces.Cache.Key;
using DataBrowser.Interfaces.Configuration;
using DataBrowser.INF.Export.Interfaces;
using DatabrowserAPI.Export.Interfaces;
using DataBrowserAPI.JsonStat.Model.JsonStat;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var configuration = new ConfigurationBuilder()
    .SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
// The configured storage directory is made absolute under the app's base directory and written
// back into the configuration, so later readers of StorageDirectory get the same full path.
var storagePath = Path.Combine(AppContext.BaseDirectory, configuration["StorageDirectory"]);
configuration["StorageDirectory"] = storagePath;
Directory.CreateDirectory(storagePath);

var services = new ServiceCollection();
services.AddLogging(logging => logging.AddConfiguration(configuration.GetSection("Logging")).AddSimpleConsole());
services.AddSingleton<IConfiguration>(configuration);
services.Configure<CatalogCacheConfig>(configuration.GetSection("CatalogCache"));
// The request context is a singleton fixed to node 1, the same node that is stored below and used
// in the catalog key.
services.AddSingleton<IRequestContext>(new ExampleRequestContext { NodeId = 1 });
WSHUBInfrastructure.ConfigureDatabase(services, configuration, storagePath);
WSHUBInfrastructure.ConfigureIdentity(services, configuration.GetSection("Authentication").Get<AuthenticationConfig>());
WSHUBInfrastructure.ConfigureOthersInfrastructure(services);

using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var resolve = scope.ServiceProvider;

var context = resolve.GetRequiredService<DatabaseContext>();
// Dropping and recreating the database gives each run an empty schema, so the user and node 1
// below can be added again on every run.
context.Database.EnsureDeleted();
context.Database.EnsureCreated();
Console.WriteLine($"Database created: {context.Database.GetDbConnection().DataSource}");

var user = new ApplicationUser { UserName = "example", Email = "example@example.org" };
var created = await resolve.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user, "Example1!");
// A failed user creation prints its error descriptions and the program goes on.
Console.WriteLine($"User {user.UserName}: {(created.Succeeded ? "created" : string.Join(" ", created.Errors.Select(e => e.Description)))}");

context.Nodes.Add(new Node { NodeId = 1 });
await context.SaveChangesAsync();
Console.WriteLine($"Node stored: {context.Nodes.Single().NodeId}");

var catalogCache = resolve.GetRequiredService<IDatabrowserCatalogCache>();
var key = new CatalogTreeCacheKey { NodeId = 1, Lang = "en" };
await catalogCache.Add("{\"categoryGroups\":[]}", key);
Console.WriteLine($"Catalog read back: {await catalogCache.GetAsync(key)}");
await catalogCache.ClearNodeCacheAsync(key.NodeId, key.Lang);
// "(none)" is printed when GetAsync gives null for the key whose node and language were just
// cleared.
Console.WriteLine($"Catalog after clearing: {await catalogCache.GetAsync(key) ?? "(none)"}");

// args[0] must be the path of a JSON-stat file; without an argument this indexing throws.
var json = File.ReadAllText(args[0]);
var dimensions = JsonStatDataset.Deserialize(json).Id;
var parameters = new ExportParameters
{
    LabelFormat = "LABEL_FORMAT_SELECTOR_FORMAT_NAME", DecimalNumber = -1, DecimalSeparator = ".", CsvSeparator = ",",
    CsvTextQualifier = "\"", ObservationValueLabel = "Value", EmptyCellPlaceHolder = ""
};
// Every dimension but the last goes on rows and the last on columns: for ids [A, B, C] that is
// Rows [A, B] and Cols [C].
var layout = new ExportLayout { Rows = dimensions.SkipLast(1).ToList(), Cols = [dimensions.Last()] };
var exporterFactory = resolve.GetRequiredService<IExporterFactory>();
foreach (var format in new[] { "csv", "excel" })
{
    // Each exporter writes a file and returns its path, which FileInfo then measures.
    var file = exporterFactory.GetExporter(format).Export(json, parameters, layout, null, null);
    Console.WriteLine($"Exported {format}: {file} ({new FileInfo(file).Length} bytes)");
}
