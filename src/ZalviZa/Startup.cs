/*
 * Sets up the web app. It binds the rate limiter options from configuration and registers rate
 * limiting, a memory cache, the HTTP context accessor, and controllers with a global exception
 * filter. It adds the broker client module and the services to Autofac, then puts the middleware
 * pipeline in order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.RateLimiting;
using Autofac;
using ZalviZa.Attributes;
using ZalviZa.Extensions;
using ZalviZa.Filters;
using ZalviZa.Interfaces;
using ZalviZa.Middlewares;
using ZalviZa.Service;
using Microsoft.AspNetCore.RateLimiting;

namespace ZalviZa
{
    [ExcludeFromCodeCoverage]
    internal class Startup(IConfiguration configuration)
    {
        public IConfiguration Configuration { get; } = configuration;

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Binds the section name that RequestRateLimiterOptions declares, then passes the
            // whole configuration to the limiter registration.
            services.Configure<Models.RequestRateLimiterOptions>(Configuration.GetSection(Models.RequestRateLimiterOptions.SectionName));
            services.AddRateLimiters(Configuration);

            services.AddMemoryCache();

            services.AddHttpContextAccessor();
            services.AddControllers(options => options.Filters.Add<ApiExceptionAttribute>());
        }

        public void ConfigureContainer(ContainerBuilder builder)
        {
            // The null-forgiving operator only silences the compiler; a missing host setting still
            // reaches ServiceModule as null.
            builder.RegisterModule(new ServiceModule(Configuration["Sellenix:ServerHost"]!));
            builder.RegisterType<ApiExceptionAttribute>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<CancellationAsyncActionFilter>().AsSelf().InstancePerLifetimeScope();
            // No lifetime is given here or for AuthService, so Autofac creates a new instance for
            // each dependency.
            builder.RegisterType<Service.Environment>().As<IEnvironment>();
            builder.RegisterType<AuthService>().As<IAuthService>();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public static void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            app.UseHttpsRedirection();
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            // The custom middlewares run after authorization and before UseRateLimiter, so they
            // see a request before the limiter middleware can reject it; UseRateLimiter comes
            // after UseRouting so endpoint-specific policies can be matched.
            app.UseMiddleware<AccessTokenAuthenticationMiddleware>();
            app.UseMiddleware<RateLimitTrackingMiddleware>();
            app.UseMiddleware<ResponseHeadersMiddleware>();
            app.UseRateLimiter();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
