/*
 * Holds boolean filter defaults keyed by filter id and persists them under a caller-supplied
 * parent element as a FilterDefaults element with Filter children that carry id and value
 * attributes. Load replaces the whole map from XML, Save writes it back, and SetDefaultValue and
 * DefaultValue change and query it in between.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Information for the filter defaults persisted for one microtile type.
    /// </summary>
    public class FilterDefaults
    {
        private const string ElementFilterDefaults = "FilterDefaults";
        private const string ElementFilter = "Filter";
        private const string AttributeId = "id";
        private const string AttributeValue = "value";

        /// <summary>
        /// Never null; each copy path builds a new dictionary, so instances never share entries.
        /// </summary>
        private Dictionary<string, bool> _filterIdToValue = new Dictionary<string, bool>();

        public FilterDefaults()
        {
        }

        public FilterDefaults(FilterDefaults otherDefaults)
        {
            _filterIdToValue = new Dictionary<string, bool>(otherDefaults._filterIdToValue);
        }

        /// <summary>
        /// Copy definitions from another instance.
        /// </summary>
        public void CopyFrom(FilterDefaults otherDefaults)
        {
            // Replaces the map with an independent copy, so later edits to either instance stay
            // separate.
            _filterIdToValue = otherDefaults._filterIdToValue.ToDictionary(entry => entry.Key, entry => entry.Value);
        }

        public void Load(XElement parentElement)
        {
            // Cleared first, so a parent without a FilterDefaults element leaves the map empty.
            _filterIdToValue.Clear();

            var filterdefaultsElement = parentElement.Element(ElementFilterDefaults);
            if (filterdefaultsElement != null)
            {
                // Child element names are not checked. Any child with an id and a value that
                // parses as a boolean, case-insensitively such as 'True', is kept, and a repeated
                // id keeps its last value.
                foreach (var filterElement in filterdefaultsElement.Elements())
                {
                    var idAttribute = filterElement.Attribute(AttributeId);
                    var valueAttribute = filterElement.Attribute(AttributeValue);
                    if (idAttribute != null && valueAttribute != null)
                    {
                        bool value;
                        if (bool.TryParse(valueAttribute.Value, out value))
                        {
                            _filterIdToValue[idAttribute.Value] = value;
                        }
                    }
                }
            }
        }

        public void Save(XElement parent)
        {
            // Writes nothing when the map is empty, which Load reads back as an empty map.
            if (_filterIdToValue.Any())
            {
                var filterdefaultsElement = new XElement(ElementFilterDefaults);
                parent.Add(filterdefaultsElement);

                foreach (var entry in _filterIdToValue)
                {
                    // Boolean values are written as 'true' or 'false'.
                    var filterElement = new XElement(ElementFilter,
                                                     new XAttribute(AttributeId, entry.Key),
                                                     new XAttribute(AttributeValue, entry.Value));
                    filterdefaultsElement.Add(filterElement);
                }
            }
        }

        public void SetDefaultValue(string filterId, bool value)
        {
            _filterIdToValue[filterId] = value;
        }

        /// <summary>
        /// Returns false for an unknown id, with defaultValue set to false.
        /// </summary>
        public bool DefaultValue(string filterId, out bool defaultValue)
        {
            return _filterIdToValue.TryGetValue(filterId, out defaultValue);
        }
    }
}
