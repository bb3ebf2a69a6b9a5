// Stand-in for nopCommerce 4.90 (served by no package registry): event consumers and the publisher calling every consumer of an event.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nop.Core.Events;
using Nop.Core.Infrastructure;

namespace Nop.Services.Events;

public interface IConsumer<T>
{
    Task HandleEventAsync(T eventMessage);
}

public class EventPublisher : IEventPublisher
{
    public async Task PublishAsync<TEvent>(TEvent @event)
    {
        foreach (var consumer in EngineContext.Current.ResolveAll<IConsumer<TEvent>>())
        {
            try
            {
                await consumer.HandleEventAsync(@event);
            }
            catch (Exception exception)
            {
                EngineContext.Current.Resolve<ILoggerFactory>()?.CreateLogger<EventPublisher>()
                    .LogError(exception, "Consumer {Consumer} failed on {Event}", consumer.GetType().Name, typeof(TEvent).Name);
            }
        }
    }

    public void Publish<TEvent>(TEvent @event) => PublishAsync(@event).GetAwaiter().GetResult();
}

public static class EventServiceCollectionExtensions
{
    /// <summary>Registers (scoped) every non-abstract IConsumer&lt;T&gt; implementation of the assemblies under each IConsumer interface it implements.</summary>
    public static IServiceCollection AddConsumers(this IServiceCollection services, params Assembly[] assemblies)
    {
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }))
            foreach (var consumer in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
                services.AddScoped(consumer, type);
        return services;
    }
}
