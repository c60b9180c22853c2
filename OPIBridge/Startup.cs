/*
 * Configures the web host: MVC and Razor Pages, Swagger documentation, AutoMapper mappings, app
 * settings binding, the background activity watcher, and the bridge's data and backend services.
 * The runtime calls ConfigureServices before Configure. Configure sets the middleware order, using
 * the developer exception page in Development and an /Error handler with HSTS otherwise.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi.Models;
using System;
using OPIBridge.Data;
using OPIBridge.Data.Interface;
using OPIBridge.Backend;
using OPIBridge.Backend.Interface;
using AutoMapper;
using OPIBridge.Util;
using OPIBridge.Model.OPI;
using OPIBridge.Model;
using Serilog;
using Transaction = OPIBridge.Model.Transaction;

namespace OPIBridge
{
    public class Startup
    {
        public Startup(IConfiguration configuration, IWebHostEnvironment env)
        {
            hostingEnvironment = env;
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }
        private readonly IWebHostEnvironment hostingEnvironment;

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRazorPages();
            services.AddControllersWithViews();

            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1",
                new OpenApiInfo
                {
                    Title = "Soltevan OPI Bridge",
                    Version = "v1",
                    Description = "API for accessing the Soltevan OPI platform via a REST interface",
                    Contact = new OpenApiContact { Name = "Soltevan Support", Email = "support@vendor.example" }
                });

                var appPath = hostingEnvironment.ContentRootPath;
                var commentsFileName = System.IO.Path.Combine(appPath, @"OPIBridge.xml");
            });

            // Each CreateMap lets the shared mapper copy like-named members from source to target,
            // for example a PointOfSale into a PointOfSaleVM for display. The configuration is
            // built once here and handed out through the IMapper singleton.
            var mapper_config = new MapperConfiguration(
                cfg =>
                {
                    cfg.CreateMap<TransactionRequest, TransactionResponse>();
                    cfg.CreateMap<PointOfSale, PointOfSaleVM>();
                    cfg.CreateMap<EFTClient, EFTClientVM>();
                    cfg.CreateMap<Site, SiteVM>();
                    cfg.CreateMap<TransactionResponse, Transaction>();
                    cfg.CreateMap<Transaction, TransactionVM>();
                });
            // Binds the AppSettings configuration section, which ActivityWatcher reads through
            // IOptions for its interval.
            services.Configure<AppSettings>(Configuration.GetSection("AppSettings"));

            // The watcher starts with the host and runs its loop in the background alongside
            // request handling.
            services.AddHostedService<ActivityWatcher>();
            // Every service below is a singleton, so one instance of each is shared by all
            // requests and by the background watcher, and it must cope with concurrent callers.
            services.AddSingleton<IAuditLogRepository, AuditLogRepository>();
            services.AddSingleton<IDbFactory, SqLiteDbFactory>();
            services.AddSingleton<IEFTClientConnection, EFTClientConnection>();
            services.AddSingleton<IOPIRepository, OPIRepository>();
            services.AddSingleton<IPointOfSaleRepository, PointOfSaleRepository>();
            services.AddSingleton<ITxnRepository, TxnRepository>();
            services.AddSingleton<IEFTClientRepository, EFTClientRepository>();
            services.AddSingleton<ISiteRepository, SiteRepository>();
            services.AddSingleton<IMapHelper, MapHelper>();
            // Registers an already built Mapper instance, so dependency injection returns this
            // same object instead of constructing one.
            services.AddSingleton(typeof(IMapper), new Mapper(mapper_config));
            services.AddSingleton<IDataRecovery, DataRecovery>();
            services.AddSingleton<IActivationRepository, ActivationRepository>();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                app.UseBrowserLink();
            }
            else
            {
                app.UseExceptionHandler("/Error");
                // The default HSTS value is 30 days. You may want to change this for production scenarios, see https://aka.ms/aspnetcore-hsts.
                app.UseHsts();
            }
            app.UseStaticFiles();
            // Placed after static files, so requests that UseStaticFiles answers end there and are
            // not logged by the request logging middleware.
            app.UseSerilogRequestLogging();

            app.UseRouting();

            // The default route has no default values, so a URL must name both the controller and
            // the action. The Swagger middleware added after this only sees requests that no page
            // or route handled, such as /swagger/v1/swagger.json.
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapRazorPages();
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller}/{action}/{id?}");
            });

            // Enable middleware to serve generated Swagger as a JSON endpoint
            app.UseSwagger();

            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.), specifying the Swagger JSON endpoint.
            app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "Soltevan OPI Bridge v1"));
        }
    }
}
