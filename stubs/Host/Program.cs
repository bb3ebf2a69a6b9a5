// Stand-in for the nopCommerce 4.90 web application: loads the plugin from its plugin.json, creates and seeds the
// database, installs the plugin on the first start and serves it. It does the host's part and no more.
using System.Reflection;
using FluentValidation;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services;
using Nop.Services.Events;
using Nop.Web;
using Nop.Web.Areas.Admin.Infrastructure.Mapper;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Routing;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var contentRoot = builder.Environment.ContentRootPath;
Directory.CreateDirectory(Path.Combine(contentRoot, "App_Data"));
var connectionString = builder.Configuration.GetConnectionString("Nop") ?? $"Data Source={Path.Combine(contentRoot, "App_Data", "nop.db")}";

var plugin = PluginHost.Load(contentRoot, connectionString);
var assemblies = new[] { plugin.Assembly, typeof(NopWebExtensions).Assembly };

builder.Services.AddNopData(connectionString);
builder.Services.AddSingleton<INopFileProvider, NopFileProvider>();
builder.Services.AddNopServices().AddNopSettings(plugin.Assembly);
builder.Services.AddNopWeb();
builder.Services.AddConsumers(assemblies);
builder.Services.AddSingleton(plugin);
builder.Services.AddScoped(plugin.Descriptor.PluginType);
foreach (var validator in plugin.Assembly.GetTypes().Where(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericArguments().Length == 1 && typeof(IValidator<>).MakeGenericType(b.GetGenericArguments()).IsAssignableFrom(t)))
    builder.Services.AddTransient(typeof(IValidator<>).MakeGenericType(validator.BaseType.GetGenericArguments()), validator);
builder.Services.AddControllersWithViews()
    .AddApplicationPart(plugin.Assembly)
    .AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);
var startups = plugin.Assembly.GetTypes().Where(t => typeof(INopStartup).IsAssignableFrom(t) && !t.IsAbstract)
    .Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order).ToList();
foreach (var startup in startups)
    startup.ConfigureServices(builder.Services, builder.Configuration);
AutoMapperConfiguration.Init(plugin.Assembly);

var app = builder.Build();
EngineContext.Current.Initialize(app.Services);
await plugin.StartAsync(app.Services);

app.UseStaticFiles();
app.UseRouting();
foreach (var startup in startups)
    startup.Configure(app);
app.MapControllerRoute("areaRoute", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
var routeProviders = assemblies.SelectMany(a => a.GetTypes())
    .Where(t => typeof(IRouteProvider).IsAssignableFrom(t) && !t.IsAbstract)
    .Select(t => (IRouteProvider)Activator.CreateInstance(t)).OrderByDescending(p => p.Priority).ToList();
foreach (var provider in routeProviders.Where(p => p.Priority >= 0))
    provider.RegisterRoutes(app);
app.MapControllerRoute("Default", "{controller}/{action}/{id?}");
foreach (var provider in routeProviders.Where(p => p.Priority < 0))
    provider.RegisterRoutes(app);

app.Run();

/// <summary>Makes the program visible to the tests (WebApplicationFactory).</summary>
public partial class Program;
