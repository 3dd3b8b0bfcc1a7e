using System;
// ReSharper disable InheritdocConsiderUsage

namespace Gardaria.WordHub.Annotations
{
    /// <summary>
    /// Used for specifying known Layout file path for Master property
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute only; the format argument is not stored.
        /// </summary>
        public AspMvcMasterLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Used for specifying known PartialView file path format (all locations region)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Used for specifying known View file path format (all locations region)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        public AspMvcViewLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass action name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcActionAttribute : Attribute
    {
        /// <summary>
        /// Without an argument AnonymousProperty stays null despite its NotNull mark.
        /// </summary>
        public AspMvcActionAttribute()
        {
        }

        public AspMvcActionAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass area name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcAreaAttribute : PathReferenceAttribute
    {
        /// <summary>
        /// Without an argument AnonymousProperty stays null.
        /// </summary>
        public AspMvcAreaAttribute()
        {
        }

        public AspMvcAreaAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass controller name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcControllerAttribute : Attribute
    {
        /// <summary>
        /// Without an argument AnonymousProperty stays null.
        /// </summary>
        public AspMvcControllerAttribute()
        {
        }

        public AspMvcControllerAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass master name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute
    {
        public AspMvcMasterAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass model type name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute
    {
        public AspMvcModelTypeAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass partial view name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
    {
        public AspMvcPartialViewAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows disabling inspections for MVC views within a class or a method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute
    {
        public AspMvcSupressViewErrorAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass display template name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute
    {
        public AspMvcDisplayTemplateAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass editor template name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute
    {
        public AspMvcEditorTemplateAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass template name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute
    {
        public AspMvcTemplateAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows to pass view name as string constant (useful for T4 templates)
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute
    {
        public AspMvcViewAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AspMvcActionSelectorAttribute : Attribute
    {
        public AspMvcActionSelectorAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class HtmlElementAttributesAttribute : Attribute
    {
        /// <summary>
        /// Without an argument Name stays null.
        /// </summary>
        public HtmlElementAttributesAttribute()
        {
        }

        public HtmlElementAttributesAttribute([NotNull] string name)
        {
            Name = name;
        }

        [NotNull]
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class HtmlAttributeValueAttribute : Attribute
    {
        public HtmlAttributeValueAttribute([NotNull] string name)
        {
            Name = name;
        }

        [NotNull]
        public string Name { get; private set; }
    }

    /// <summary>
    /// Razor attribute. Indicates that view spot is rendered via "RenderSection" method call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}
