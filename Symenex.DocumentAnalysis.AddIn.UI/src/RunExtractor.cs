using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	/// <summary>
	/// Pulls run elements out of a range's Flat OPC XML.
	/// </summary>
	public class RunExtractor {
		// The object that holds the document
		public XmlDocument XmlDocument { get; set; }

		// Extracts the runs from the word document
		private static List<string> ExtractOpenXmlRuns(string wordXml) {
			var parts = new List<string>();
			try {
				XElement doc = XElement.Parse(wordXml);
				XNamespace bodyNs = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
				XName body = bodyNs + "body";
				XName runName = bodyNs + "r";
				XName paragraphName = bodyNs + "p";
				parts.AddRange(
						from x in doc.Descendants(body).Descendants(paragraphName).Elements(runName)
						select x.ToString());
			}
			catch (Exception) {}
			return parts;
		}

		// Extracts the runs from the given range
		public static List<string> ExtractRuns(Range range) => ExtractOpenXmlRuns(range.WordOpenXML);
	}
}
