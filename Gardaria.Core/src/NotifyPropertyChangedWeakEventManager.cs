/*
 * Specializes the weak event manager for INotifyPropertyChanged. PropertyChanged is hooked to
 * OnSourceEvent, which calls the handler's method on its target through a weak reference, so the
 * subscription does not keep that target alive.
 */
using System;
using System.ComponentModel;

namespace Gardaria.Core
{
    public sealed class NotifyPropertyChangedWeakEventManager 
        : WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>, IDisposable
    {
        private NotifyPropertyChangedWeakEventManager(INotifyPropertyChanged source, 
            EventHandler<PropertyChangedEventArgs> targetEventHandler) 
            : base (source, targetEventHandler)
        { }

        /// <summary>
        /// This is the only way to create one; the base constructor subscribes at once, and Dispose
        /// on the returned object unhooks it.
        /// </summary>
        public static NotifyPropertyChangedWeakEventManager AddHandler(
            INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new NotifyPropertyChangedWeakEventManager(source, eventHandler);
        }

        protected override void AddEventHandler(INotifyPropertyChanged source)
        {
            source.PropertyChanged += OnSourceEvent;
        }

        protected override void RemoveEventHandler(INotifyPropertyChanged source)
        {
            source.PropertyChanged -= OnSourceEvent;
        }
    }
}
