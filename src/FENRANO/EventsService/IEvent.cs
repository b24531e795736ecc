namespace FENRANO.EventsService
{
    /// <summary>
    /// Marks a type that EventDispatcher can raise.
    /// </summary>
    public interface IEvent
    {
    }

    public interface IEventHandler
    {
    }

    public interface IEventHandler<T> : IEventHandler
    {
        void Handle(T evt);
    }
}
