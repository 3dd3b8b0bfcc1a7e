/*
 * Attribute that ties a member to a string resource key and an optional description suffix.
 * GetString resolves the key through GardariaResources.Current, and GetDescription resolves key +
 * "_" + suffix; for example, key "Score" with suffix "Description" reads "Score_Description".
 */
using System;
using Gardaria.Commons.Utilities;

namespace Gardaria.WordHub.Common
{
    public class GardariaResourceAttribute : Attribute
    {
        private readonly string _resourceKey;
        private readonly string _descriptionSuffix;

        public GardariaResourceAttribute(string resourceKey) : this(resourceKey, null)
        {
        }

        /// <summary>
        /// Passes the fixed suffix "Description"; the flag's value is not consulted.
        /// </summary>
        public GardariaResourceAttribute(string resourceKey, bool hasDescription) : this(resourceKey, "Description")
        {
        }

        public GardariaResourceAttribute(string resourceKey, string descriptionSuffix)
        {
            _resourceKey = resourceKey;
            _descriptionSuffix = descriptionSuffix;
        }

        public string ResourceKey => _resourceKey;

        public string DescriptionSuffix => _descriptionSuffix;

        public string GetString()
        {
            return GardariaResources.Current?.GetString(ResourceKey);
        }

        public string GetDescription()
        {
            // Returns null when HasDescription is false, so a blank or whitespace suffix means
            // there is no description.
            return HasDescription() ? GardariaResources.Current?.GetString(ResourceKey + "_" + DescriptionSuffix) : null;
        }

        public bool HasDescription()
        {
            return !string.IsNullOrWhiteSpace(_descriptionSuffix);
        }
    }
}
