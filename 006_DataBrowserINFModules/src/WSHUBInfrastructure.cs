/*
 * Registers the application's infrastructure services with the dependency injection container in
 * three independent steps: database connections and EF Core contexts, ASP.NET Core Identity, and
 * the remaining caches, SDMX connectors, JSON-stat converters, workers and exporters. The database
 * step reads the "Database" configuration section and picks SQLite or SQL Server by a
 * case-insensitive DbType match. Identity's EF stores resolve the DatabaseContext registered by
 * the database step, so both must be registered before Identity is used. Most services are scoped,
 * while the cache generator workers and the HTML sanitizer are singletons.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sister.EndPointConnector.Sdmx;
using DataBrowser.API.Dapper;
using DataBrowser.AuthenticationAuthorization;
using DataBrowser.Domain.Entities.Users;
using DataBrowser.DB.EFCore.Context;
using DataBrowser.DB.EFCore.Utility;
using DatabrowserAPI.JsonStat.DB.Factories;
using DatabrowserAPI.JsonStat.DB.Interfaces.Factories;
using DataBrowser.Interfaces;
using DataBrowser.Interfaces.Authorization;
using DataBrowser.Interfaces.Cache;
using DataBrowser.Interfaces.Cache.Factory;
using DataBrowser.Interfaces.Configuration;
using DataBrowser.Interfaces.Database.GeometryFactory;
using DataBrowser.Interfaces.Mail;
using DataBrowser.Interfaces.Workers;
using DataBrowser.INF.Catalog;
using Databrowser.INF.CatalogCache;
using DataBrowser.INF.DataflowDataCache;
using DataBrowser.INF.Export;
using DataBrowser.INF.ExportMetadata;
using DataBrowser.INF.ExportMetadata.Interfaces;
using DataBrowser.INF.GeometryDb;
using DataBrowser.INF.Mail;
using DataBrowser.INF.MemoryCache;
using DataBrowser.INF.SdmxCache;
using DataBrowser.Updater;
using DatabrowserAPI.INF.Domain.Configuration;
using DataBrowser.AC.Caches;
using Ganss.Xss;
using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;
using DataBrowserAPI.JsonStat.Converters.Factories;
using DatabrowserAPI.Interfaces.Updater;
using System;
using System.Data;
using System.IO;
using IPasswordValidator = Microsoft.AspNetCore.Identity.IPasswordValidator<DataBrowser.Domain.Entities.Users.ApplicationUser>;

namespace DataBrowser.INF.Modules
{
    public static class WSHUBInfrastructure
    {
        public static void ConfigureDatabase(IServiceCollection services, IConfiguration configuration, string storagePath)
        {
            // Binds the "Database" section once at startup, and the lambdas below capture this
            // object, so later configuration changes are not seen by these registrations.
            MainDatabaseConfig databaseConfig = configuration?.GetSection("Database").Get<MainDatabaseConfig>();

            // Transient, so every resolution gets a new connection from the factory; this is
            // registered whatever DbType is, unlike the EF Core contexts below.
            services.AddTransient<IDbConnection>((sp) => ConnectionFactory.CreateDbConnection(databaseConfig));

            // The match ignores case, so "sqlite" or "SQLSERVER" are accepted; a null or
            // unrecognized DbType registers no DatabaseContext or DataBrowserUpdaterContext at
            // all.
            if (databaseConfig.DbType != null && databaseConfig.DbType.Equals("SQLite", StringComparison.InvariantCultureIgnoreCase))
                BuildSqliteServices(services, storagePath, databaseConfig);
            else if (databaseConfig.DbType != null && databaseConfig.DbType.Equals("SqlServer", StringComparison.InvariantCultureIgnoreCase))
                BuildSqlServerServices(services, databaseConfig);
        }

        /// <summary>
        /// Uses the configured connection string exactly as given, with no path rewriting as in the
        /// SQLite branch.
        /// </summary>
        private static void BuildSqlServerServices(IServiceCollection services, DatabaseConfig databaseConfig)
        {
            // Lazy-loading proxies make navigation properties load on first access, which EF Core
            // only supports for virtual navigation properties; one context is created per scope.
            services.AddDbContext<DatabaseContext>((DbContextOptionsBuilder option) =>
                                   option.UseLazyLoadingProxies().UseSqlServer(databaseConfig.ConnectionString),
                                   ServiceLifetime.Scoped);

            // The updater context uses the same database but without lazy-loading proxies, so its
            // navigations load only when explicitly included.
            services.AddDbContext<DataBrowserUpdaterContext>((DbContextOptionsBuilder option) =>
                                   option.UseSqlServer(databaseConfig.ConnectionString),
                                   ServiceLifetime.Scoped);

          
        }

        private static void BuildSqliteServices(IServiceCollection services, string storagePath, DatabaseConfig databaseConfig)
        {
            var sqlConnectionBuilder = new SqliteConnectionStringBuilder();
            // Normalizes both slash kinds to the platform separator across the whole string, so
            // for example "Data Source=Data\app.db" becomes "Data Source=Data/app.db" on Linux.
            sqlConnectionBuilder.ConnectionString = databaseConfig.ConnectionString
                .Replace('\\', Path.DirectorySeparatorChar)
                .Replace('/', Path.DirectorySeparatorChar);
            // Makes a relative data source relative to storagePath: with storagePath
            // "/srv/storage" and DataSource "Data/app.db" the file becomes
            // "/srv/storage/Data/app.db"; a rooted DataSource is returned unchanged by
            // Path.Combine.
            sqlConnectionBuilder.DataSource = Path.Combine(storagePath, sqlConnectionBuilder.DataSource).Replace('\\', Path.DirectorySeparatorChar)
                .Replace('/', Path.DirectorySeparatorChar);

            // Both contexts get the same rewritten connection string, so they open the same
            // database file.
            services.AddDbContext<DatabaseContext>((DbContextOptionsBuilder option) =>
                                   option.UseLazyLoadingProxies().UseSqlite(sqlConnectionBuilder.ConnectionString),
                                   ServiceLifetime.Scoped);

            services.AddDbContext<DataBrowserUpdaterContext>((DbContextOptionsBuilder option) =>
                                   option.UseSqlite(sqlConnectionBuilder.ConnectionString),
                                   ServiceLifetime.Scoped);
        }

        public static void ConfigureIdentity(IServiceCollection services, AuthenticationConfig authenticationConfig)
        {
            // Registered before AddIdentity, which adds its default validators with TryAdd, so
            // these custom policies replace the built-in password and user validators instead of
            // being combined with them.
            services.AddTransient<IPasswordValidator, CustomPasswordPolicy>();
            services.AddTransient<IUserValidator<ApplicationUser>, CustomUsernameEmailPolicy>();

            // A configured lifespan of 0 falls back to 120 minutes, while a value such as 30 gives
            // 30-minute tokens; this governs tokens issued by the default data-protection token
            // provider, such as confirmation and reset tokens.
            services.Configure<DataProtectionTokenProviderOptions>(options =>
            options.TokenLifespan =
            authenticationConfig.DataProtectionTokenLifespan == 0 ? TimeSpan.FromMinutes(120) : TimeSpan.FromMinutes(authenticationConfig.DataProtectionTokenLifespan));

            // UserPolicy must be non-null here, since each password rule reads it directly.
            services.AddIdentity<ApplicationUser, ApplicationRole>(opts =>
            {
                // Two accounts cannot share an email address, which user creation checks through
                // the user validators.
                opts.User.RequireUniqueEmail = true;
                opts.Password.RequiredLength = authenticationConfig.UserPolicy.PasswordRequiredLength;
                opts.Password.RequireNonAlphanumeric = authenticationConfig.UserPolicy.PasswordRequireNonAlphanumeric;
                opts.Password.RequireLowercase = authenticationConfig.UserPolicy.PasswordRequireLowercase;
                opts.Password.RequireUppercase = authenticationConfig.UserPolicy.PasswordRequireUppercase;
                opts.Password.RequireDigit = authenticationConfig.UserPolicy.PasswordRequireDigit;
                // Users cannot sign in until their email is confirmed, which ties login to the
                // confirmation tokens configured above.
                opts.SignIn.RequireConfirmedEmail = true;
            })
            .AddDefaultTokenProviders()
            .AddEntityFrameworkStores<DatabaseContext>();
        }

        public static void ConfigureOthersInfrastructure(IServiceCollection services)
        {
            services.AddScoped<IDataFlowDataCacheDBFactory, DataFlowDataCacheDBFactory>();
            services.AddScoped<IDatabrowserCatalogCache, DatabrowserCatalogCache>();
            services.AddScoped<IDatabrowserMemoryCache, DataBrowserMemoryCache>();
            services.AddScoped<IDataflowDataCache, DataflowDataCacheManager>();
            services.AddScoped<IDataBrowserCatalogGeoInfo, DataBrowserCatalogGeoInfo>();

            // Open generic registration: resolving IRepository<T> for any entity type T yields a
            // new GenericRepository<T> each time.
            services.AddTransient(typeof(DataBrowser.Domain.Interfaces.Repositories.IRepository<>), typeof(GenericRepository<>));
           
            
            //Mails' services
            services.AddScoped<IEmailService, EmailService>();

            //Sdmx Services
            services.AddScoped<EndPointConnector.Interfaces.IEndPointCache, SdmxCacheEngine>();
            // SdmxEndPointManager is registered separately for two interfaces, so within one scope
            // each interface gets its own instance rather than a shared one.
            services.AddScoped<EndPointConnector.Interfaces.Sdmx.ISdmxEndPointFactory, SdmxEndPointManager>();
            services.AddScoped<EndPointConnector.Interfaces.Sdmx.ISdmxSpecificEndPointFactory, SdmxEndPointManager>();

            // jsonStat Services
            services.AddScoped<IFromSdmxJsonToJsonStatConverterFactory, FromSdmxJsonToJsonStatConverterFactory>();
            services.AddScoped<IFromSdmxXmlToJsonStatConverterFactory, FromSdmxXmlToJsonStatConverterFactory>();
            services.AddScoped<IFromJsonStatToJsonStatConverterFactory, FromJsonStatToJsonStatConverterFactory>();
            services.AddScoped<IFromJsonStatToDataTableConverterFactory, FromJsonStatToDataTableConverterFactory>();
            services.AddScoped<IFromDataTableToJsonStatConverterFactory, FromDataTableToJsonStatConverterFactory>();

            // AC Services
            services.AddScoped<IClearAuthDb, ClearAuthDb>();
            
            // GeoDb Services
            services.AddScoped<IGeoDBFactory, GeoDBFactory>();

            // Cache
            services.AddScoped<ICacheFile, CacheFileManager>();

            // Workers
            services.AddSingleton<IDashboardCacheGeneratorWorker, WSHUB.HostedService.Workers.DashboardDataCacheGeneratorWorker>();
            // Each worker is a singleton, so one instance lives for the whole application and is
            // shared by every caller.
            services.AddSingleton<IDataflowCacheGeneratorWorker, WSHUB.HostedService.Workers.DataflowDataCacheGeneratorWorker>();
            services.AddSingleton<ITemplateCacheGeneratorWorker, WSHUB.HostedService.Workers.TemplateCacheGeneratorWorker>();
            services.AddSingleton<ICatalogCacheGeneratorWorker, WSHUB.HostedService.Workers.CatalogCacheGeneratorWorker>();
            services.AddSingleton<IDataflowGeoLevelsGeneratorWorker, WSHUB.HostedService.Workers.DataflowGeoLevelsGeneratorWorker>();
            services.AddSingleton<INodeDataflowDataCacheGeneratorWorker, WSHUB.HostedService.Workers.NodeDataflowDataCacheGeneratorWorker>();
            services.AddSingleton<IDataflowVariablesGeneratorWorker, WSHUB.HostedService.Workers.DataflowVariablesGeneratorWorker>();

            // Updater
            services.AddScoped<IUpdater, DataBrowserUpdater>();

            // Sanitized Service
            services.AddSingleton<IHtmlSanitizer>((_) => new HtmlSanitizer());
            // One JSON-stat database factory per scope, alongside the singleton sanitizer
            // registered just above.
            services.AddScoped<IJsonStatDBFactory, JsonStatDBFactory>();

            //Export Service
            services.AddScoped<DataBrowser.INF.Export.Interfaces.IExporterFactory, ExporterFactory>();
            
          
            //Export Metadata
            services.AddScoped<IMetadataExporterFactory, MetadataExporterFactory>();


        }

    }
}
