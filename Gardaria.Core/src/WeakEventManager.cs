/*
 * Base for subscribing to a source's event while holding the handler's target and the source only
 * weakly. Subclasses hook and unhook OnSourceEvent in AddEventHandler and RemoveEventHandler. Each
 * manager is also added to a static list kept per closed generic type, and managers with dead
 * targets are pruned from it on every hundredth construction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Gardaria.Core
{
    public abstract class WeakEventManager<TSource, TEventArgs> : IDisposable where TEventArgs : EventArgs
    {
        /// <summary>
        /// Counts constructions since the last prune; like the list, it is shared per closed
        /// generic type.
        /// </summary>
        private static int referenceCount = 0;

        private WeakReference targetReference;

        private WeakReference sourceReference;

        private static  List<WeakEventManager<TSource, TEventArgs>> weakEventManagers = 
            new List<WeakEventManager<TSource, TEventArgs>>();

        private MethodInfo eventHandlerMethodInfo;

        protected WeakEventManager(TSource source, EventHandler<TEventArgs> targetEventHandler)
        {
            if (source == null)
                throw new ArgumentNullException();

            // The method and target are stored apart because keeping the delegate itself would
            // hold its target strongly.
            eventHandlerMethodInfo = targetEventHandler.GetMethodInfo();
            targetReference = new WeakReference(targetEventHandler.Target);
            sourceReference = new WeakReference(source);

            referenceCount++;
            // Managers with dead targets are unhooked from their source and removed; i-- rechecks
            // the slot that the next element shifts into.
            if (referenceCount >= 100)
            {
                for (int i = 0; i < weakEventManagers.Count; i++)
                {
                    WeakEventManager<TSource, TEventArgs> existingManager = weakEventManagers[i];
                    if (!existingManager.targetReference.IsAlive)
                    {
                        existingManager.Dispose();
                        weakEventManagers.RemoveAt(i--);
                    }
                }
                referenceCount = 0;
            }
            weakEventManagers.Add(this);
            AddEventHandler(source);
        }

        /// <summary>
        /// Does nothing once the target is collected, until Dispose or a prune unhooks this method.
        /// </summary>
        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            object target = targetReference.Target;
            if (target != null)
                eventHandlerMethodInfo.Invoke(target, new object[] { sender, e });
        }

        protected abstract void AddEventHandler(TSource source);

        protected abstract void RemoveEventHandler(TSource source);

        /// <summary>
        /// Unhooks only if the source is still alive; the manager stays in the static list.
        /// </summary>
        public void Dispose()
        {
            TSource source = (TSource)sourceReference.Target;
            if (source != null)
                RemoveEventHandler(source);
        }
    }
}
