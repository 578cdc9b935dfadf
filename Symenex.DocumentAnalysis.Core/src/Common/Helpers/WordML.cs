/*
 * Converts between tokenized text and WordprocessingML paragraph XML. A Paragraph is built from a
 * token sequence by grouping consecutive tokens with the same italic and vertical-alignment
 * formatting into TextRun objects. A symbol or a non-breaking hyphen always starts a new run, and
 * a symbol run takes no further text. ToXml serializes the paragraph with the w prefix, and
 * FromXml reads it back. ToTokens re-tokenizes each run's text with the shared Tokenize routine
 * and copies the run's formatting, edge whitespace and symbol onto the new tokens. RunProperty
 * subclasses carry the two supported formatting kinds in both directions: testing a token for the
 * formatting and applying it to a token.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    public class WordML
    {
        /// <summary>
        /// WordprocessingML main namespace; every element and every qualified attribute below is
        /// serialized into it.
        /// </summary>
        private const string _defaultNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private const string _defaultNamespacePrefix = "w";

        /// <summary>
        /// Shared by all ToXml calls so the namespace is written with the w prefix, giving elements
        /// such as w:p and w:r.
        /// </summary>
        private static readonly XmlSerializerNamespaces XmlSerializerNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] {
            new XmlQualifiedName(_defaultNamespacePrefix, _defaultNamespace)
        });

        /// <summary>
        /// The first pass splits text into numbers, whitespace (counting lines), letters (with
        /// Roman-numeral checks and underscores allowed) and underscore fields. A trailing
        /// apostrophe is then merged into its token, and finally punctuated sequences from the
        /// shared dictionary are merged into single tokens. The merges work on the already split
        /// list, so the order of steps matters.
        /// </summary>
        private static ISequentialTokenCollection Tokenize(string source)
        {
            List<TokenMatcher> tokenMatchers = new List<TokenMatcher>
            {
                new TokenMatcherNumber(),
                new TokenMatcherWhiteSpaceWithLineCounter(),
                new TokenMatcherLetter { CheckForRoman = true, AllowUnderscore = true },
                new TokenMatcherUnderscoreField()
            };

            TokenLinkedList tokens = new TokenLinkedList();
            Tokenizer.Tokenize(tokens, SequentialTokenPlus.CreateSequentialTokenPlus, source, tokenMatchers, true);
            Tokenizer.MergeApostropheAtEnd(tokens);

            List<TokenSequenceMatcher> sequenceMatchers = new List<TokenSequenceMatcher>
            {
                new PunctuatedTokenSequenceMatcher(NaturalLanguageProcessor.MicroDictionaries.Shared.Punctuated)
            };
            Tokenizer.Merge(tokens, sequenceMatchers, true);

            return tokens;
        }

        /// <summary>
        /// Maps to a w:p element whose repeated w:r children make up the Runs array.
        /// </summary>
        [XmlRoot(Namespace = _defaultNamespace)]
        [XmlType(TypeName = "p")]
        public class Paragraph
        {
            /// <summary>
            /// The serializer, writer settings and output buffer are created lazily through the
            /// private properties below, and each ToXml call on this instance reuses them.
            /// </summary>
            private XmlSerializer _xmlSerializer;

            private XmlWriterSettings _xmlWriterSettings;

            private StringBuilder _xmlWriterBackingStore;

            [XmlElement(ElementName = "r")]
            public TextRun[] Runs { get; set; }

            /// <summary>
            /// True when at least one run needs formatting that plain text cannot carry; null runs
            /// are skipped, and a paragraph with no runs counts as plain.
            /// </summary>
            public bool IsRichText
            {
                get { return Runs != null && Runs.Any(run => run != null && run.IsRichText); }
            }

            public Paragraph()
            { }

            /// <summary>
            /// The first token opens a run. Each later token is either appended to the current run
            /// or, when AddToken returns a different run, the current run is closed and the new one
            /// becomes current. Null tokens are skipped, and if no token produces a run, Runs stays
            /// null.
            /// </summary>
            public Paragraph(IEnumerable<IToken> tokens)
            {
                if (tokens == null)
                {
                    throw new ArgumentNullException(nameof(tokens));
                }

                List<TextRun> newTextRuns = new List<TextRun>();
                TextRun tmpRun = null;

                foreach (var token in tokens)
                {
                    if (token == null)
                    {
                        continue;
                    }

                    if (tmpRun == null)
                    {
                        tmpRun = new TextRun(token);
                    }
                    else
                    {
                        TextRun newRun = tmpRun.AddToken(token);

                        if (newRun != tmpRun)
                        {
                            newTextRuns.Add(tmpRun);
                            tmpRun = newRun;
                        }
                    }
                }

                // Only the last run loses its trailing spaces and tabs, so the separator appended
                // after the final token does not end the paragraph; e.g. text "end " becomes
                // "end".
                if (tmpRun != null)
                {
                    if (!string.IsNullOrEmpty(tmpRun.Text))
                    {
                        tmpRun.Text = tmpRun.Text.TrimEnd(new[] { ' ', '\t' });
                    }
                    newTextRuns.Add(tmpRun);
                }

                if (newTextRuns.Count > 0)
                {
                    Runs = newTextRuns.ToArray();
                }
            }

            /// <summary>
            /// The buffer is cleared first because it is kept between calls. The writer is disposed
            /// before the buffer is read, so all output is flushed. Output is indented and has no
            /// XML declaration.
            /// </summary>
            public string ToXml()
            {
                XmlWriterBackingStore.Clear();

                using (XmlWriter writer = XmlWriter.Create(XmlWriterBackingStore, XmlWriterSettings))
                {
                    XmlSerializer.Serialize(writer, this, XmlSerializerNamespaces);
                }

                return XmlWriterBackingStore.ToString();
            }

            /// <summary>
            /// Any deserialization failure is swallowed and reported as null, so callers must check
            /// the result instead of catching.
            /// </summary>
            public static Paragraph FromXml(string serializedParagraph)
            {
                try
                {
                    return Serialization.DeserializeFromXmlString<Paragraph>(serializedParagraph);
                }
                catch (Exception) { }

                return null;
            }

            /// <summary>
            /// Concatenates the tokens of each run in order. Runs that yield null add nothing, and
            /// a paragraph with no runs gives an empty list.
            /// </summary>
            public IReadOnlyCollection<IToken> ToTokens()
            {
                List<IToken> lstTokens = new List<IToken>();

                if (Runs != null)
                {
                    foreach (var run in Runs)
                    {
                        var tmpCollection = run.ToTokens();
                        if (tmpCollection != null)
                        {
                            lstTokens.AddRange(tmpCollection);
                        }
                    }
                }

                return lstTokens;
            }

            private XmlSerializer XmlSerializer
            {
                // Built for the runtime type, with the WordprocessingML namespace as the default.
                get { return _xmlSerializer ?? (_xmlSerializer = new XmlSerializer(GetType(), _defaultNamespace)); }
                set { _xmlSerializer = value; }
            }

            private XmlWriterSettings XmlWriterSettings
            {
                get { return _xmlWriterSettings ?? (_xmlWriterSettings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }); }
                set { _xmlWriterSettings = value; }
            }

            private StringBuilder XmlWriterBackingStore
            {
                get { return _xmlWriterBackingStore ?? (_xmlWriterBackingStore = new StringBuilder()); }
                set { _xmlWriterBackingStore = value; }
            }
        }

        /// <summary>
        /// One w:r element: optional w:rPr properties followed by text, a no-break hyphen marker or
        /// a symbol.
        /// </summary>
        public class TextRun
        {
            /// <summary>
            /// Text is kept in a builder so tokens can be appended without rebuilding the string
            /// each time.
            /// </summary>
            private StringBuilder _text;

            /// <summary>
            /// Computed once on first read from the text's first and last characters; null means
            /// not yet computed.
            /// </summary>
            private bool? _hasTextWithLeadingWhitespace;
            private bool? _hasTextWithTrailingWhitespace;

            /// <summary>
            /// Serialized as a w:rPr container whose items are written as w:i or w:vertAlign,
            /// depending on the concrete type.
            /// </summary>
            [XmlArrayItem(Type = typeof(RunProperty.Italic), ElementName = "i")]
            [XmlArrayItem(Type = typeof(RunProperty.VerticalAlignment), ElementName = "vertAlign")]
            [XmlArray(ElementName = "rPr")]
            public RunProperty[] RunProperties { get; set; }

            /// <summary>
            /// Any non-null value marks the run as a no-break hyphen; the value's content is not
            /// used.
            /// </summary>
            [XmlElement(ElementName = "noBreakHyphen")]
            public object NoBreakHyphen { get; set; }

            [XmlElement(ElementName = "t")]
            public string Text
            {
                // Null when no text has been set or appended; assigning a value replaces the whole
                // builder.
                get { return _text?.ToString(); }
                set { _text = new StringBuilder(value); }
            }

            [XmlElement(ElementName = "sym")]
            public SymbolCharacter SymbolChar { get; set; }

            private bool HasTextWithLeadingTab
            {
                // The whitespace check runs first and is false for empty text, so Text[0] is only
                // read on non-empty text.
                get { return HasTextWithLeadingWhitespace && Characters.Tab == Text[0]; }
            }

            private bool HasTextWithTrailingTab
            {
                get { return HasTextWithTrailingWhitespace && Characters.Tab == Text[Text.Length - 1]; }
            }

            private bool HasTextWithLeadingWhitespace
            {
                // Null or whitespace-only text counts as having no leading whitespace; e.g. " a"
                // gives true, while "a" and "  " give false.
                get { return _hasTextWithLeadingWhitespace ?? (_hasTextWithLeadingWhitespace = !string.IsNullOrWhiteSpace(Text) && char.IsWhiteSpace(Text[0])) ?? false; }
            }

            private bool HasTextWithTrailingWhitespace
            {
                get { return _hasTextWithTrailingWhitespace ?? (_hasTextWithTrailingWhitespace = !string.IsNullOrWhiteSpace(Text) && char.IsWhiteSpace(Text[Text.Length - 1])) ?? false; }
            }

            public bool IsRichText
            {
                get
                {
                    var hasTextFormatting = RunProperties != null && RunProperties.Any();
                    var hasSymbolOrNoBreakHyphen = SymbolChar != null || NoBreakHyphen != null;
                    // A non-breaking space anywhere in the text also makes the run rich, besides
                    // properties, a symbol or a no-break hyphen.
                    return hasTextFormatting || hasSymbolOrNoBreakHyphen || StringHelper.Contains(Text, Characters.SpaceNonbreaking);
                }
            }

            public TextRun()
            { }

            /// <summary>
            /// A token that is not ISequentialTokenPlus produces an empty run. Superscript wins
            /// over subscript when both flags are set, and the property value is the lowercase enum
            /// name, e.g. "superscript". A symbol or a non-breaking hyphen is stored in place of
            /// the token's text rather than alongside it.
            /// </summary>
            public TextRun(IToken token)
            {
                if (token == null)
                {
                    throw new ArgumentNullException(nameof(token));
                }

                List<RunProperty> lstRunProps = new List<RunProperty>();
                var seqToken = token as ISequentialTokenPlus;

                if (seqToken != null)
                {
                    if (seqToken.FontEffect.HasFlag(EFontEffect.Superscript))
                    {
                        lstRunProps.Add(new RunProperty.VerticalAlignment
                        {
                            Value = EFontEffect.Superscript.ToString().ToLowerInvariant()
                        });
                    }
                    else if (seqToken.FontEffect.HasFlag(EFontEffect.Subscript))
                    {
                        lstRunProps.Add(new RunProperty.VerticalAlignment
                        {
                            Value = EFontEffect.Subscript.ToString().ToLowerInvariant()
                        });
                    }
                    if (seqToken.FontStyle.HasFlag(EFontStyle.Italic))
                    {
                        lstRunProps.Add(new RunProperty.Italic());
                    }

                    if (lstRunProps.Count > 0)
                    {
                        RunProperties = lstRunProps.ToArray();
                    }

                    if (seqToken.Symbol != null)
                    {
                        SymbolChar = new SymbolCharacter
                        {
                            Font = seqToken.Symbol.Font,
                            Char = seqToken.Symbol.HexValue
                        };
                    }
                    else if (seqToken.HasCategories("NonBreakingHyphen"))
                    {
                        NoBreakHyphen = new object();
                    }
                    else
                    {
                        AppendTokenText(seqToken);
                    }
                }
            }

            /// <summary>
            /// Null or empty text is ignored; otherwise the text is appended through a plain token
            /// that carries no formatting.
            /// </summary>
            public void AppendTextNoFormatting(string text)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    AppendTokenText(new SequentialTokenPlus { Text = text });
                }
            }

            /// <summary>
            /// The token is appended to this run and this run is returned when its formatting
            /// matches, neither this run nor the token has a symbol, and the token is not a
            /// non-breaking hyphen. Otherwise a new run started from the token is returned, which
            /// the Paragraph constructor detects by comparing references. Tokens that are not
            /// ISequentialTokenPlus are dropped.
            /// </summary>
            internal TextRun AddToken(IToken token)
            {
                TextRun newRun = this;

                ISequentialTokenPlus seqToken = token as ISequentialTokenPlus;

                if (seqToken != null)
                {
                    if (FontStyleFontEffectEqual(seqToken) && SymbolChar == null && seqToken.Symbol == null && !seqToken.HasCategory("NonBreakingHyphen"))
                    {
                        AppendTokenText(seqToken);
                    }
                    else
                    {
                        newRun = new TextRun(seqToken);
                    }
                }

                return newRun;
            }

            /// <summary>
            /// Re-tokenizes the text and applies this run's properties to every token. The first
            /// and last tokens then get their whitespace and tab flags from the edges of the text.
            /// The result is null when the text is null or whitespace and there is no symbol.
            /// </summary>
            internal ISequentialTokenCollection ToTokens()
            {
                ISequentialTokenCollection tokens = null;

                if (!string.IsNullOrWhiteSpace(Text))
                {
                    tokens = Tokenize(Text);

                    if (tokens != null)
                    {
                        foreach (ISequentialToken token in tokens)
                        {
                            ApplyTextRunProperties(token as ISequentialTokenPlus);
                        }
                        tokens.First.HasWhiteSpaceBefore = HasTextWithLeadingWhitespace;
                        tokens.Last.HasWhiteSpaceAfter = HasTextWithTrailingWhitespace;
                        tokens.First.HasTabBefore = HasTextWithLeadingTab;
                        tokens.Last.HasTabAfter = HasTextWithTrailingTab;
                    }
                }

                // With text, the symbol is attached to the last text token. Without text, a single
                // token is created whose text is the symbol's substituted character. Either way
                // the token gets a Symbol and the Symbol category.
                if (SymbolChar != null)
                {
                    ISequentialTokenPlus symbolToken;

                    if (tokens != null)
                    {
                        symbolToken = tokens.Last as ISequentialTokenPlus;
                    }
                    else
                    {
                        tokens = new TokenLinkedList();
                        symbolToken = new SequentialTokenPlus { Text = SymbolChar.ToString() };
                        tokens.Add(symbolToken);
                    }

                    if (symbolToken != null)
                    {
                        symbolToken.Symbol = new Symbol(SymbolChar.Font, SymbolChar.Char, false);
                        symbolToken.AddCategories("Symbol");
                    }
                }

                return tokens;
            }

            /// <summary>
            /// A non-breaking hyphen adds the HyphenHh character instead of its own text. The
            /// separator after a token follows its flags: a tab when HasTabAfter is set, else a
            /// non-breaking space for the HasNonBreakingSpaceAfter category, else a plain space.
            /// E.g. "Hello" with whitespace after, followed by "world", builds "Hello world".
            /// </summary>
            private void AppendTokenText(ISequentialTokenPlus token)
            {
                string text = token.HasCategory("NonBreakingHyphen") ? Characters.HyphenHh.ToString() : token.Text;

                if (_text != null)
                {
                    _text.Append(text);
                }
                else
                {
                    _text = new StringBuilder(text);
                }

                if (token.HasWhiteSpaceAfter)
                {
                    if (token.HasTabAfter)
                    {
                        _text.Append(Characters.Tab.ToString());
                    }
                    else
                    {
                        _text.Append(!token.HasCategory("HasNonBreakingSpaceAfter") ? Characters.Space.ToString() : Characters.SpaceNonbreaking.ToString());
                    }
                }
            }

            /// <summary>
            /// Each property writes its own setting onto the token; a run with no properties leaves
            /// tokens unchanged.
            /// </summary>
            private void ApplyTextRunProperties(IToken targetToken)
            {
                if (RunProperties != null)
                {
                    ISequentialTokenPlus token = targetToken as ISequentialTokenPlus;

                    if (token != null)
                    {
                        foreach (var runProp in RunProperties)
                        {
                            runProp.ApplyPropertyToToken(token);
                        }
                    }
                }
            }

            /// <summary>
            /// With no run properties, the token matches only if a run built from it would also
            /// have none; a throwaway run is created just for that test. With properties, every one
            /// must report that the token carries it. A null token never matches.
            /// </summary>
            private bool FontStyleFontEffectEqual(ISequentialTokenPlus token)
            {
                if (token != null)
                {
                    if (RunProperties == null)
                    {
                        TextRun run = new TextRun(token);
                        if (run.RunProperties == null)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        foreach (var runProp in RunProperties)
                        {
                            if (!runProp.Equals(token))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A w:sym element; Font and Char are written as the qualified attributes w:font and
        /// w:char, and Char holds a hexadecimal code.
        /// </summary>
        public class SymbolCharacter
        {
            [XmlAttribute(AttributeName = "font", Form = XmlSchemaForm.Qualified)]
            public string Font { get; set; }

            [XmlAttribute(AttributeName = "char", Form = XmlSchemaForm.Qualified)]
            public string Char { get; set; }

            public override string ToString()
            {
                return GetFontCharacterSubstitution().ToString();
            }

            /// <summary>
            /// The substitution table is picked by exact lowercase font name, and any other font,
            /// null included, uses the symbol table. Char is parsed as hexadecimal, e.g. "1F" gives
            /// 31, and looked up with '?' and the chosen table passed along.
            /// </summary>
            private char GetFontCharacterSubstitution()
            {
                Dictionary<char, char> substitutionDictionary;

                switch (Font)
                {
                    case "wingdings":
                        substitutionDictionary = NaturalLanguageProcessor.MicroDictionaries.Shared.FontWingdingsSubstitution;
                        break;
                    case "marlett":
                        substitutionDictionary = NaturalLanguageProcessor.MicroDictionaries.Shared.FontMarlettSubstitution;
                        break;
                    default:
                        substitutionDictionary = NaturalLanguageProcessor.MicroDictionaries.Shared.FontSymbolSubstitution;
                        break;
                }

                return NaturalLanguageProcessor.MicroDictionaries.GetFontCharacterSubstitution((char)Convert.ToInt32(Char, 16), false, '?', substitutionDictionary);
            }
        }

        /// <summary>
        /// One formatting item inside w:rPr, with its setting in the qualified w:val attribute.
        /// Equals reports whether a token already carries this formatting, and ApplyPropertyToToken
        /// sets it on a token.
        /// </summary>
        public abstract class RunProperty
        {
            [XmlAttribute(AttributeName = "val", Form = XmlSchemaForm.Qualified)]
            public string Value { get; set; }

            public abstract bool Equals(ISequentialTokenPlus token);

            public abstract void ApplyPropertyToToken(ISequentialTokenPlus token);

            public class Italic : RunProperty
            {
                /// <summary>
                /// Only the italic bit is tested, so other style flags on the token do not affect
                /// the result.
                /// </summary>
                public override bool Equals(ISequentialTokenPlus token)
                {
                    return token != null && (token.FontStyle & EFontStyle.Italic) > 0;
                }

                /// <summary>
                /// Assigns Italic as the token's whole style value instead of adding it as a flag.
                /// </summary>
                public override void ApplyPropertyToToken(ISequentialTokenPlus token)
                {
                    if (token != null)
                    {
                        token.FontStyle = EFontStyle.Italic;
                    }
                }
            }

            public class VerticalAlignment : RunProperty
            {
                /// <summary>
                /// Value is parsed ignoring case, so the lowercase "superscript" written by the
                /// TextRun constructor maps back to the enum. A value that does not parse leaves
                /// the token unchanged.
                /// </summary>
                public override void ApplyPropertyToToken(ISequentialTokenPlus token)
                {
                    EFontEffect fontEffect;

                    if (token != null && Enum.TryParse(Value, true, out fontEffect))
                    {
                        token.FontEffect = fontEffect;
                    }
                }

                /// <summary>
                /// True only when the token has the subscript or superscript bit set and Value
                /// names that same effect, compared ignoring case.
                /// </summary>
                public override bool Equals(ISequentialTokenPlus token)
                {
                    if (token != null && ((token.FontEffect & EFontEffect.Subscript) > 0 && string.Equals(Value, EFontEffect.Subscript.ToString(), StringComparison.OrdinalIgnoreCase) ||
                       (token.FontEffect & EFontEffect.Superscript) > 0 && string.Equals(Value, EFontEffect.Superscript.ToString(), StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }

                    return false;
                }
            }
        }
    }
}
