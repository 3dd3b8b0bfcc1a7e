/*
 * One-way data binding from INotifyPropertyChanged sources to target properties, described with
 * lambda expressions. A single static Binder holds every Binding. Each Binding collects pairs of a
 * target setter and a source getter, and Apply hands each pair to one Handler per source object;
 * that Handler is shared across bindings through _subscribers. The Handler subscribes once to the
 * source's PropertyChanged and, on each change, re-reads every getter registered under that
 * property name and pushes the value to its setter. Use bindings in the order Add, then Apply;
 * Unbind or Dispose reverses the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;

namespace Gardaria.CommonShared {

    public class Binder : IDisposable {
        /// <summary>
        /// Every binding made through CreateBinding, kept so that UnbindAll can reach all of them.
        /// </summary>
        private readonly List<IBinding> _bindings = new List<IBinding>();
        private object _subscribersLockObject = new object();
        /// <summary>
        /// Maps each source object to the single Handler holding its PropertyChanged subscription,
        /// so several bindings on one source share one hookup.
        /// </summary>
        private Dictionary<INotifyPropertyChanged, Handler> _subscribers = new Dictionary<INotifyPropertyChanged, Handler>();

        /// <summary>
        /// The single instance behind CreateBinding; every binding is added to its list.
        /// </summary>
        private static Binder _binder;
        static Binder() {
            _binder = new Binder();
        }

        /// <summary>
        /// Returns a builder: chain Add calls, then call Apply. The binding holds the view only
        /// weakly.
        /// </summary>
        public static IBinding<T> CreateBinding<T>(T view)
            where T : class {
            var binding = new Binding<T>(_binder, view);
            _binder._bindings.Add(binding);

            return binding;
        }

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var instance = sender as INotifyPropertyChanged;
            Handler handler = null;

            if(instance != null) {
                lock(_subscribersLockObject) {
                    // An applied source has an entry here, because Apply creates it and Unbind
                    // removes it only when the source's last setter is gone.
                    handler = _subscribers[instance];
                }
            }

            if(handler != null) {
                // Runs outside the subscribers lock; Execute takes the handler's own lock.
                handler.Execute(e.PropertyName);
            }
        }

        [DebuggerDisplay("Instance = {Instance}, PropertyName = {_propertyName}")]
        private class BindingPropertyInfo {
            public INotifyPropertyChanged Instance {
                get; set;
            }
            public PropertyInfo PropertyInfo {
                get; set;
            }
            public Delegate Getter {
                get; set;
            }

            /// <summary>
            /// Filled from PropertyInfo on first read, and reading it while PropertyInfo is null
            /// throws. Apply calls Check first to guard against that.
            /// </summary>
            private string _propertyName = null;
            public string PropertyName {
                get { return _propertyName ?? (_propertyName = PropertyInfo.Name); }
            }

            public Action<object> Setter {
                get; set;
            }

            public bool Check() {
                return (Instance != null && PropertyInfo != null);
            }
        }

        /// <summary>
        /// Splits a source lambda into its parts. Getter is the whole body, re-evaluated on each
        /// change, while Instance is evaluated once now. Example: for () =&gt; vm.Count &gt; 0, the
        /// walk takes the binary's left side vm.Count, so PropertyInfo is Count, Instance is vm,
        /// and Getter returns the bool of the full comparison.
        /// </summary>
        private static BindingPropertyInfo GetBindingPropertyInfo<TProperty>(Expression<Func<TProperty>> property) {
            var info = new BindingPropertyInfo();
            var memberExpression = GetMemberExpression(property.Body);

            if(memberExpression != null && memberExpression.Expression != null) {
                // Expression.Lambda over the body yields a parameterless delegate, which
                // Handler.Execute later calls through DynamicInvoke.
                info.Getter = Expression.Lambda(property.Body).Compile();
                if(memberExpression.Member is PropertyInfo)
                    info.PropertyInfo = memberExpression.Member as PropertyInfo;

                if(memberExpression.Expression != null) {
                    var instanceToExpression = (Func<object>)Expression.Lambda(memberExpression.Expression).Compile();
                    // The object expression is compiled and run once. If the result does not
                    // implement INotifyPropertyChanged, this cast throws.
                    info.Instance = (INotifyPropertyChanged)instanceToExpression();
                }
            }

            return info;
        }

        /// <summary>
        /// Builds the target-side setter. The body must be a property access or the casts throw.
        /// GetSetMethod returns only a public setter. When the object expression is a constant, as
        /// for a property read through this, the owner passed in is used. Otherwise the object
        /// expression is re-evaluated on every set.
        /// </summary>
        private Action<object> GetSetter<TProperty>(Expression<Func<TProperty>> expression, object owner) {
            var memberExpression = (MemberExpression)expression.Body;
            var memberInfo = (PropertyInfo)memberExpression.Member;
            var setMethod = memberInfo.GetSetMethod();

            Func<object> instanceFunc = null;
            if (memberExpression.Expression.NodeType != ExpressionType.Constant)
            {
                instanceFunc = (Func<object>) Expression.Lambda(memberExpression.Expression).Compile();
            }
            return (val) => {
                // If the owner was null because the weakly held view had already been collected,
                // and there is no instance expression, nothing is set.
                var instance = instanceFunc != null ? instanceFunc() : owner;
                if(instance != null) {
                    setMethod.Invoke(instance, new object[] { val });
                }
            };
        }

        /// <summary>
        /// Walks to the first member access: the left side of a binary expression, the operand of a
        /// unary such as a cast, the test of a conditional, or the target object of a method call.
        /// Example: () =&gt; vm.Title.ToUpper() yields vm.Title. A static call has a null Object
        /// and yields null.
        /// </summary>
        private static MemberExpression GetMemberExpression(Expression expression) {
            if(expression == null)
                return null;

            if(expression is BinaryExpression)
                return GetMemberExpression((expression as BinaryExpression).Left);
            if(expression is UnaryExpression)
                return GetMemberExpression((expression as UnaryExpression).Operand);
            if(expression is ConditionalExpression)
                return GetMemberExpression((expression as ConditionalExpression).Test);
            if(expression is MethodCallExpression)
                return GetMemberExpression((expression as MethodCallExpression).Object);
            if(expression is MemberExpression)
                return expression as MemberExpression;
            return null;
        }

        /// <summary>
        /// The bindings stay in the list here; Dispose also clears it.
        /// </summary>
        public void UnbindAll() {
            foreach(var binding in _bindings) {
                binding.Unbind();
            }
        }

        public void Dispose() {
            UnbindAll();
            _bindings.Clear();
        }

        protected class Binding<T> : IBinding<T>
            where T : class {
            private readonly Binder _parent;
            /// <summary>
            /// Held weakly so that its place in the static binder's list does not keep the view
            /// alive.
            /// </summary>
            private readonly WeakReference<T> _view;
            private bool _applied = false;
            private readonly List<BindingPropertyInfo> _bpis = new List<BindingPropertyInfo>();
            private readonly List<Tuple<Action<object, EventArgs>, EventHandler>> _events = new List<Tuple<Action<object, EventArgs>, EventHandler>>();

            public Binding(Binder parent, T view) {
                _parent = parent;
                _view = new WeakReference<T>(view);
            }

            public IBinding<T> Add<TProperty>(Expression<Func<TProperty>> propertyFor, Expression<Func<TProperty>> propertyTo) {
                // Once applied, further Add calls are ignored until Unbind resets the flag, and
                // Unbind also clears every pair.
                if(_applied)
                    return this;

                BindingPropertyInfo property = null;
                // The view is read now; if it has already been collected, the owner passed on is
                // null.
                var setter = _parent.GetSetter<TProperty>(propertyFor, _view.TryGetTarget(out var view) ? view : null);
                if(setter != null) {
                    property = GetBindingPropertyInfo<TProperty>(propertyTo);
                    property.Setter = setter;

                    // A pair whose source instance or getter was not found is dropped without
                    // error.
                    if(property.Instance != null && property.Getter != null) {
                        _bpis.Add(property);
                    }
                }

                return this;
            }

            public void Dispose() {
                Unbind();
                // Also removes the binding from the static binder's list, so UnbindAll no longer
                // reaches it.
                Binder._binder._bindings.Remove(this);
            }

            public void Apply() {
                foreach(var bpi in _bpis) {
                    // Skips pairs with no PropertyInfo, such as a source member that is a field
                    // rather than a property.
                    if(bpi.Check()) {
                        Handler h;
                        lock(_parent._subscribersLockObject) {
                            // Reuses the handler that another binding already created for the same
                            // source.
                            if(!_parent._subscribers.ContainsKey(bpi.Instance)) {
                                _parent._subscribers[bpi.Instance] = h = new Handler(_parent, bpi.Instance);
                            } else {
                                h = _parent._subscribers[bpi.Instance];
                            }
                        }
                        h.Bind(bpi);
                        // Pushes the current value at once, so the target starts in step with the
                        // source.
                        h.Execute(bpi.PropertyName);
                    }
                }
                _applied = true;
            }

            public void Unbind() {
                foreach(var bpi in _bpis) {
                    lock(_parent._subscribersLockObject) {
                        Handler h;
                        if(_parent._subscribers != null && bpi.Instance != null && _parent._subscribers.ContainsKey(bpi.Instance)) {
                            h = _parent._subscribers[bpi.Instance];
                        } else {
                            continue;
                        }

                        // True when the handler has no setters left. The entry is then removed, so
                        // a later Apply creates a fresh handler.
                        if(h.Unbind(bpi)) {
                            _parent._subscribers.Remove(bpi.Instance);
                        }
                    }
                }
                _applied = false;
                // After this, Apply binds nothing until Add is called again.
                _bpis.Clear();
            }
        }

        [DebuggerDisplay("Instance = {_instance}, SettersCount = {_setters.Count}")]
        private class Handler {
            /// <summary>
            /// Property name maps to (setter maps to getter). Because the inner key is the setter
            /// delegate, binding the same pair twice keeps one entry.
            /// </summary>
            private Dictionary<string, Dictionary<Action<object>, Delegate>> _setters = new Dictionary<string, Dictionary<Action<object>, Delegate>>();
            private readonly Binder _parent;
            private readonly INotifyPropertyChanged _instance;
            private readonly object _lockObject = new object();

            public Handler(Binder parent, INotifyPropertyChanged instance) {
                _parent = parent;
                _instance = instance;
            }

            public bool Unbind(BindingPropertyInfo bpi) {
                lock(_lockObject) {
                    if(_setters.ContainsKey(bpi.PropertyName)) {
                        _setters[bpi.PropertyName].Remove(bpi.Setter);
                        if(_setters[bpi.PropertyName].Count == 0)
                            _setters.Remove(bpi.PropertyName);
                    }

                    if(_setters.Count == 0) {
                        // Detaches once the last setter is removed, matching the subscription made
                        // on the first Bind.
                        _instance.PropertyChanged -= _parent.Instance_PropertyChanged;
                        return true;
                    }
                }
                return false;
            }

            public void Bind(BindingPropertyInfo bpi) {
                lock(_lockObject) {
                    // Subscribes only when the first setter arrives, so the source calls back once
                    // per change however many bindings exist.
                    if(_setters.Count == 0) {
                        _instance.PropertyChanged += _parent.Instance_PropertyChanged;
                    }

                    if(!_setters.ContainsKey(bpi.PropertyName)) {
                        _setters[bpi.PropertyName] = new Dictionary<Action<object>, Delegate>();
                    }

                    _setters[bpi.PropertyName][bpi.Setter] = bpi.Getter;
                }
            }

            public void Execute(string propertyName) {
                lock(_lockObject) {
                    // A property name with no registered setters is ignored.
                    if(_setters.ContainsKey(propertyName)) {
                        foreach(var updater in _setters[propertyName]) {
                            // Each pair's getter or setter error is swallowed so that one failing
                            // pair does not stop the others.
                            try {
                                var val = updater.Value.DynamicInvoke();
                                updater.Key(val);
                            } catch {
                            }
                        }
                    }
                }
            }
        }
    }
}
