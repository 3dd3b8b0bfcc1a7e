/*
 * Subscribes to events without the handler keeping the subscriber alive. The subscriber is held in
 * a WeakReference, and the generated handler calls the action only while the subscriber still
 * exists. On the first event after the subscriber is collected, the handler detaches itself
 * through the given remove callback. The converter overloads turn a plain EventHandler or
 * EventHandler<TArgs> into a custom delegate type, and the shorter overloads supply an identity
 * converter.
 */
using System;

namespace Gardaria.Commons {
    public static class EventHandlerUtils {
        public static void SetAnyHandler<S, TDelegate, TArgs>(Func<EventHandler<TArgs>, TDelegate> converter, Action<TDelegate> add, Action<TDelegate> remove, S subscriber, Action<S, TArgs> action)
            where S : class
            where TDelegate : class
            where TArgs : EventArgs {
            var subs_weak_ref = new WeakReference(subscriber);
            // Declared before assignment so the lambda can capture it and pass to remove the very
            // delegate that add received.
            TDelegate handler = null;

            handler = converter((s, e) => {
                var subscriber = subs_weak_ref.Target as S;
                if(subscriber != null) {
                    action(subscriber, e);
                } else {
                    // Detaching happens only when an event fires; until then the handler stays
                    // attached even after the subscriber is gone.
                    remove(handler);
                    handler = null;
                }
            });
            add(handler);
        }
        public static void SetAnyHandler<S, TArgs>(Action<EventHandler<TArgs>> add, Action<EventHandler<TArgs>> remove, S subscriber, Action<S, TArgs> action)
            where S : class
            where TArgs : EventArgs {
            // Identity converter: the delegate type is EventHandler<TArgs> itself.
            SetAnyHandler<S, EventHandler<TArgs>, TArgs>(h => h, add, remove, subscriber, action);
        }
        /// <summary>
        /// Same weak-subscriber pattern for non-generic EventHandler sources. The action receives
        /// plain EventArgs.
        /// </summary>
        public static void SetAnyHandler<S, TDelegate, TArgs>(Func<EventHandler, TDelegate> converter, Action<TDelegate> add, Action<TDelegate> remove, S subscriber, Action<S, EventArgs> action)
            where S : class
            where TDelegate : class
            where TArgs : EventArgs {
            var subs_weak_ref = new WeakReference(subscriber);
            TDelegate handler = null;

            handler = converter((s, e) => {
                var subscriber = subs_weak_ref.Target as S;
                if(subscriber != null) {
                    action(subscriber, e);
                } else {
                    remove(handler);
                    handler = null;
                }
            });
            add(handler);
        }
        public static void SetAnyHandler<S>(Action<EventHandler> add, Action<EventHandler> remove, S subscriber, Action<S, EventArgs> action)
            where S : class {
            SetAnyHandler<S, EventHandler, EventArgs>(h => h, add, remove, subscriber, action);
        }
    }
}
