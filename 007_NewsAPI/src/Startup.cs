/*
 * Wires up the web host. ConfigureServices registers controllers from NewsController's assembly
 * plus the custom DB, options and HTTP registrations. Configure migrates the database before it
 * builds the request pipeline, so migrations run once per start, before any request is served.
 */
using System.Data.Common;
using News.API.Controllers;
using News.API.Infrastructure;
using DatabrowserAPI.AC.Middleware;
using DataBrowser.API.Dapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using DatabrowserAPI.AC.Configuration;
using Microsoft.Extensions.Primitives;
using Serilog;

namespace News.API
{
    public class Startup
    {
        public IConfiguration Configuration { get; }
        public IHostEnvironment HostEnvironment { get;  }
        public Startup(IConfiguration configuration, IHostEnvironment hostEnvironment)
        {
            Configuration = configuration;
            HostEnvironment = hostEnvironment;
        }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers(options =>
            {
             
            }).AddApplicationPart(typeof(NewsController).Assembly)
            .AddJsonOptions(options =>
            {
                options.JsonSerializerOptions.WriteIndented = true;
            });
            // AddCustomOptions calls AddNewtonsoftJson, which replaces the System.Text.Json
            // formatters, so the Newtonsoft settings there decide how MVC writes JSON.
            services.AddCustomDbContext(Configuration,HostEnvironment).AddCustomOptions(Configuration,HostEnvironment).AddHttpServices();
            services.AddOptions();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {            
            // NewsDBContext is scoped, so it is resolved inside a temporary scope and disposed
            // with it; Migrate applies pending migrations and creates the SQLite file if needed.
            using (var scope = app.ApplicationServices.CreateScope())
            {
                IServiceProvider services = scope.ServiceProvider;
                NewsDBContext dbContext = services.GetRequiredService<NewsDBContext>();
                dbContext.Database.Migrate();
            }
            
            // Order matters: static files are served before request logging and error handling,
            // error handling wraps everything after it, and UseCors must sit between UseRouting
            // and UseEndpoints.
            app.UseStaticFiles(); 
            app.UseSerilogRequestLogging();
            app.UseMiddleware<ErrorHandlingMiddleware>();
            app.UseResponseCompression();
            app.UseRouting();

            CORSConfig corsConfig = Configuration.GetSection("General:CORS")?.Get< CORSConfig >();
            // The CORS middleware runs when the CORS section is missing or when it is enabled.
            if (corsConfig == null || corsConfig.Enable)
            {
                app.UseCors("AllowAll");
            }

            if (Convert.ToBoolean(Configuration.GetSection("SWAGGER")?.Value))
            {
                app.UseSwagger();
                // This relative path matches the "swagger" document name given to SwaggerDoc.
                app.UseSwaggerUI(c => c.SwaggerEndpoint("swagger/swagger.json", "News API"));
            }
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapDefaultControllerRoute();
                endpoints.MapControllers();
            });
        }
    }
}
