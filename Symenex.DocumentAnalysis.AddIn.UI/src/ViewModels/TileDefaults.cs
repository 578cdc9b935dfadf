/*
 * Holds a tile's default settings, which currently consist only of sort defaults. It supports
 * copying, in-place copying and XML load and save by delegating each to SortDefaults.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class TileDefaults
    {
        public SortDefaults SortDefaults { get; } = new SortDefaults();

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public TileDefaults()
        {
            // no-op
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public TileDefaults(TileDefaults otherDefaults)
        {
            // The copy constructor builds a separate SortDefaults from the other instance.
            // CopyFrom, by contrast, keeps this instance's existing SortDefaults object and copies
            // values into it.
            SortDefaults = new SortDefaults(otherDefaults.SortDefaults);
        }

        public void CopyFrom(TileDefaults otherDefaults)
        {
            SortDefaults.CopyFrom(otherDefaults.SortDefaults);
        }

        public void Load(XElement parent)
        {
            SortDefaults.Load(parent);
        }

        public void Save(XElement parent)
        {
            SortDefaults.Save(parent);
        }
    }
}
