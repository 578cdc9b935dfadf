/*
 * Converts text runs in both directions between WordprocessingML run fragments and WPF flow
 * content. ConvertWordMLRunsToFlowDoc wraps each fragment in a root element, parses it, and turns
 * every w:r into WPF Runs inside one Paragraph per fragment; ToWPFStyle builds each run's Style
 * from its run properties. ConvertFlowDocToWordMlRuns goes the other way: it trims the edge runs,
 * then emits w:sym runs for symbol fonts or w:t runs otherwise, with GetRunProperties supplying
 * w:rPr. Characters listed in RichTextHelpers.Constants.NonBreakingSymbols are shown through their
 * mapped visible characters in the non-breaking symbols font, and mapped back to the originals on
 * output. WordRun only holds a run's text, font and effects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ValueConverters;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using XmlHelper = Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities.XmlHelper;
using Style = System.Windows.Style;


namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
	public static class WordProcessor
	{

		#region Fields

		#region XML Namespaces

		/// <summary>
		/// Declared on the wrapper root by rootTemplate, so fragments that use the wx prefix
		/// without declaring it still parse.
		/// </summary>
		static readonly XNamespace wx = "http://schemas.microsoft.com/office/word/2003/auxHint";
		static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		static readonly XNamespace rels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		static readonly XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
		static readonly XNamespace wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";

		#endregion

		#region Element local names

		/// <summary>
		/// Used to name the wrapper element and to find it again after parsing;
		/// ConvertFlowDocToWordMlRuns also strips a literal "&lt;/root&gt;", so the two must stay
		/// in step.
		/// </summary>
		static readonly string localName_root = "root";
		static readonly string localName_t = "t";
		static readonly string localName_sym = "sym";
		static readonly string localName_noBreakHyphen = "noBreakHyphen";
		static readonly string localName_char = "char";
		static readonly string localName_font = "font";
		static readonly string localName_cs = "cs";
		static readonly string localName_vertAlign = "vertAlign";

		#endregion

		#region XML Element names

		static readonly XName w_r = w + "r";
		static readonly XName w_ins = w + "ins";
		static readonly XName w_link = w + "hyperlink";
		static readonly XName w_pPr = w + "pPr";
		static readonly XName w_p = w + "p";
		static readonly XName w_pStyle = w + "pStyle";
		static readonly XName w_body = w + "body";
		static readonly XName w_style = w + "style";
		static readonly XName w_type = w + "type";
		static readonly XName w_default = w + "default";
		static readonly XName w_styleId = w + "styleId";
		static readonly XName w_val = w + "val";
		static readonly XName w_rPr = w + "rPr";
		static readonly XName w_rStyle = w + "rStyle";
		static readonly XName w_drawing = w + "drawing";
		static readonly XName w_t = w + localName_t;
		static readonly XName w_br = w + "br";
		static readonly XName w_name = w + "name";
		static readonly XName w_ilvl = w + "ilvl";
		static readonly XName w_numId = w + "numId";
		static readonly XName w_numPr = w + "numPr";
		static readonly XName w_tr = w + "tr";
		static readonly XName w_tc = w + "tc";
		static readonly XName w_tbl = w + "tbl";
		static readonly XName w_sym = w + localName_sym;
		static readonly XName w_rFonts = w + "rFonts";
		static readonly XName w_font = w + localName_font;
		static readonly XName w_char = w + localName_char;
		static readonly XName w_vertAlign = w + localName_vertAlign;

		static readonly XName rels_id = rels + "id";
		static readonly XName rels_embed = rels + "embed";

		static readonly XName a_blip = a + "blip";

		static readonly XName wp_extent = wp + "extent";

		static readonly XName w_bold = w + "b";
		static readonly XName w_italic = w + "i";
		static readonly XName w_underline = w + "u";
		static readonly XName w_color = w + "color";
		static readonly XName w_highlight = w + "highlight";

		#endregion

		#region Base lines

		private const string BaseLineSubscript = "subscript";
		private const string BaseLineSuperscript = "superscript";

		#endregion

		/// <summary>
		/// Only this underline value is mapped in either direction; other w:u values produce no
		/// underline setter.
		/// </summary>
		static string SingleUnderline = "single";

		#region Templates

		/// <summary>
		/// {0} is the root name, {1} the w namespace, {2} the wx namespace, {3} the fragment.
		/// Wrapping gives the fragment a single parent and supplies the w and wx prefix
		/// declarations, so a fragment made of several bare w:r elements loads as one document.
		/// </summary>
		static readonly string rootTemplate = @"<{0} xmlns:w=""{1}"" xmlns:wx=""{2}"">{3}</{0}>";

		#endregion

		#endregion

		/// <summary>
		/// Returns the character unchanged unless it is flagged. A flagged character is looked up
		/// by key, and the caller only flags characters it has found among the keys.
		/// </summary>
		private static string GetTextWithVisibleNonBreakingSymbols(char text, bool isNonBreakingSymbol)
		{
			if (!isNonBreakingSymbol)
				return text.ToString();
			return RichTextHelpers.Constants.NonBreakingSymbols[text].ToString();
		}

		/// <summary>
		/// Every input string adds exactly one Paragraph, even one with no runs or no root. The
		/// output of ConvertFlowDocToWordMlRuns is a string of bare w:r elements and can be passed
		/// back in here.
		/// </summary>
		public static FlowDocument ConvertWordMLRunsToFlowDoc(IEnumerable<string> strWordMLs)
		{
			var flow = new FlowDocument();
			foreach (var strWordML in strWordMLs)
			{
				// Characters that are not allowed in XML are handled before parsing, because
				// XDocument.Load would otherwise throw on them.
				var wordML = XmlHelper.ProcessInvalidXmlCharacters(strWordML);
				using (var stream = string.Format(rootTemplate, localName_root, w, wx, wordML).ToStream())
				{
					using (var reader = new StreamReader(stream))
					{
						XDocument doc = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
						var para = new Paragraph();
						var root = doc.Element(localName_root);
						if (root != null)
						{
							// Elements are matched by local name only, so w:r elements at any
							// depth count, for example inside w:ins or w:hyperlink. pText gathers
							// each run's t, sym and noBreakHyphen descendants in document order.
							var runs =
								from e in root.Descendants()
								where e.Name.LocalName == w_r.LocalName
								let run = e
								let props = run.Elements().FirstOrDefault(r => r.Name.LocalName == w_rPr.LocalName)
								let runStyle = run.Elements().Where(rs => rs.Name.LocalName == w_rPr.LocalName)
									.Elements().FirstOrDefault(st => st.Name.LocalName == w_rStyle.LocalName)
								select new
								{
									run = run,
									style = run.Name.LocalName,
									styleId = runStyle == null ? string.Empty : runStyle.Attributes().FirstOrDefault(at => at.Name.LocalName == w_val.LocalName) == null ? string.Empty : runStyle.Attributes().FirstOrDefault(at => at.Name.LocalName == w_val.LocalName).Value,
									pAttrs = props,
									pText =
										from i in run.Descendants()
										where i.Name.LocalName == localName_t ||
										      i.Name.LocalName == localName_sym ||
										      i.Name.LocalName == localName_noBreakHyphen
										select i
								};

							foreach (var nonBreakingSymbols in runs)
							{
								var mRun = new Run();
								// pAttrs is null for a run with no rPr; ToWPFStyle then returns an
								// empty Style.
								var style = nonBreakingSymbols.pAttrs.ToWPFStyle();
								mRun.Style = style;
								foreach (var el in nonBreakingSymbols.pText)
								{
									if (el.Name.LocalName == localName_t)
									{
										var strText = "";
										var lastCharIsSymbol = false;
										// Splits the text into alternating plain and symbol
										// segments. When the kind changes, the text collected so
										// far is flushed with the previous kind's font. Example
										// for "a¤b", where ¤ is a key: 'a' collects "a"; at ¤ the
										// plain run "a" is flushed and collecting starts with ¤'s
										// mapped value; at 'b' that value is flushed in the
										// symbols font; the trailing "b" is flushed after the
										// loop.
										for (var i = 0; i < el.Value.Length; i++)
										{
											// The key check scans every pair in the map for each
											// character.
											var currentCharIsSymbol = RichTextHelpers.Constants.NonBreakingSymbols.Any(x => x.Key == el.Value[i]);
											if (currentCharIsSymbol != lastCharIsSymbol)
											{
												var run = currentCharIsSymbol
													? new Run(strText) {Style = style}
													: new Run(strText) {FontFamily = new FontFamily(RichTextHelpers.NonBreakingSymbolsFont), Style = style};
												para.Inlines.Add(run);
												strText = GetTextWithVisibleNonBreakingSymbols(el.Value[i], currentCharIsSymbol);
												lastCharIsSymbol = !lastCharIsSymbol;
											}
											else
												strText += GetTextWithVisibleNonBreakingSymbols(el.Value[i], currentCharIsSymbol);
										}

										// Flushes the last segment, choosing its font from the
										// kind of character that was collected last.
										if (!string.IsNullOrEmpty(strText))
										{
											var run = !lastCharIsSymbol
												? new Run(strText) {Style = style}
												: new Run(strText) {FontFamily = new FontFamily(RichTextHelpers.NonBreakingSymbolsFont), Style = style};
											para.Inlines.Add(run);
										}
									}
									else if (el.Name.LocalName == localName_sym)
									{
										// When a font attribute is present, the style is based on
										// the run's style with that font added. Without one,
										// aStyle stays empty and does not inherit the run's
										// formatting.
										var strText = "";
										var fontConverter = new FontFamilyConverter();
										var rRun = new Run();
										var aStyle = new Style();
										var fontAttr =
											el.Attributes().FirstOrDefault(i => i.Name.LocalName == localName_font);
										var charAttr =
											el.Attributes().FirstOrDefault(i => i.Name.LocalName == localName_char);
										if (fontAttr != null)
										{
											var fontSetter = new Setter(TextElement.FontFamilyProperty, fontConverter.ConvertFrom(fontAttr.Value));
											aStyle.BasedOn = style;
											aStyle.Setters.Add(fontSetter);
										}
										// A sym element with no char attribute adds nothing.
										if (charAttr == null)
											continue;
										// The char attribute is read as a hexadecimal code point,
										// so "F041" becomes 0xF041. A value that is not
										// hexadecimal makes int.Parse throw.
										strText = char.ConvertFromUtf32(int.Parse(charAttr.Value,
											System.Globalization.NumberStyles.HexNumber));
										rRun.Text = strText;
										rRun.Style = aStyle;
										para.Inlines.Add(rRun);
										continue;
									}
									else if (el.Name.LocalName == localName_noBreakHyphen)
									{
										// The hyphen character is drawn in the symbols font with
										// the run's style, matching the symbol segments above.
										var nbhRun = new Run("‑") { FontFamily = new FontFamily(RichTextHelpers.NonBreakingSymbolsFont), Style = style };
										para.Inlines.Add(nbhRun);
									}
								}

							}
						}
						flow.Blocks.Add(para);
					}
				}
			}
			return flow;
		}

		/// <summary>
		/// Turns every descendant of an rPr element into zero or more setters and flattens them
		/// into one Style. rFonts, sym and vertAlign are matched by local name in any namespace; i,
		/// b, u, highlight and color must be in the w namespace.
		/// </summary>
		static Style ToWPFStyle(this XElement elem)
		{
			var mStyle = new Style();

			if (elem != null)
			{
				foreach (var item in elem.Descendants().SelectMany(elm =>
				{
					Setter s = null;
					List<Setter> sArr = new List<Setter>();

					// The font is taken from the cs attribute only; other rFonts attributes are
					// not read.
					if (elm.Name.LocalName == "rFonts")
					{
						var fontAttr = elm.Attributes().FirstOrDefault(i => i.Name.LocalName == localName_cs);
						if (fontAttr != null)
						{
							var fontConverter = new FontFamilyConverter();
							s = new Setter(TextElement.FontFamilyProperty, fontConverter.ConvertFrom(fontAttr.Value));
							sArr.Add(s);
						}

					}
					else if (elm.Name.LocalName == localName_sym)
					{
						var fontConverter = new FontFamilyConverter();
						var fontAttr =
									elm.Attributes().FirstOrDefault(i => i.Name.LocalName == localName_font);
						if (fontAttr != null)
						{
							s = new Setter(TextElement.FontFamilyProperty, fontConverter.ConvertFrom(fontAttr.Value));
							sArr.Add(s);
						}

					}
					else if (elm.Name.LocalName == localName_vertAlign)
					{
						var vert = elm.Attributes().FirstOrDefault(i => i.Name.LocalName == w_val.LocalName);
						if (vert != null)
						{
							var mValue = vert.Value;
							// The comparison ignores case. Subscript maps to TextBottom and
							// superscript to TextTop, the same pairs that GetRunProperties writes
							// back; any other value adds no setter.
							if (string.Equals(mValue, BaseLineSubscript, StringComparison.OrdinalIgnoreCase))
							{
								s = new Setter(Inline.BaselineAlignmentProperty, BaselineAlignment.TextBottom);
							}
							else if (string.Equals(mValue, BaseLineSuperscript, StringComparison.OrdinalIgnoreCase))
							{
								s = new Setter(Inline.BaselineAlignmentProperty, BaselineAlignment.TextTop);
							}
							if (s != null)
							{
								sArr.Add(s);
							}
						}

					}
					else if (elm.Name == w_italic)
					{
						// The presence of the element alone sets italic here and bold below; their
						// w:val attribute is not read.
						sArr.Add(new Setter(TextElement.FontStyleProperty, FontStyles.Italic));
					}
					else if (elm.Name == w_bold)
					{
						sArr.Add(new Setter(TextElement.FontWeightProperty, FontWeights.Bold));
					}
					else if (elm.Name == w_underline)
					{
						XAttribute attr = elm.Attribute(w_val);
						if (attr != null && attr.Value.Equals(SingleUnderline))
						{
							sArr.Add(new Setter(Inline.TextDecorationsProperty, TextDecorations.Underline));
						}
					}
					else if (elm.Name == w_highlight)
					{
						var attr = elm.Attribute(w_val);
						if (attr != null && !string.IsNullOrEmpty(attr.Value))
						{
							WordColors st;
							// The highlight name is first converted to a similar color-index name
							// and then parsed. If parsing fails, Enum.TryParse leaves st as
							// default(WordColors).
							Enum.TryParse(ColorsHelper.ConvertST_HighlightColorToSimilarWdColorIndex(attr.Value), out st);
							sArr.Add(new Setter(TextElement.BackgroundProperty, WordColorToSolidBrushConverter.GetBrush(st, false)));
						}
					}
					else if (elm.Name == w_color)
					{
						var attr = elm.Attribute(w_val);
						if (attr != null && !string.IsNullOrEmpty(attr.Value))
						{
							var st = WordColors.Black;
							// If the value is not a WordColors member name, Enum.TryParse sets st
							// to default(WordColors) and overwrites the Black it was given.
							Enum.TryParse(attr.Value, out st);
							sArr.Add(new Setter(TextElement.ForegroundProperty, WordColorToSolidBrushConverter.GetBrush(st, true)));
						}
					}
					else
					{
						// Elements with no mapping add no setters and only have their name written
						// to the console.
						Console.WriteLine(elm.Name);
					}

					return sArr;
				}))
				{
					if (item != null)
					{
						mStyle.Setters.Add(item);
					}
				}
			}

			return mStyle;
		}

		/// <summary>
		/// Returns null when there are no runs or when trimming leaves no text. Otherwise returns
		/// the serialized w:r elements without a wrapper and without a namespace declaration, so
		/// the reader must supply the w prefix, as rootTemplate does.
		/// </summary>
		internal static string ConvertFlowDocToWordMlRuns(ICollection<RichTextRun> richTextBoxRuns, bool trimLeadingSpaces)
		{
			var resultDocument = new XElement(localName_root, new XAttribute(XNamespace.Xmlns + "w", w));
			if (!richTextBoxRuns.Any())
				return null;

			var runsWithText = richTextBoxRuns
				.Select(i => new
				{
					Run = i.Run,
					Text = i.Run.Text
				}).ToList();
			// Positions refer to the untrimmed list, so only its first and last runs are trimmed,
			// and runs left empty are dropped afterwards. Example: [" Hi", " there "] with
			// trimLeadingSpaces gives "Hi" and " there".
			var trimmedRunsWithText = runsWithText
				.Select((rwt, i) => new
				{
					Run = rwt.Run,
					Text = GetTrimmedText(rwt.Text, i, runsWithText.Count, trimLeadingSpaces)
				})
				.Where(x => !string.IsNullOrEmpty(x.Text))
				.ToList();

			if (trimmedRunsWithText.Sum(x => x.Text.Length) == 0)
				return null;

			foreach (var rwt in trimmedRunsWithText)
			{
				// In fonts of this kind, every character becomes its own w:r that holds a w:sym
				// with the font name and a four-digit upper-case hex code.
				if (!RichTextHelpers.IsNonSpecCharFont(rwt.Run.FontFamily.ToString()))
				{
					for (var i = 0; i < rwt.Text.Length; i++)
					{
						var t = rwt.Text[i];
						var symbol = new XElement(w_sym);

						var fname = new XAttribute(w_font, rwt.Run.FontFamily.ToString());
						var decValue = char.ConvertToUtf32(t.ToString(CultureInfo.InvariantCulture), 0);
						// Codes below 61440 (0xF000) are moved into the F000 range for these
						// fonts. For example, 'A' (65) becomes 61505, which is written as "F041".
						if (RichTextHelpers.IsSpecCharFont(rwt.Run.FontFamily.ToString()) && decValue < 61440)
						{
							decValue = 61440 + decValue;
						}
						var charValue = new XAttribute(w_char, decValue.ToString("X4"));
						symbol.Add(fname);
						symbol.Add(charValue);
						XElement runElement = new XElement(w_r);
						runElement.Add(GetRunProperties(rwt.Run));
						runElement.Add(symbol);
						resultDocument.Add(runElement);
					}
					continue;
				}
				string text;
				// Text in the non-breaking symbols font is mapped back from each visible character
				// to its key, taking the first key that has that value.
				if (string.Compare(rwt.Run.FontFamily.Source, RichTextHelpers.NonBreakingSymbolsFont, StringComparison.OrdinalIgnoreCase) == 0)
				{
					StringBuilder sb = new StringBuilder();
					for (var i = 0; i < rwt.Text.Length; i++)
					{
						var character = rwt.Text[i];
						if (RichTextHelpers.Constants.NonBreakingSymbols.ContainsValue(character))
						{
							sb.Append(RichTextHelpers.Constants.NonBreakingSymbols.First(x => x.Value == character).Key.ToString(CultureInfo.InvariantCulture));
						}
						else
						{
							sb.Append(character);
						}
					}
					text = sb.ToString();
				}
				else
				{
					text = rwt.Text;
				}
				XElement resultRun = new XElement(w_r);
				resultRun.Add(GetRunProperties(rwt.Run));
				var t2 = new XElement(w_t);
				t2.Value = text;
				// Trim removes all white space, so any leading or trailing white space adds
				// xml:space="preserve" to keep it.
				if (!string.IsNullOrEmpty(text) && text.Length > text.Trim().Length)
					t2.Add(new XAttribute(XNamespace.Xml + "space", "preserve"));
				resultRun.Add(t2);
				resultDocument.Add(resultRun);
			}
			var str = resultDocument.ToString(SaveOptions.DisableFormatting);
			// Cuts off the wrapper's start tag, namespace declaration included, up to the first
			// run. Every run is a w:r with no attributes, so "<w:r>" appears literally.
			str = str.Remove(0, str.IndexOf("<w:r>", StringComparison.OrdinalIgnoreCase));
			str = str.Remove(str.IndexOf("</root>", StringComparison.OrdinalIgnoreCase));
			return str;
		}

		/// <summary>
		/// Only space characters are trimmed, not tabs or other white space. A single run is
		/// trimmed at both ends, at the start only when trimLeadingSpaces is set.
		/// </summary>
		private static string GetTrimmedText(string text, int index, int runsCount, bool trimLeadingSpaces)
		{
			var result = text;
			char[] chars = {' '};
			if (index == 0 & trimLeadingSpaces)
				result = result.TrimStart(chars);
			if (index == runsCount - 1)
				result = result.TrimEnd(chars);
			return result;
		}

		/// <summary>
		/// Writes only baseline, bold, italic, single underline and background; font family and
		/// foreground are not written. Returns null when nothing applies, and XElement.Add ignores
		/// null content, so such runs get no w:rPr.
		/// </summary>
		private static XElement GetRunProperties(System.Windows.Documents.Run fdRun)
		{
			var rPrAttributes = new List<XElement>();
			if (fdRun.BaselineAlignment == BaselineAlignment.TextBottom)
			{
				rPrAttributes.Add(GetVertAlignProperty(BaseLineSubscript));
			}
			if (fdRun.BaselineAlignment == BaselineAlignment.TextTop)
			{
				rPrAttributes.Add(GetVertAlignProperty(BaseLineSuperscript));
			}
			if (fdRun.FontWeight == FontWeights.Bold)
			{
				rPrAttributes.Add(new XElement(w_bold));
			}
			if (fdRun.FontStyle == FontStyles.Italic)
			{
				rPrAttributes.Add(new XElement(w_italic));
			}
			if (Equals(fdRun.TextDecorations, TextDecorations.Underline))
			{
				rPrAttributes.Add(new XElement(w_underline, new XAttribute(w_val, SingleUnderline)));
			}
			if (fdRun.Background != null)
			{
				// The background brush is converted to the nearest Word color, and that color's
				// name is then converted to a highlight name, reversing the two steps in
				// ToWPFStyle.
				string highlightColor = ColorsHelper.ConvertWdColorIndexToSimilarST_HighlightColor(WordColorToSolidBrushConverter.GetWordColorsByBrush(fdRun.Background as SolidColorBrush).ToString());
				rPrAttributes.Add(new XElement(w_highlight, new XAttribute(w_val, highlightColor)));
			}

			XElement resultProperties = null;
			if (rPrAttributes.Any())
			{
				resultProperties = new XElement(w_rPr);
				resultProperties.Add(rPrAttributes);
			}
			return resultProperties;
		}

		private static XElement GetVertAlignProperty(string val)
		{
			XElement vertAlignProp = new XElement(w_vertAlign);
			XAttribute valAttr = new XAttribute(w_val, val);
			vertAlignProp.Add(valAttr);
			return vertAlignProp;
		}

	}

	/// <summary>
	/// Holds a run's text, symbol hex code, font and effect enums, which are all set once by the
	/// constructor and only readable afterwards.
	/// </summary>
	public class WordRun
	{
		public object Text { get; private set; }

		public FontFamily Font { get; private set; }

		public EFontEffect FontEffect { get; private set; }

		public EFontStyle FontStyle { get; private set; }

		public EFontUnderlineStyle FontUnderlineStyle { get; private set; }

		public string SymbolHex { get; private set; }

		public WordRun(object objectText, string symbolHex, FontFamily font, EFontEffect fontEffect, EFontStyle fontStyle, EFontUnderlineStyle fontUnderlineStyle)
		{
			Text = objectText;
			SymbolHex = symbolHex;
			Font = font;
			FontEffect = fontEffect;
			FontStyle = fontStyle;
			FontUnderlineStyle = fontUnderlineStyle;
		}
	}
}
