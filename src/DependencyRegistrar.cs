using MelveVo.Plugin.Misc.MetaTagManager.Factories;
using MelveVo.Plugin.Misc.MetaTagManager.Services;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Services.Themes;
using Nop.Web.Framework.UI;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    /// <summary>
    /// Dependency registrar
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        #region Methods

        /// <summary>
        /// Register services and interfaces
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="typeFinder">Type finder</param>
        /// <param name="appSettings">App settings</param>
        public virtual void Register(IServiceCollection services, ITypeFinder typeFinder, AppSettings appSettings)
        {
            //factories
            services.AddScoped<IMetaTagManagerModelFactory, MetaTagManagerModelFactory>();

            //services
            services.AddScoped<IMetaTagTokenProvider, MetaTagTokenProvider>();
            // Scoped lifetime matches the factory and token provider above, so within one request
            // these share instances with the page-head builder that uses them. The builder is
            // registered last; with Microsoft.Extensions.DependencyInjection the final
            // registration for IPageHeadBuilder wins, so this only overrides the standard one if
            // this registrar runs after the core registrations, which Order 2100 is meant to
            // ensure.
            services.AddScoped<IMetaTagManagerService, MetaTagManagerService>();

            //override standard IPageHeadBuilder with our own
            services.AddScoped<IPageHeadBuilder, MetaTagPageHeadBuilder>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Order of this dependency registrar implementation
        /// </summary>
        public int Order => 2100;

        #endregion
    }
}
