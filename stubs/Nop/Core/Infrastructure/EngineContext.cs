// Stand-in for nopCommerce 4.90 (served by no package registry): the engine giving services to code that has no constructor injection.
// The host calls EngineContext.Current.Initialize(app.Services) once; Resolve then uses the current request's services,
// or, outside a request, a new scope of the root provider per call.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core.Infrastructure;

public class NopEngine
{
    public IServiceProvider ServiceProvider { get; private set; }

    public void Initialize(IServiceProvider serviceProvider) => ServiceProvider = serviceProvider;

    protected IServiceProvider GetServiceProvider()
    {
        if (ServiceProvider == null)
            throw new InvalidOperationException("EngineContext is not initialized");
        var context = ServiceProvider.GetService<IHttpContextAccessor>()?.HttpContext;
        return context?.RequestServices ?? ServiceProvider.CreateScope().ServiceProvider;
    }

    public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

    public object Resolve(Type type) => GetServiceProvider().GetService(type);

    public IEnumerable<T> ResolveAll<T>() => GetServiceProvider().GetServices<T>();
}

public static class EngineContext
{
    public static NopEngine Current { get; } = new();
}

public interface INopStartup
{
    void ConfigureServices(IServiceCollection services, Microsoft.Extensions.Configuration.IConfiguration configuration);
    void Configure(Microsoft.AspNetCore.Builder.IApplicationBuilder application);
    int Order { get; }
}
