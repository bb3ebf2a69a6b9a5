// Stand-in for nopCommerce 4.90 (served by no package registry): registration of the services.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Helpers;
using Nop.Services.Html;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Services.Topics;

namespace Nop.Services;

public static class NopServicesExtensions
{
    /// <summary>Registers the services (scoped) and the ISettings classes of the Nop assembly.</summary>
    public static IServiceCollection AddNopServices(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();
        services.AddScoped<ISettingService, SettingService>();
        services.AddScoped<ILocalizationService, LocalizationService>();
        services.AddScoped<ILocalizedEntityService, LocalizedEntityService>();
        services.AddScoped<ILanguageService, LanguageService>();
        services.AddScoped<IUrlRecordService, UrlRecordService>();
        services.AddScoped<IAclService, AclService>();
        services.AddScoped<IPermissionService, PermissionService>();
        services.AddScoped<IStoreService, StoreService>();
        services.AddScoped<IStoreMappingService, StoreMappingService>();
        services.AddScoped<ICustomerService, CustomerService>();
        services.AddScoped<IProductService, ProductService>();
        services.AddScoped<ICategoryService, CategoryService>();
        services.AddScoped<IManufacturerService, ManufacturerService>();
        services.AddScoped<IPictureService, PictureService>();
        services.AddScoped<IMenuService, MenuService>();
        services.AddScoped<ITokenizer, Tokenizer>();
        services.AddScoped<IMessageTokenProvider, MessageTokenProvider>();
        services.AddScoped<IMessageTemplateService, MessageTemplateService>();
        services.AddScoped<IEmailAccountService, EmailAccountService>();
        services.AddScoped<IQueuedEmailService, QueuedEmailService>();
        services.AddScoped<IWorkflowMessageService, WorkflowMessageService>();
        services.AddScoped<INotificationService, NotificationService>();
        services.AddScoped<ILogger, Logger>();
        services.AddScoped<ICustomerActivityService, CustomerActivityService>();
        services.AddScoped<IDateTimeHelper, DateTimeHelper>();
        services.AddScoped<IGenericAttributeService, GenericAttributeService>();
        services.AddScoped<ITopicService, TopicService>();
        services.AddScoped<IHtmlFormatter, HtmlFormatter>();
        return services.AddNopSettings(typeof(NopServicesExtensions).Assembly);
    }

    /// <summary>Registers every ISettings class of the assemblies (scoped), loaded for the current store by ISettingService.</summary>
    public static IServiceCollection AddNopSettings(this IServiceCollection services, params Assembly[] assemblies)
    {
        foreach (var type in assemblies.SelectMany(a => a.GetTypes())
                     .Where(t => t.IsClass && !t.IsAbstract && typeof(ISettings).IsAssignableFrom(t)))
        {
            services.TryAddScoped(type, sp =>
            {
                var storeId = sp.GetService<IStoreContext>()?.GetCurrentStoreAsync().GetAwaiter().GetResult()?.Id ?? 0;
                return sp.GetRequiredService<ISettingService>().LoadSettingAsync(type, storeId).GetAwaiter().GetResult();
            });
        }
        return services;
    }
}
