/*
 * Routes events to handlers by the event's type parameter. Handlers are stored in lists keyed by
 * typeof(T), and Raise calls every handler in that list in registration order. The Action overload
 * wraps the callback in a GenericHandler and returns it. That returned object is what
 * UnregisterEventHandler needs in order to remove the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENRANO.EventsService
{
    public static class EventDispatcher
    {		
        /// <summary>
        /// The lists hold the non-generic interface so that handlers for every event type fit in
        /// one dictionary, and Raise casts them back to IEventHandler&lt;T&gt;.
        /// </summary>
        private static readonly Dictionary<Type, List<IEventHandler>> _handlers = new Dictionary<Type, List<IEventHandler>>();
		
        public static void RegisterEventHandler<T>(IEventHandler<T> handler) where T : IEvent
        {
            Type eventType = typeof(T);
            if (!_handlers.ContainsKey(eventType))
            {
                _handlers[eventType] = new List<IEventHandler>();
            }
            // Duplicates are not checked. A handler added twice is called twice per Raise, and
            // each unregister removes only one occurrence.
            _handlers[eventType].Add(handler);
        }

        public static IEventHandler<T> RegisterEventHandler<T>(Action<T> action) where T : class, IEvent
        {
            var handler = new GenericHandler<T>(action);
            RegisterEventHandler(handler);
            return handler;
        }

        public static void UnregisterEventHandler<T>(IEventHandler<T> handler) where T : IEvent
        {
            if (handler == null) return;

            Type eventType = typeof(T);
            if (_handlers.ContainsKey(eventType))
            {
                _handlers[eventType].Remove(handler);
            }
        }

        /// <summary>
        /// T is the type at the call site, so an event raised through a base-type variable reaches
        /// only the handlers registered for that base type.
        /// </summary>
        public static void Raise<T>(T evt) where T : IEvent
        {
            Type eventType = typeof(T);
            if (_handlers.ContainsKey(eventType))
            {
                // Looping over a copy lets a handler register or unregister during Raise without
                // breaking the loop. Such changes take effect from the next Raise.
                List<IEventHandler<T>> copy = new List<IEventHandler<T>>(_handlers[eventType].Cast<IEventHandler<T>>());
                foreach (var handler in copy)
                {
                    handler.Handle(evt);
                }
            }
        }

        public static void RemoveAllHandlers<T>() where T : IEvent
        {
            _handlers.Remove(typeof(T));
        }

        public static void RemoveAllHandlers()
        {
            _handlers.Clear();
        }
    }

    class GenericHandler<T> : IEventHandler<T>
        where T : IEvent
    {
        private Action<T> _handler;

        internal GenericHandler(Action<T> handler)
        {
            _handler = handler;
        }

        public void Handle(T evt)
        {
            _handler(evt);
        }
    }
}
