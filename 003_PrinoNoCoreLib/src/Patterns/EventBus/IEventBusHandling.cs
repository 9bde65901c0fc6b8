using System;

namespace PrinoNo.CoreLib.Patterns.EventBus
{
    /// <summary>
    /// The subscribing side of an event bus.
    /// </summary>
    public interface IEventBusHandling<in TBase>
    {
        /// <summary>
        /// The handler gets events of exactly type T.
        /// </summary>
        void AddHandler<T>(Action<T> handler) where T : TBase;

        void RemoveHandler<T>(Action<T> handler) where T : TBase;

        /// <summary>
        /// The handler gets events of T and of every type derived from it.
        /// </summary>
        void AddAbstractHandler<T>(Action<T> handler) where T : TBase;
    }

    /// <summary>
    /// The sending side of an event bus.
    /// </summary>
    public interface IEventBusDispatching<in TBase>
    {
        void Dispatch(TBase data);
    }
}
