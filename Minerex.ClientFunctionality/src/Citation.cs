using System.Collections.Generic;
using System.Text.RegularExpressions;
using Minerex.Common.Utilities;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
	/// <summary>The state Check Quotes shows for a cite.</summary>
	public enum ColorEnum
	{
		NOT_COLORED,
		COLORED_RED
	}

	/// <summary>
	/// A cite a quotation is checked against: its bookmark, the cite data stored for it in the
	/// document (null when the bookmark has none), and the page the quote should be on.
	/// </summary>
	public class Citation
	{
		private static readonly Regex PinPage = new Regex(@"(\d+)(?:\s*\([^()]*\))?\s*\.?\s*$");

		public readonly string CiteID;
		public readonly Range citeRange;
		public readonly string originalCite;
		public readonly string xlink;
		public readonly int expectedPage;
		public readonly List<string> suggestedCites = new List<string>();
		public ColorEnum status;
		private readonly string _fullCite;

		public Citation(string bookmarkName, string citeData, string notUsed, Range range)
		{
			CiteID = bookmarkName;
			citeRange = range;
			Dictionary<string, string> data = new ManagedCiteWorker().decomposeCitrusCite(citeData, false);
			string value;
			_fullCite = data.TryGetValue("full_string", out value) || data.TryGetValue("current_string", out value) ? value : range.Text;
			originalCite = data.TryGetValue("original_string", out value) ? value : _fullCite;
			// The cited document is found through the stored cite; a bookmark without cite data has no link.
			xlink = citeData == null ? null : data.TryGetValue("xlink", out value) ? value : _fullCite;
			// The pin cite (the last page number of the cite) is where the quote should be; -1 when there is none.
			Match pin = PinPage.Match(_fullCite ?? string.Empty);
			expectedPage = pin.Success ? int.Parse(pin.Groups[1].Value) : -1;
		}

		public string getFullCite()
		{
			return _fullCite;
		}

		public void setStatus(ColorEnum color)
		{
			status = color;
		}

		public void addASuggestedCitation(string cite)
		{
			if (!suggestedCites.Contains(cite))
				suggestedCites.Add(cite);
		}
	}
}
