/*
 * Looks up strings in a ResourceManager, using the assembly's Resources.ResourceManager when none
 * is given; the prefixed overload builds a "prefix_name" key and falls back to the bare name.
 */
using System;
using System.Resources;
using Symenex.DocumentAnalysis.Core.Common.Properties;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    public static class ResourceHelper
    {
        private static string GetResource( string prefix, string resourceName, ResourceManager resourceManager = null)
        {
            return GetResource($"{prefix}_{resourceName}", resourceManager) ?? resourceName;
        }

        public static string GetResourceValue (string value, ResourceManager resourceManager = null)
        {
            return GetResource(value, resourceManager);
        }

        /// <summary>
        /// Returns null for a null key or a missing resource, since GetString returns null then; if
        /// the lookup throws, resource still holds the key, which is returned.
        /// </summary>
        private static string GetResource(string resourceKey, ResourceManager resourceManager)
        {

            string resource = resourceKey;
            if (resourceKey != null)
            {
                try
                {
                    if (resourceManager != null)
                    {
                        resource = resourceManager.GetString(resourceKey);
                    }
                    else
                    {
                        resourceManager = Resources.ResourceManager;
                        resource = resourceManager.GetString(resourceKey);
                    }
                }
                catch (Exception)
                {
                    // Do nothing
                }

            }

            return resource;
        }
    }
}
