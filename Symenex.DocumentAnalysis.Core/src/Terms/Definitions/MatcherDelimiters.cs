/*
 * Holds the delimiter sets, requested capitalization and font settings used to match a definition,
 * and builds '|'-joined keys from them. Each part string and both full keys are computed on first
 * use and cached. Sets or styles changed after the first ToString call are not reflected in the
 * keys.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using System.Collections.Generic;
	using System.Linq;
	using System.Text;
  using Symenex.DocumentAnalysis.Core.Common;

  internal class MatcherDelimiters
	{
		public HashSet<string> PrecedingDelimiters { get; set; }
		public HashSet<string> FollowingDelimiters { get; set; }
		public HashSet<string> RequestedCapitalization { get; set; }
    public EFontStyle FontStyle { get; set; }
    public EFontUnderlineStyle FontUnderlineStyle { get; set; }

    /// <summary>
    /// These cached part strings are filled by SetStrings; null means not yet computed.
    /// </summary>
    private string StringPrecedingDelimiters { get; set; }
		private string StringFollowingDelimiters { get; set; }
		private string StringCapitalizationDelimiters { get; set; }
    private string StringFontStyle { get; set; }
    private string StringFontUnderlineStyle { get; set; }
    private string StringAll { get; set; }
		private string StringNoCapitalization { get; set; }

		public override string ToString()
		{
			return GetToStringAll();
		}

		public string ToStringNoCapitalization()
		{
			return GetToStringNoCapitalization();
		}

		/// <summary>
		/// Joins preceding, following, font style and underline parts. A separator is added only
		/// once the builder has content, so leading empty parts collapse. For example, Preceding
		/// {"b","a"}, empty Following, Bold, None gives "a|b||Bold|None".
		/// </summary>
		private string GetToStringNoCapitalization()
		{
			// An empty cached key is treated as missing and rebuilt.
			if (!string.IsNullOrEmpty(StringNoCapitalization))
			{
				return StringNoCapitalization;
			}

			SetStrings();

			var sb = new StringBuilder();

			sb.Append(StringPrecedingDelimiters);
			if (sb.Length != 0)
			{
				sb.Append('|');
			}

			sb.Append(StringFollowingDelimiters);
      if (sb.Length != 0)
      {
        sb.Append('|');
      }

      sb.Append(StringFontStyle);
      if (sb.Length != 0)
      {
        sb.Append('|');
      }

      sb.Append(StringFontUnderlineStyle);

			StringNoCapitalization = sb.ToString();

			return StringNoCapitalization;
		}

		/// <summary>
		/// Appends the capitalization part to the no-capitalization key, so the full key always
		/// starts with that key.
		/// </summary>
		private string GetToStringAll()
		{
			if (!string.IsNullOrEmpty(StringAll))
			{
				return StringAll;
			}

			SetStrings();

			var sb = new StringBuilder();

			sb.Append(GetToStringNoCapitalization());

			if (sb.Length != 0)
			{
				sb.Append('|');
			}

			sb.Append(StringCapitalizationDelimiters);

			StringAll = sb.ToString();

			return StringAll;
		}

		/// <summary>
		/// Computes only the parts still null, so each part is derived once.
		/// </summary>
		private void SetStrings()
		{
			if (StringPrecedingDelimiters == null)
				StringPrecedingDelimiters = GetDelimiterString(PrecedingDelimiters);

			if (StringFollowingDelimiters == null)
				StringFollowingDelimiters = GetDelimiterString(FollowingDelimiters);

			if (StringCapitalizationDelimiters == null)
				StringCapitalizationDelimiters = GetDelimiterString(RequestedCapitalization);

      if (StringFontStyle == null)
        StringFontStyle = FontStyle.ToString();

      if(StringFontUnderlineStyle == null)
        StringFontUnderlineStyle = FontUnderlineStyle.ToString();
    }

		/// <summary>
		/// Sorting makes the output independent of set enumeration order. A null set yields an
		/// empty string.
		/// </summary>
		private static string GetDelimiterString(HashSet<string> strings)
		{
			var values = strings == null ? new List<string>() : strings.ToList();
			values.Sort();

			StringBuilder sb = new StringBuilder();
			ListToDelimited(values, sb);

			return sb.ToString();
		}

		private static void ListToDelimited(List<string> listStrings, StringBuilder sb)
		{
			foreach (var s in listStrings)
			{
				if (sb.Length != 0)
				{
					sb.Append('|');
				}

				sb.Append(s);
			}
		}
	}
}
