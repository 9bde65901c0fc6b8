using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.CoreLib.Patterns.EventBus
{
    /// <summary>
    /// Routes each dispatched event to the handlers of its exact type, then to the abstract
    /// handlers of its type and of each base type up to TBase.
    /// </summary>
    public class EventBus<TBase> : IEventBusHandling<TBase>, IEventBusDispatching<TBase>
    {
        private readonly Dictionary<Type, List<Handler>> _handlersByType = new Dictionary<Type, List<Handler>>();
        private readonly Dictionary<Type, List<Handler>> _abstractHandlersByType = new Dictionary<Type, List<Handler>>();

        public IEventBusDispatching<TBase> Dispatching => this;

        public void AddHandler<T>(Action<T> handler) where T : TBase
        {
            GetHandlers(_handlersByType, typeof(T)).Add(Handler.For(handler));
        }

        public void RemoveHandler<T>(Action<T> handler) where T : TBase
        {
            var handlers = GetHandlers(_handlersByType, typeof(T));
            var index = handlers.FindIndex(h => Equals(h.Key, handler));

            if (index >= 0) handlers.RemoveAt(index);
        }

        public void AddAbstractHandler<T>(Action<T> handler) where T : TBase
        {
            GetHandlers(_abstractHandlersByType, typeof(T)).Add(Handler.For(handler));
        }

        /// <summary>
        /// Handlers are copied before the calls, so one may add or remove handlers; one that
        /// throws is logged and the others still run.
        /// </summary>
        public void Dispatch(TBase data)
        {
            if (data == null) return;

            var type = data.GetType();
            var toCall = new List<Handler>();

            if (_handlersByType.TryGetValue(type, out var handlers))
                toCall.AddRange(handlers);

            for (var t = type; t != null && typeof(TBase).IsAssignableFrom(t); t = t.BaseType)
                if (_abstractHandlersByType.TryGetValue(t, out var abstractHandlers))
                    toCall.AddRange(abstractHandlers);

            foreach (var handler in toCall)
                TryCatchUtil.TryInvoke(handler.Invoke, data);
        }

        private static List<Handler> GetHandlers(Dictionary<Type, List<Handler>> handlersByType, Type type)
        {
            if (!handlersByType.TryGetValue(type, out var handlers))
                handlersByType[type] = handlers = new List<Handler>();

            return handlers;
        }

        private class Handler
        {
            public Delegate Key;
            public Action<TBase> Invoke;

            public static Handler For<T>(Action<T> handler) where T : TBase
            {
                return new Handler { Key = handler, Invoke = data => handler((T)data) };
            }
        }
    }
}
