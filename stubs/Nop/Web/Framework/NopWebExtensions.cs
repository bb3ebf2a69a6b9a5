// Stand-in for nopCommerce 4.90 (served by no package registry): registration of the web framework services.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Factories;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Framework.Themes;
using Nop.Web.Framework.Validators;

#pragma warning disable ASPDEPR006

namespace Nop.Web.Framework;

public static class NopWebExtensions
{
    public static IServiceCollection AddNopWeb(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();
        services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
        services.AddScoped<IWorkContext, WebWorkContext>();
        services.AddScoped<IStoreContext, WebStoreContext>();
        services.AddScoped<IWebHelper, WebHelper>();
        services.AddScoped<IThemeContext, ThemeContext>();
        services.AddScoped<INopUrlHelper, NopUrlHelper>();
        services.AddScoped<SlugRouteTransformer>();
        services.AddScoped<IBaseAdminModelFactory, BaseAdminModelFactory>();
        services.AddScoped<ILocalizedModelFactory, LocalizedModelFactory>();
        services.AddScoped<IAclSupportedModelFactory, AclSupportedModelFactory>();
        services.AddScoped<IStoreMappingSupportedModelFactory, StoreMappingSupportedModelFactory>();
        services.AddScoped<ICategoryModelFactory, CategoryModelFactory>();
        services.AddScoped<IProductModelFactory, ProductModelFactory>();
        services.AddScoped<ICommonModelFactory, CommonModelFactory>();
        services.Configure<MvcOptions>(options => options.Filters.Add(new NopValidationFilter()));
        return services;
    }
}
