/*
 * Registers the plugin's validator, model factory, token provider, service and HTML helper with
 * the dependency container at startup. `Configure` adds nothing to the request pipeline.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Factories;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using MelveVo.Plugin.Misc.MetaTagManager.Validators;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.UI;

namespace MelveVo.Plugin.Misc.MetaTagManager.Infrastructure
{
    public class NopStartup : INopStartup
    {
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // The validator is transient, so each resolution gets a new instance; the other
            // registrations are scoped, giving one instance per request.
            services.AddTransient<IValidator<MetaTagModel>, MetaTagValidator>();
            services.AddScoped<IMetaTagManagerModelFactory, MetaTagManagerModelFactory>();
            services.AddScoped<IMetaTagTokenProvider, MetaTagTokenProvider>();
            services.AddScoped<IMetaTagManagerService, MetaTagManagerService>();
            // Registered after nopCommerce's own helper, so resolving a single `INopHtmlHelper`
            // returns this type, because the last registration wins.
            services.AddScoped<INopHtmlHelper, MetaTagNopHtmlHelper>();
        }

        public void Configure(IApplicationBuilder application)
        {
        }

        /// <summary>
        /// nopCommerce runs startups in ascending `Order`, so this one runs after those with lower
        /// values.
        /// </summary>
        public int Order => 21000;
    }
}
