/*
 * Keeps per-tile defaults, keyed by tile id, plus one shared FilterDefaults, and converts them to
 * and from an XML string. Save writes a TileSettings root holding the filter defaults and a
 * TileDefaults element of Tile children, and Load reads that same shape back. GetTileDefaults
 * creates entries on first use, and CopyFrom updates entries in place, so objects handed out
 * earlier see the new values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	/// <summary>
	/// Save and retrieve the default filtering and sorting of a Tile.
	/// </summary>
	public class TileSettings
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TileSettings()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="otherSettings"></param>
		public TileSettings(TileSettings otherSettings)
		{
			// Each entry gets a new TileDefaults built from the source's entry, so the two
			// settings objects do not share TileDefaults instances.
			_tileToTileDefaults = otherSettings._tileToTileDefaults.ToDictionary(entry => entry.Key, entry => new TileDefaults(entry.Value));
			_filterDefaults = new FilterDefaults(otherSettings.FilterDefaults);
		}

		/// <summary>
		/// Copy from
		/// </summary>
		/// <param name="otherSettings"></param>
		public void CopyFrom(TileSettings otherSettings)
		{
			// Keys are never removed here; each existing entry is overwritten in place rather than
			// replaced.
			foreach (var tileDefaults in _tileToTileDefaults)
			{
				TileDefaults other;
				if (otherSettings._tileToTileDefaults.TryGetValue(tileDefaults.Key, out other))
				{
					tileDefaults.Value.CopyFrom(other);
				}
				else
				{
					// A tile missing from the other settings is reset to a fresh TileDefaults
					// instead of keeping its old values.
					tileDefaults.Value.CopyFrom(new TileDefaults());
				}
			}

			// Adds copies of tiles that only the other settings have.
			foreach (var kvp in otherSettings._tileToTileDefaults)
			{
				if (!_tileToTileDefaults.ContainsKey(kvp.Key))
				{
					_tileToTileDefaults[kvp.Key] = new TileDefaults(kvp.Value);
				}
			}

			FilterDefaults.CopyFrom(otherSettings.FilterDefaults);
		}

		private const string ElementTileSettings = "TileSettings";
		private const string ElementTileDefaults = "TileDefaults";
		private const string ElementTile = "Tile";

		private const string AttributeVersion = "version";
		private const string AttributeId = "id";

		private Dictionary<string, TileDefaults> _tileToTileDefaults = new Dictionary<string, TileDefaults>();
		private readonly FilterDefaults _filterDefaults = new FilterDefaults();

		/// <summary>
		/// Get serialized settings
		/// </summary>
		/// <returns></returns>
		public string Save()
		{
			string outValue = string.Empty;

			var xDoc = new XDocument();
			// The version attribute alone does not count as content; only child elements do.
			var root = new XElement(ElementTileSettings, new XAttribute(AttributeVersion, 1));
			xDoc.Add(root);

			FilterDefaults.Save(root);

			if (_tileToTileDefaults.Any())
			{
				var tileDefaults = new XElement(ElementTileDefaults);

				foreach (var pair in _tileToTileDefaults)
				{
					var element = new XElement(ElementTile, new XAttribute(AttributeId, pair.Key));
					pair.Value.Save(element);
					// Tiles whose defaults write nothing are left out, and an empty TileDefaults
					// element is not added.
					if (element.HasElements)
					{
						tileDefaults.Add(element);
					}
				}

				if (tileDefaults.HasElements)
				{
					root.Add(tileDefaults);
				}
			}

			// With no filter or tile content the result is the empty string, which Load treats as
			// nothing to read.
			if (root.HasElements)
			{
				outValue = xDoc.ToString();
			}
			return outValue;
		}

		/// <summary>
		/// Load
		/// </summary>
		/// <param name="xml"></param>
		public void Load(string xml)
		{

			// Load only adds or overwrites entries; tiles not in the XML keep their current
			// defaults.
			if (!string.IsNullOrEmpty(xml))
			{
				var xDoc = XDocument.Parse(xml);
				var root = xDoc.Root;
				if (root != null)
				{
					FilterDefaults.Load(root);

					root = root.Element(ElementTileDefaults);
					if (root != null)
					{

						// Every child with an id attribute is read whatever its element name; a
						// repeated id keeps the last one.
						foreach (var element in root.Elements())
						{
							var id = element.Attribute(AttributeId)?.Value;
							if (id != null)
							{
								var tileDefaults = new TileDefaults();
								tileDefaults.Load(element);

								_tileToTileDefaults[id] = tileDefaults;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The filter defaults
		/// </summary>
		public FilterDefaults FilterDefaults
		{
			get { return _filterDefaults; }
		}

		/// <summary>
		/// Get the default settings for the given tile
		/// </summary>
		/// <param name="tileId"></param>
		/// <returns></returns>
		public TileDefaults GetTileDefaults(string tileId)
		{
			TileDefaults tileDefaults;
			// The new entry is stored, so later calls return the same object and Save includes it.
			if (!_tileToTileDefaults.TryGetValue(tileId, out tileDefaults))
			{
				tileDefaults = new TileDefaults();
				_tileToTileDefaults[tileId] = tileDefaults;
			}

			return tileDefaults;
		}
	}
}
