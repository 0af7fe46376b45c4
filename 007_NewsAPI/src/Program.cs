/*
 * Starts the service. It builds a configuration, sets up Serilog from Config/Base/logconfig.xml,
 * then builds and runs the host. It returns exit code 0 on a normal stop and 1 if startup or the
 * run throws. The early configuration build and the host both go through
 * CustomConfigureAppConfiguration, so they load the same JSON files.
 */
using System;
using System.IO;
using News.API.Controllers;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Serilog;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog.Events;
using Serilog.Extensions.Logging;

namespace News.API
{
    public class Program
    {        
        private static readonly LoggerProviderCollection Providers = new LoggerProviderCollection();
        
        public static int Main(string[] args)
        {
            GetConfiguration();
            string logConfigFile = Path.Combine(Directory.GetCurrentDirectory(), "Config", "Base", "logconfig.xml");             
            // The root logger and a sub-logger read settings from the same XML file; the
            // sub-logger reads only the keys that carry the "log" prefix.
            Log.Logger = new LoggerConfiguration()
            .ReadFrom.AppSettings(filePath: logConfigFile)
            .WriteTo.Logger(cfg => cfg.ReadFrom.AppSettings("log", logConfigFile))
            .CreateLogger();
            try
            {
                Log.Information("Getting the News Service running...");
                IHost host = CreateHostBuilder(args).Build();
                host.Run();
                return 0;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                // Runs on both paths, so buffered events, including the fatal one, are written
                // before the process exits.
                Log.CloseAndFlush();
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseContentRoot(Directory.GetCurrentDirectory()).ConfigureAppConfiguration((hostingContext, config) =>
                {
                    CustomConfigureAppConfiguration(config);
                })
                .ConfigureWebHostDefaults(webBuilder => { 
                    webBuilder.UseStartup<Startup>();
                })
                .UseSerilog(providers:Providers); 

        private static IConfiguration GetConfiguration()
        {
            var builder = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory());

            IConfigurationRoot configuration = CustomConfigureAppConfiguration(builder).AddEnvironmentVariables().Build();
            return configuration;
        }

        private static IConfigurationBuilder CustomConfigureAppConfiguration(IConfigurationBuilder configurationBuilder)
        {
            // Drops every JSON source already on the builder, such as the host defaults, before
            // adding its own. Because the files are then appended last, their keys take precedence
            // over any earlier source. Example: ASPNETCORE_ENVIRONMENT=Development loads the
            // required appsettings.json, reloaded on change, then the optional
            // appsettings.Development.json; with the variable unset, appsettings.Production.json
            // is tried.
            var sources = configurationBuilder.Sources.Where(i => i is JsonConfigurationSource).ToList();

            foreach (var source in sources)
            {
                configurationBuilder.Sources.Remove(source);
            }
            //Setting up DevelopmentOverride
            return configurationBuilder.AddJsonFile("appsettings.json", false, true).AddJsonFile($"appsettings.{Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production"}.json", true);
        }
    }
}
