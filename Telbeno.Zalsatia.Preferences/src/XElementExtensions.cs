using System.Xml.Linq;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// XElement helpers for the preference view models.
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// True when both elements have the same name, attributes and content (a saved copy of a
        /// config element matches the config element it was copied from).
        /// </summary>
        public static bool CompareXElement(this XElement element, XElement other)
        {
            return XNode.DeepEquals(element, other);
        }
    }
}
