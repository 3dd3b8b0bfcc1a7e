using System;
using System.Linq.Expressions;

namespace Gardaria.CommonShared
{
    /// <summary>
    /// Disposing a binding is expected to release what Unbind releases.
    /// </summary>
    public interface IBinding : IDisposable
    {
        /// <summary>
        /// Applies the defined bindings (once)
        /// </summary>
        void Apply();

        /// <summary>
        /// Un-binds all registered bindings
        /// </summary>
        void Unbind();
    }

    /// <summary>
    /// T is the class that owns the bound properties; Add can be chained.
    /// </summary>
    public interface IBinding<T> : IBinding
        where T : class
    {
        /// <summary>
        /// Register binding between given properties
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="propertyFor">Expression that help determines the target property</param>
        /// <param name="propertyTo">Expression that help determines the property for binding</param>
        /// <returns>The current 'controller' to allow fluent syntax</returns>
        IBinding<T> Add<TProperty>(Expression<Func<TProperty>> propertyFor, Expression<Func<TProperty>> propertyTo);
    }
}
