// Stand-in for nopCommerce 4.90 (served by no package registry): entity events and the event publisher contract.
namespace Nop.Core.Events;

public class EntityInsertedEvent<T> where T : BaseEntity
{
    public EntityInsertedEvent(T entity) => Entity = entity;
    public T Entity { get; }
}

public class EntityUpdatedEvent<T> where T : BaseEntity
{
    public EntityUpdatedEvent(T entity) => Entity = entity;
    public T Entity { get; }
}

public class EntityDeletedEvent<T> where T : BaseEntity
{
    public EntityDeletedEvent(T entity) => Entity = entity;
    public T Entity { get; }
}

public interface IEventPublisher
{
    Task PublishAsync<TEvent>(TEvent @event);
    void Publish<TEvent>(TEvent @event);
}

public static class EventPublisherExtensions
{
    public static Task EntityInsertedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
        eventPublisher.PublishAsync(new EntityInsertedEvent<T>(entity));

    public static Task EntityUpdatedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
        eventPublisher.PublishAsync(new EntityUpdatedEvent<T>(entity));

    public static Task EntityDeletedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
        eventPublisher.PublishAsync(new EntityDeletedEvent<T>(entity));
}
