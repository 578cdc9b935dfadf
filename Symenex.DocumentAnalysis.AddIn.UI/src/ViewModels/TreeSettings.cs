/*
 * Holds the tree dashboard's optional filter and sort choices and converts them to and from a
 * small XML string. Save writes a versioned root with one child element for each value that is
 * set. Load reads those elements back, leaving a property unchanged when its element or attribute
 * is missing or its text does not parse as the enum.
 */
using System;
using System.Xml.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	public class TreeSettings
	{
		private const string ElementTileSettings = "TileSettings";
		private const string AttributeVersion = "version";
		private const string ElementFilter = "Filter";
		private const string ElementSortOrder = "Sort";
		private const string AttributeValue = "value";

		public TreeSettings()
		{
		}

		/// <summary>
		/// CopyFrom dereferences otherSettings, so passing null throws NullReferenceException.
		/// </summary>
		public TreeSettings(TreeSettings otherSettings)
		{
			CopyFrom(otherSettings);
		}

		public TreeFilter? TreeFilter { get; set; }

		public TreeItemSortType? TreeItemSortType { get; set; }

		public void CopyFrom(TreeSettings otherSettings)
		{
			TreeFilter = otherSettings.TreeFilter;
			TreeItemSortType = otherSettings.TreeItemSortType;
		}

		public string Save()
		{
			string settings = string.Empty;
			var document = new XDocument();
			var rootElement = new XElement(ElementTileSettings, new XAttribute(AttributeVersion, 1));
			document.Add(rootElement);

			if (TreeFilter != null)
			{
				// The attribute holds the enum's name text, which Enum.TryParse in Load turns back
				// into the value.
				rootElement.Add(new XElement(ElementFilter, new XAttribute(AttributeValue, TreeFilter)));
			}

			if (TreeItemSortType != null)
			{
				rootElement.Add(new XElement(ElementSortOrder, new XAttribute(AttributeValue, TreeItemSortType)));
			}

			// With both values null the root has no children and Save returns an empty string,
			// which Load treats as "nothing to load".
			if (rootElement.HasElements)
			{
				settings = document.ToString();
			}

			return settings;
		}

		public void Load(string xml)
		{
			if (!string.IsNullOrEmpty(xml))
			{
				// Malformed XML makes XDocument.Parse throw. The root's name and version attribute
				// are not checked.
				XElement rootElement = XDocument.Parse(xml).Root;
				if (rootElement != null)
				{
					var filter = rootElement.Element(ElementFilter);
					if (filter != null)
					{
						var filterAttribute = filter.Attribute(AttributeValue);
						if (filterAttribute != null && Enum.TryParse(filterAttribute.Value, out TreeFilter filterType))
						{
							TreeFilter = filterType;
						}
					}

					var sort = rootElement.Element(ElementSortOrder);
					if (sort != null)
					{
						var sortAttribute = sort.Attribute(AttributeValue);
						if (sortAttribute != null && Enum.TryParse(sortAttribute.Value, out TreeItemSortType sortType))
						{
							TreeItemSortType = sortType;
						}
					}
				}
			}
		}
	}
}
