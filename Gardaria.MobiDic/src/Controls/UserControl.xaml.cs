/*
 * Provides a Frame with zero padding whose subclasses can look up their own fields by name through
 * reflection. Each found value is cached, so later lookups skip reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Gardaria.MobiDic.Controls
{
    public class UserControl : global::Xamarin.Forms.Frame
    {
        private Dictionary<string, object> cache = new Dictionary<string, object>();

        public UserControl()
        {
            Padding = new Xamarin.Forms.Thickness(0,0,0,0);
        }

        /// <summary>
        /// A missing name throws NullReferenceException. The cached value is the field's value at
        /// first lookup, so later reassignment of that field goes unseen.
        /// </summary>
        protected T FindByViewPrivate<T>(string name)
        {
            if (cache.ContainsKey(name))
            {
                return (T) cache[name];
            }

            var field = GetType().GetRuntimeFields().FirstOrDefault(f => f.Name == name);

            if (field == null)
            {
                throw new NullReferenceException(string.Format("Field {0} not found.", name));
            }

            var control = (T) field.GetValue(this);
            cache.Add(name, control);

            return control;
        }
    }
}
