// Stand-in for the TinyIoC container library: written from this project's callers.
// One shared container (Current) and one shared message hub (Messenger); registrations by type
// and optional name, instances, singletons, constructor injection and BuildUp of one property.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TinyMessenger;

namespace TinyIoC
{
    /// <summary>
    /// Resolves objects by type and optional name from a locked registration table. Types that are
    /// not registered, and implementation types, are built through their widest constructor whose
    /// parameters can all be resolved or defaulted; singletons are kept in their registration once
    /// first built. Unlike TinyIoC, this container does not register itself, so resolving
    /// TinyIoCContainer builds a fresh container rather than returning Current.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        /// <summary>The one hub every part of the app publishes to and subscribes on.</summary>
        public static ITinyMessengerHub Messenger { get; } = new TinyMessengerHub();

        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
        private readonly object _lock = new object();
        [ThreadStatic] private static HashSet<Type> _resolving;

        /// <summary>Registers a concrete type; multi-instance unless AsSingleton is called.</summary>
        public RegisterOptions Register<TRegister>() where TRegister : class
        {
            return Add(typeof(TRegister), null, new Registration(typeof(TRegister), false));
        }

        /// <summary>Named registration of a concrete type, resolved with Resolve&lt;T&gt;(name).</summary>
        public RegisterOptions Register<TRegister>(string name) where TRegister : class
        {
            return Add(typeof(TRegister), name, new Registration(typeof(TRegister), false));
        }

        /// <summary>Maps a type to an implementation; a singleton when the registered type is an interface or abstract class.</summary>
        public RegisterOptions Register<TRegister, TImplementation>()
            where TRegister : class
            where TImplementation : class, TRegister
        {
            var type = typeof(TRegister);
            return Add(type, null, new Registration(typeof(TImplementation), type.IsInterface || type.IsAbstract));
        }

        /// <summary>Registers an existing instance: every resolve returns that object.</summary>
        public RegisterOptions Register<TRegister>(TRegister instance) where TRegister : class
        {
            return Register(instance, false);
        }

        /// <summary>As Register(instance); with weakReference the container does not keep the instance alive.</summary>
        public RegisterOptions Register<TRegister>(TRegister instance, bool weakReference) where TRegister : class
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            return Add(typeof(TRegister), null, new Registration(instance, weakReference));
        }

        public bool Unregister<TRegister>() where TRegister : class
        {
            lock (_lock)
            {
                return _registrations.Remove((typeof(TRegister), null));
            }
        }

        public TResolve Resolve<TResolve>() where TResolve : class
        {
            return (TResolve)Resolve(typeof(TResolve), null);
        }

        /// <summary>Resolves a named registration, falling back to the unnamed one.</summary>
        public TResolve Resolve<TResolve>(string name) where TResolve : class
        {
            return (TResolve)Resolve(typeof(TResolve), name);
        }

        public object Resolve(Type resolveType)
        {
            return Resolve(resolveType, null);
        }

        /// <summary>Sets the named property of obj to what the container resolves for the property's type.</summary>
        public void BuildUp(object obj, string propertyName)
        {
            if (obj == null)
            {
                return;
            }
            var property = obj.GetType().GetProperties()
                .Where(p => p.Name == propertyName && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .OrderByDescending(p => Depth(p.DeclaringType))
                .FirstOrDefault();
            if (property != null && CanResolve(property.PropertyType, null))
            {
                property.SetValue(obj, Resolve(property.PropertyType, null));
            }
        }

        private RegisterOptions Add(Type type, string name, Registration registration)
        {
            lock (_lock)
            {
                _registrations[(type, name)] = registration;
            }
            return new RegisterOptions(registration);
        }

        private Registration Find(Type type, string name)
        {
            lock (_lock)
            {
                if (name != null && _registrations.TryGetValue((type, name), out var named))
                {
                    return named;
                }
                return _registrations.TryGetValue((type, null), out var unnamed) ? unnamed : null;
            }
        }

        private object Resolve(Type type, string name)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            var registration = Find(type, name);
            if (registration != null)
            {
                return registration.Get(this);
            }
            if (!IsConstructible(type))
            {
                // Resolution failures here and in Construct throw InvalidOperationException, where
                // TinyIoC throws its own TinyIoCResolutionException.
                throw new InvalidOperationException("TinyIoC: cannot resolve " + type.FullName + (name != null ? " named " + name : "") + ": not registered.");
            }
            return Construct(type);
        }

        private bool CanResolve(Type type, HashSet<Type> visiting)
        {
            var registration = Find(type, null);
            if (registration != null)
            {
                return registration.HasValue || CanConstruct(registration.Implementation, visiting);
            }
            return IsConstructible(type) && CanConstruct(type, visiting);
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private bool CanConstruct(Type type, HashSet<Type> visiting)
        {
            return type != null && ChooseConstructor(type, visiting) != null;
        }

        private ConstructorInfo ChooseConstructor(Type type, HashSet<Type> visiting)
        {
            visiting = visiting ?? new HashSet<Type>();
            if (!visiting.Add(type))
            {
                return null;
            }
            try
            {
                return type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting)));
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        internal object Construct(Type type)
        {
            var resolving = _resolving ?? (_resolving = new HashSet<Type>());
            if (!resolving.Add(type))
            {
                throw new InvalidOperationException("TinyIoC: circular dependency while constructing " + type.FullName + ".");
            }
            try
            {
                var constructor = ChooseConstructor(type, null);
                if (constructor == null)
                {
                    throw new InvalidOperationException("TinyIoC: no constructor of " + type.FullName + " can be satisfied.");
                }
                var args = constructor.GetParameters()
                    .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType, null) ? p.DefaultValue : Resolve(p.ParameterType, null))
                    .ToArray();
                try
                {
                    return constructor.Invoke(args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    // A constructor's own exception is rethrown unchanged, where TinyIoC wraps it
                    // in a TinyIoCResolutionException.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                resolving.Remove(type);
            }
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>Options returned by Register.</summary>
        public sealed class RegisterOptions
        {
            private readonly Registration _registration;

            internal RegisterOptions(Registration registration)
            {
                _registration = registration;
            }

            /// <summary>The first resolve creates the object; later resolves return it.</summary>
            public RegisterOptions AsSingleton()
            {
                if (_registration.Implementation == null)
                {
                    throw new InvalidOperationException("TinyIoC: an instance registration cannot be made a singleton.");
                }
                _registration.Singleton = true;
                return this;
            }
        }

        internal sealed class Registration
        {
            internal readonly Type Implementation;
            internal readonly object Instance;
            private readonly WeakReference _weak;
            private object _singleton;
            internal volatile bool Singleton;

            internal Registration(Type implementation, bool singleton)
            {
                Implementation = implementation;
                Singleton = singleton;
            }

            internal Registration(object instance, bool weak)
            {
                if (weak)
                {
                    _weak = new WeakReference(instance);
                }
                else
                {
                    Instance = instance;
                }
            }

            internal bool HasValue => Instance != null || (_weak != null && _weak.IsAlive) || _singleton != null;

            internal object Get(TinyIoCContainer container)
            {
                if (Instance != null)
                {
                    return Instance;
                }
                if (_weak != null)
                {
                    return _weak.Target ?? throw new InvalidOperationException("TinyIoC: the weakly registered instance has been collected.");
                }
                if (!Singleton)
                {
                    return container.Construct(Implementation);
                }
                lock (this)
                {
                    return _singleton ?? (_singleton = container.Construct(Implementation));
                }
            }
        }
    }
}
