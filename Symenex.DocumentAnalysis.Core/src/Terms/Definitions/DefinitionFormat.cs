/*
 * Describes how a definition is marked in text: surrounding delimiters, font style and underline
 * style. It offers a compact delimiter string and a test for formats that rely on styling alone.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.DocumentAnalysis.Core.Common;
  using System.Text;

  internal class DefinitionFormat
	{
		public DefinitionFormat(MatcherDelimiters delimiters, EFontStyle fontStyle, EFontUnderlineStyle fontUnderlineStyle)
		{
			Delimiters = delimiters;
      FontStyle = fontStyle;
      FontUnderlineStyle = fontUnderlineStyle;
		}

		public MatcherDelimiters Delimiters { get; private set; }

		public EFontStyle FontStyle { get; private set; }

		public EFontUnderlineStyle FontUnderlineStyle { get; private set; }

		/// <summary>
		/// Lists each single-character preceding and following delimiter, then every requested
		/// capitalization entry, each followed by '|'. Longer delimiters are skipped, so {"(",
		/// "&lt;&lt;"} gives "(|". Unlike IsSolelyBasedOnFormatting, this assumes Delimiters and
		/// its three sets are non-null.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();

			foreach (var d in Delimiters.PrecedingDelimiters)
			{
				if (d.Length == 1)
				{
					sb.Append(d);
          sb.Append('|');
				}
			}

			foreach (var d in Delimiters.FollowingDelimiters)
			{
				if (d.Length == 1)
				{
					sb.Append(d);
          sb.Append('|');
				}
			}

			foreach (var d in Delimiters.RequestedCapitalization)
			{
				sb.Append(d);
        sb.Append('|');
			}

			return sb.ToString();
		}

    /// <summary>
    /// True only when Delimiters exists, both delimiter sets are null or empty, and the format asks
    /// for bold, italic or any underline. Regular alone does not count.
    /// </summary>
    public bool IsSolelyBasedOnFormatting()
    {
      if (Delimiters != null)
      {
        if ((Delimiters.PrecedingDelimiters == null || Delimiters.PrecedingDelimiters.Count == 0) &&
            (Delimiters.FollowingDelimiters == null || Delimiters.FollowingDelimiters.Count == 0))
        {
          if ((FontStyle & EFontStyle.Bold) == EFontStyle.Bold ||
              (FontStyle & EFontStyle.Italic) == EFontStyle.Italic)
            return true;

          if (FontUnderlineStyle != EFontUnderlineStyle.None)
            return true;
        }
      }
      return false;
    }
  }
}
