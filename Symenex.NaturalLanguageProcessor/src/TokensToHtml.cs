/*
 * Renders a token sequence as an HTML page: each token's HTML-encoded text is appended to a body
 * buffer, and title, CSS and body are then substituted into a page format string as arguments 0, 1
 * and 2. Both methods rebuild the source layout from non-null tokens. A change of LineNumber
 * between consecutive tokens emits a line break, a gap of more than one line emits a second break,
 * and a whitespace flag on either neighbour emits one space. ToHtml wraps each token in a format
 * that carries a popup of its properties. ToStyledHtml asks a caller delegate for an inline style
 * and groups consecutive tokens with the same style into one span.
 */
using Symenex.NaturalLanguageProcessor.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
  public class TokensToHtml
  {
    /// <summary>
    /// Null format and CSS arguments fall back to resource strings. tokenFormat receives {0} the
    /// row suffix, {1} and {2} the encoded text, and {3} the popup. tokenPopupFormat receives
    /// TextIndex, LineNumber, categories, NumericValue, SentenceNumber, Id and the tab description
    /// as {0} to {6}. The comment is appended without encoding.
    /// </summary>
    static public string ToHtml(IEnumerable<IToken> tokens, string title, string comment = null, string pageFormat = null, string css = null, string tokenFormat = null, string tokenPopupFormat = null)
    {
      pageFormat = pageFormat ?? Resources.ToHtmlPageFormat;
      css = css ?? Resources.ToHtmlCss;
      tokenFormat = tokenFormat ?? Resources.ToHtmlTokenFormat;
      tokenPopupFormat = tokenPopupFormat ?? Resources.ToHtmlPopupFormat;

      var bodyHtml = new StringBuilder();

      if (!string.IsNullOrEmpty(comment))
      {
        bodyHtml.Append(comment);
      }

      {
        IToken previousToken = null;
        // srow alternates the row suffix between "" and "2" and is reset to false after a line
        // break or a space. For tokens a, b, c joined on one line the suffixes are "", "2", "",
        // and a token after a space starts again with "".
        bool srow = false;

        foreach (var token in tokens)
        {
          if (token != null)
          {
            if (previousToken != null && previousToken.LineNumber != token.LineNumber)
            {
              srow = false;
              bodyHtml.Append("<br>" + Environment.NewLine);

              if (previousToken.LineNumber + 1 < token.LineNumber)
              {
                // The line where previous token existed may be blank. Account for that.
                bodyHtml.Append("<br>" + Environment.NewLine);
              }
            }

            if (token.HasWhiteSpaceBefore || (previousToken != null && previousToken.HasWhiteSpaceAfter))
            {
              srow = false;
              bodyHtml.Append(" ");
            }

            {
              string whitespaceText = "none";

              // Only the tab flags are described in the popup; plain spaces always report "none".
              if (token.HasTabBefore || token.HasTabAfter)
              {
                if (token.HasTabBefore)
                  whitespaceText = token.HasTabAfter ? "before and after" : "before";
                else
                  whitespaceText = "after";
              }

              var tokenPopup = string.Format(tokenPopupFormat, token.TextIndex, token.LineNumber, token.CategoriesCommaDelimited, token.NumericValue, token.SentenceNumber, token.Id, whitespaceText);
              var srowCss = (srow ? "2" : "");

              var encodedText = WebUtility.HtmlEncode(token.Text);
              bodyHtml.AppendFormat(tokenFormat, srowCss, encodedText, encodedText, tokenPopup);
              srow = !srow;
            }
          }

          // A null entry still becomes previousToken, so the next real token skips the line-break
          // and preceding-whitespace checks against earlier tokens.
          previousToken = token;
        }
      }

      return string.Format(pageFormat, title, css, bodyHtml);
    }

    /// <summary>
    /// The delegate sees the whole list, the current token and the style of the span currently
    /// open. Null keeps the current span state, an empty string closes any open span, and any other
    /// string opens a span with that style unless it equals the open one.
    /// </summary>
    public delegate string HtmlStyleDelegate(TokenLinkedList tokens, ISequentialToken token, string currentStyle);

    static public string ToStyledHtml(TokenLinkedList tokens, string title, HtmlStyleDelegate tokenStyle, string pageFormat = null, string css = null)
    {
      pageFormat = pageFormat ?? Resources.ToHtmlPageFormat;
      css = css ?? Resources.ToHtmlCss;

      var bodyHtml = new StringBuilder();

      {
        IToken previousToken = null;
        string openSpanTagStyle = null;

        foreach (ISequentialToken token in (SequentialTokenCollectionIterator)tokens)
        {
          if (token != null)
          {
            if (previousToken != null && previousToken.LineNumber != token.LineNumber)
            {
              // The open span is closed before the break so no span crosses lines. Because
              // openSpanTagStyle becomes null, a token on the new line that returns the same style
              // opens a fresh span.
              if (!string.IsNullOrEmpty(openSpanTagStyle))
              {
                openSpanTagStyle = null;
                bodyHtml.Append("</span>");
              }

              bodyHtml.Append("<br>" + Environment.NewLine);

              if (previousToken.LineNumber + 1 < token.LineNumber)
              {
                // The line where previous token existed may be blank. Account for that.
                bodyHtml.Append("<br>" + Environment.NewLine);
              }
            }

            {
              var style = (tokenStyle != null ? tokenStyle(tokens, token, openSpanTagStyle) : null);
              bool createSpanTag = false;

              // The space below is appended after the old span closes but before the new one
              // opens, so whitespace between differently styled runs sits outside both spans,
              // while whitespace inside a run stays within its span.
              if (style != null)
              {
                if (style != openSpanTagStyle)
                {
                  if (!string.IsNullOrEmpty(openSpanTagStyle))
                  {
                    bodyHtml.Append("</span>");
                  }

                  if (!string.IsNullOrEmpty(style))
                  {
                    createSpanTag = true;
                  }

                  openSpanTagStyle = style;
                }
              }

              if (token.HasWhiteSpaceBefore || (previousToken != null && previousToken.HasWhiteSpaceAfter))
              {
                bodyHtml.Append(" ");
              }

              if (createSpanTag)
              {
                bodyHtml.AppendFormat("<span style=\"{0}\">", style);
              }

              bodyHtml.Append(WebUtility.HtmlEncode(token.Text));
            }
          }

          previousToken = token;
        }
      }

      return string.Format(pageFormat, title, css, bodyHtml);
    }
  }
}
