/*
 * Registers the plugin's validators, model factories and services with the dependency container at
 * startup, and adds no middleware. Order sets where this startup runs relative to the others.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;
using MelveVo.Plugin.Misc.CMSManager.Factories;
using MelveVo.Plugin.Misc.CMSManager.Logger;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using MelveVo.Plugin.Misc.CMSManager.Validators.Admin;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager.Infrastructure;

public class NopStartup : INopStartup
{
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        // Validators are transient, so each resolution gets a new instance; the factories and
        // services below are scoped, with one instance per request scope.
        services.AddTransient<IValidator<PageModel>, PageValidator>();
        services.AddTransient<IValidator<PageTemplateModel>, PageTemplateValidator>();
        services.AddTransient<IValidator<SimplePageDetailsModel>, Validators.PageDetailsModelValidator>();

        services.AddScoped<IPageTemplateFactory, PageTemplateFactory>();
        services.AddScoped<IPageCommentFactory, PageCommentFactory>();
        services.AddScoped<IPageModelFactory, PageModelFactory>();
        services.AddScoped<IPageDetailsModelFactory, PageDetailsModelFactory>();

        services.AddScoped<IPageService, PageService>();
        services.AddScoped<IPageProcessingService, PageProcessingService>();
        services.AddScoped<IPageTemplateService, PageTemplateService>();
        services.AddScoped<IPageCommentService, PageCommentService>();

        services.AddScoped<ILLMsTXTExportService, LLMsTXTExportService>();

        // global:: resolves the type from the global namespace rather than from any namespace this
        // file imports.
        services.AddScoped<global::TestDataPlugin>();

        // A factory delegate builds this service by passing true to its constructor, once per
        // scope.
        services.AddScoped<AllaVex>(_ => new AllaVex(true));
    }

    public void Configure(IApplicationBuilder application)
    {
    }

    public int Order => 11;
}
