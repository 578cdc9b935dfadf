using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	/// <summary>
	/// The risk sort defaults
	/// </summary>
	public class SortDefaults
	{
		/// <summary>
		/// The constructor
		/// </summary>
		public SortDefaults()
		{
		}

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="otherSortDefaults"></param>
		public SortDefaults(SortDefaults otherSortDefaults)
		{
			CopyFrom(otherSortDefaults);
		}

		/// <summary>
		/// Copy from
		/// </summary>
		/// <param name="otherSortDefaults"></param>
		public void CopyFrom(SortDefaults otherSortDefaults)
		{
			// Only the nullable flag is copied; null means no default is set.
			_alwaysSortRisksFirst = otherSortDefaults.AlwaysSortRisksFirst;
		}

		private bool? _alwaysSortRisksFirst;

		/// <summary>
		/// Always sort risks first
		/// </summary>
		public bool? AlwaysSortRisksFirst
		{
			get { return _alwaysSortRisksFirst; }
			set { _alwaysSortRisksFirst = value; }
		}

		private const string ElementSortDefaults = "SortDefaults";
		private const string ElementAlwaysSortRisksFirst = "AlwaysSortRisksFirst";
		private const string AttributeValue = "value";

		/// <summary>
		/// Load 
		/// </summary>
		/// <param name="parentElement"></param>
		public void Load(XElement parentElement)
		{
			// Reset first so a missing element or unparsable value leaves the default unset
			// instead of the previous value.
			_alwaysSortRisksFirst = null;

			var node = parentElement.Element(ElementSortDefaults);
			if(node != null)
			{
				var sortElement = node.Element(ElementAlwaysSortRisksFirst);
				if (sortElement != null)
				{
					var attr = sortElement.Attribute(AttributeValue);
					bool value;
					// Invalid text such as "yes" is ignored and leaves the value null.
					if(attr != null && bool.TryParse(attr.Value, out value))
					{
						_alwaysSortRisksFirst = value;
					}
				}
			}
		}

		/// <summary>
		/// Save
		/// </summary>
		/// <param name="parent"></param>
		public void Save(XElement parent)
		{
			var node = new XElement(ElementSortDefaults);

			// A null flag writes nothing, which Load reads back as null.
			if(_alwaysSortRisksFirst != null)
			{
				node.Add(new XElement(ElementAlwaysSortRisksFirst, new XAttribute(AttributeValue, _alwaysSortRisksFirst)));
			}

			// An empty SortDefaults element is omitted, so an all-unset object adds nothing to
			// parent.
			if(node.HasElements)
			{
				parent.Add(node);
			}
		}
	}
}
