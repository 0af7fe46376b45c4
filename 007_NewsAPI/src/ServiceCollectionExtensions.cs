/*
 * Registers the service's dependencies in three groups that Startup chains together: the
 * SQLite-backed NewsDBContext with a connection factory; the MVC, JSON, compression, Swagger and
 * CORS options; and a named HTTP client. Several choices are driven by the configuration keys
 * Database, StorageDirectory, SWAGGER and General:CORS, so the same build can run with Swagger or
 * CORS on or off.
 */
namespace News.API;

using Controllers;
using Ganss.Xss;
using Infrastructure;
using DatabrowserAPI.AC.Configuration;
using DatabrowserAPI.AC.Serialization;
using DatabrowserAPI.INF.Domain.Configuration;
using DataBrowser.API.Dapper;
using Export;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Data;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds Other infrastracture options to this application.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="configuration"></param>
    /// <param name="hostEnvironment"></param>
    /// <returns></returns>
    public static IServiceCollection AddCustomOptions(this IServiceCollection services, IConfiguration configuration, IHostEnvironment hostEnvironment)
    {
        services.AddOptions();
        services.Configure<GzipCompressionProviderOptions>(options => options.Level = CompressionLevel.Optimal);
        // Compresses responses with gzip, also over HTTPS; the listed types are already
        // compressed, so they are sent as they are.
        services.AddResponseCompression(options =>
        {
            IEnumerable<string> excludedMimeTypes = new string[] { "application/zip", "image/png", "image/jpeg", "video/mp4" };
            options.EnableForHttps = true;
            options.ExcludedMimeTypes = excludedMimeTypes;
            options.Providers.Add<GzipCompressionProvider>();
        });

        services.AddSingleton(configuration);

        services.Configure<CoreServiceConfig>(configuration.GetSection("AuthServiceConfig"));
        // A single sanitizer instance is shared by every consumer.
        services.AddSingleton<IHtmlSanitizer>(_ => new HtmlSanitizer());

        string storageDirectory = configuration.GetSection("StorageDirectory")?.Value;
        if (string.IsNullOrWhiteSpace(storageDirectory)) storageDirectory = hostEnvironment.ContentRootPath;

        // Newtonsoft serialization takes the contract resolver and null handling from
        // DataBrowserJsonSerializer.Settings, writes compact output and emits enums as their
        // names.
        services.AddControllers(options =>
        {    
        }).AddNewtonsoftJson(options=>
        {
            options.SerializerSettings.ContractResolver = DataBrowserJsonSerializer.Settings.ContractResolver;
            options.SerializerSettings.NullValueHandling = DataBrowserJsonSerializer.Settings.NullValueHandling;
            options.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.None;
            options.SerializerSettings.Converters.Add(new StringEnumConverter());
        });

        services.AddScoped<IExporterFactory, ExporterFactory>();

        // Convert.ToBoolean treats a missing (null) value as false, so Swagger stays off unless
        // SWAGGER is "true" in any casing; a value such as "yes" throws FormatException here.
        if (Convert.ToBoolean(configuration.GetSection("SWAGGER")?.Value))
        {
            services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc("swagger", new OpenApiInfo { Title = "News API" });
                // The XML docs file is expected beside the binaries and named after the assembly;
                // an assembly named News.API would need News.API.xml.
                string swaggerXmlFile = Assembly.GetExecutingAssembly().GetName().Name + ".xml";
                string swaggerXmlFilePath = Path.Combine(AppContext.BaseDirectory, swaggerXmlFile);
                options.IncludeXmlComments(swaggerXmlFilePath);
            }).AddSwaggerGenNewtonsoftSupport();
        }

        CORSConfig corsConfig = configuration.GetSection("General:CORS").Get<CORSConfig>();
        // The AllowAll policy is registered only when Enable is explicitly true. It allows any
        // origin, method and header, and exposes OperationGuid and UserGuid to browser scripts.
        if (corsConfig?.Enable == true)
            services.AddCors(options => options.AddPolicy(
                "AllowAll",
                builder => builder
                    .AllowAnyOrigin()
                    .AllowAnyMethod()
                    .AllowAnyHeader()
                    .WithExposedHeaders("OperationGuid")
                    .WithExposedHeaders("UserGuid")));
       
        return services;
    }

    /// <summary>
    /// Adds To This Application the services needed to interact with persistence layer
    /// </summary>
    /// <param name="services"></param>
    /// <returns></returns>
    public static IServiceCollection AddCustomDbContext(this IServiceCollection services, IConfiguration configuration, IHostEnvironment hostEnvironment)
    {
        DatabaseConfig configDatabase = configuration.GetSection("Database").Get<DatabaseConfig>();
        // Without a Database section nothing is registered here, yet Startup.Configure resolves
        // NewsDBContext, so the section is required for startup to succeed.
        if (configDatabase == null)
            return services;

        string storageDirectory = configuration.GetSection("StorageDirectory")?.Value;
        if (string.IsNullOrWhiteSpace(storageDirectory)) storageDirectory = hostEnvironment.ContentRootPath;

        SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder();
        // Both separator styles are normalised to the platform one, so a path written as
        // db\news.db works on Linux and on Windows.
        connectionStringBuilder.ConnectionString = configDatabase.ConnectionString
            .Replace('\\', Path.DirectorySeparatorChar)
            .Replace('/', Path.DirectorySeparatorChar);

        // The data source is rebased under the storage directory, which is the content root when
        // unset. StorageDirectory /data with Data Source=db/news.db gives /data/db/news.db. An
        // absolute data source is kept, because Path.Combine discards the first part.
        connectionStringBuilder.DataSource = Path.Combine(storageDirectory, connectionStringBuilder.DataSource)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Replace('/', Path.DirectorySeparatorChar);

        // SQLite creates the database file but not missing folders, so /data/db is created here
        // first.
        string databaseDirectory = Path.GetDirectoryName(connectionStringBuilder.DataSource);
        if (!Directory.Exists(databaseDirectory))
            Directory.CreateDirectory(databaseDirectory);

        // Each resolution builds a new connection from configDatabase as it was read, not from the
        // rebased connection string above.
        services.AddTransient<IDbConnection>((sp) => ConnectionFactory.CreateDbConnection(configDatabase));
        
        // Lazy-loading proxies need virtual navigation properties, such as RelNewsNode.News;
        // migrations are looked up in Startup's assembly.
        services.AddDbContext<NewsDBContext>(options => options
            .UseLazyLoadingProxies()
            .UseSqlite(connectionStringBuilder.ConnectionString, sqlOptions => sqlOptions.MigrationsAssembly(typeof(Startup).GetTypeInfo().Assembly.GetName().Name)),
            /*Scoped is the recommended service lifetime. It is the default, so that parameter can be omitted*/
            ServiceLifetime.Scoped, ServiceLifetime.Scoped);

        return services;
    }

    /// <summary>
    /// Adds Http This application Services.
    /// </summary>
    /// <param name="services"></param>
    /// <returns></returns>
    public static IServiceCollection AddHttpServices(this IServiceCollection services)
    {
        // The named client "default" requests gzip/deflate, times out after
        // HttpConstants.RequestTimeOutMinutes, goes through the system default proxy and
        // decompresses responses automatically.
        services.AddHttpClient("default", c =>
            {
                c.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
                c.Timeout = TimeSpan.FromMinutes(DatabrowserAPI.INF.Domain.Constants.HttpConstants.RequestTimeOutMinutes);
            })
            .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                Proxy = System.Net.WebRequest.DefaultWebProxy,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            });

        services.AddHttpContextAccessor();

        return services;
    }
}
