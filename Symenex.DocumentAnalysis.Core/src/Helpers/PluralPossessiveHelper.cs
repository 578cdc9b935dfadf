/*
 * Produces the singular, plural and possessive spellings of one text through enumeration. Each
 * constructor sets its options through InitializeCommon, and can force the text to be returned
 * unchanged when it does not qualify. Enumeration first yields the possessive set from
 * GetPossessives and then, if requested, the set from GetSingularPlurals. Both sets are memoized
 * in static dictionaries that all instances share. The preprocessed text and the plural and
 * singular noun tests are computed lazily per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Helpers
{
    public class PluralPossessiveHelper : IEnumerable<string> 
    {
        /// <summary>
        /// Keyed by the raw text (SingularPluralCache also by SingularizeText); which possessive cache is used depends on SingularizeText, but the
        /// strip option is not part of the key, so the first call for a text fixes its forms.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> SingularPluralPossesiveCache = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Holds possessive sets built when SingularizeText is false; SingularPluralPossesiveCache
        /// holds them when it is true.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> PluralPossesiveCache = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Both modes share this dictionary, with an "S" or "P" prefix in the key; a miss is stored
        /// as an empty set rather than null.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> SingularPluralCache = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// _preprocessedText and the two nullable flags below cache values derived from _text; null
        /// means not yet computed.
        /// </summary>
        private string _text;
        private string _preprocessedText;
        private bool? _isPluralNoun;
        private bool? _isSingularNoun;

        public string Text
        {
            get { return _text; }
            // Clearing the derived values makes them recompute from the new text on next use.
            private set
            {
                _text = value;
                _preprocessedText = null;
                _isPluralNoun = null;
                _isSingularNoun = null;
            }
        }

        private string PreprocessedText
        {
            get
            {
                if (null == _preprocessedText)
                {
                    // The strip flag is read here on first access, not when Text is assigned. That
                    // is why InitializeCommon can set Text before the flags, as long as nothing
                    // reads PreprocessedText in between.
                    _preprocessedText = StripTextOfParenthesizedBracketedEss ? StringPluralization.RemoveSingularPlural(Text) : Text;
                }
                return _preprocessedText;
            }
        }

        private bool StripTextOfParenthesizedBracketedEss { get; set; }
        private bool SingularizeText { get; set; }

        private bool ReturnSingularPlurals { get; set; }

        private bool ReturnUnmodified { get; set; }

        /// <summary>
        /// The plural test runs on the preprocessed text, once per text.
        /// </summary>
        private bool IsPluralNoun
        {
            get
            {
                if (!_isPluralNoun.HasValue)
                {
                    _isPluralNoun = StringPluralization.IsPlural(PreprocessedText);
                }
                return _isPluralNoun.Value;
            }
        }

        private bool IsSingularNoun
        {
            get
            {
                if (!_isSingularNoun.HasValue)
                {
                    _isSingularNoun = StringPluralization.IsSingular(PreprocessedText);
                }
                return _isSingularNoun.Value;
            }
        }

        /// <summary>
        /// An instance built this way has a null Text, so enumerating it yields one empty string.
        /// </summary>
        public PluralPossessiveHelper()
        {
        }
        
        public PluralPossessiveHelper(string text, bool stripTextOfParenthesizedBracketedEss = true,
            bool singularizeText = true, bool returnSingularPlurals = true, bool checkCanBeMadePossesive = false)
        {
            InitializeCommon(text, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals);
            // The check runs CanProcess on the raw text. A failing text is later yielded unchanged
            // as the only result.
            if (checkCanBeMadePossesive && !CanProcess(Text))
                ReturnUnmodified = true;
        }

        public PluralPossessiveHelper(IToken token, bool singularizeText = true, bool checkCanBeMadePossesive = false)
        {
            // The "SingularAndPlural" category drives both stripping and whether singular/plural
            // forms are returned.
            var isPlural = token.HasCategory("SingularAndPlural");
            InitializeCommon(token.Text, isPlural, singularizeText, isPlural);
            // A token that fails MayBeMadePossesive is yielded unchanged, with no variants.
            if (checkCanBeMadePossesive && !MayBeMadePossesive(token))
                ReturnUnmodified = true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<string> GetEnumerator()
        {
            // Empty text yields exactly one empty string; unmodified text yields itself alone.
            if (string.IsNullOrEmpty(Text)) 
                yield return string.Empty;
            else if (ReturnUnmodified) 
                yield return Text;
            else
            {
                var possesives = GetPossessives(Text);
                foreach (var possesive in possesives)
                {
                    yield return possesive;
                }

                // The two sets are separate, so a form present in both is yielded twice.
                if (ReturnSingularPlurals)
                {
                    possesives = GetSingularPlurals(Text);
                    if (null != possesives)
                    {
                        foreach (var possesive in possesives)
                        {
                            yield return possesive;
                        }
                    }
                }
            }
        }

        private void InitializeCommon(string text, bool stripTextOfParenthesizedBracketedEss, bool singularizeText,
            bool returnSingularPlurals)
        {
            Text = text;
            StripTextOfParenthesizedBracketedEss = stripTextOfParenthesizedBracketedEss;
            SingularizeText = singularizeText;
            ReturnSingularPlurals = returnSingularPlurals;
        }

        private HashSet<string> GetPossessives(string text)
        {
            // The cache is chosen by SingularizeText, so the same text can hold different sets in
            // the two modes.
            var cache = SingularizeText ? SingularPluralPossesiveCache : PluralPossesiveCache;

            HashSet<string> possesives;
            if (!cache.TryGetValue(text, out possesives))
            {
                // The value is built from PreprocessedText, even though the key is the raw text.
                possesives = CreatePossessives(PreprocessedText);
                cache[text] = possesives;
            }
            return possesives;
        }

        private HashSet<string> GetSingularPlurals(string text)
        {
            HashSet<string> possesives;
            // For example, "dog" in singularize mode is stored under "Sdog" and in the other mode
            // under "Pdog".
            var key = (SingularizeText ? "S" : "P") + text;
            if (!SingularPluralCache.TryGetValue(key, out possesives))
            {
                possesives = CreateSingularPlurals(PreprocessedText);
                // A null result is cached as an empty set, so the lookup is not repeated and the
                // caller gets an empty loop.
                if (null == possesives)
                    possesives = new HashSet<string>();
                SingularPluralCache[key] = possesives;
            }
            return possesives;
        }

        private HashSet<string> CreatePossessives(string text)
        {
            var result = new HashSet<string>();
            string singularPlural;
            // An empty result from CreatePossesive selects the branches that first remove
            // possessive (and, when singularizing, plural) endings from the text.
            string possessive = StringPossesive.CreatePossesive(Characters.Quote, text);

            if (SingularizeText)
            {
                if (string.IsNullOrEmpty(possessive))
                {
                    singularPlural = NaturalWordHelper.RemovePluralAndPossessive(text);
                    // When the stripped base is neither a known plural nor a known singular noun,
                    // its plural is still added.
                    if (!(IsPluralNoun || IsSingularNoun))
                        StringPluralization.AddPlural(singularPlural, result);
                }
                else
                {
                    singularPlural = text;
                }
                result.Add(singularPlural);
                // A text that tests as both plural and singular gets both its singular and its
                // plural forms.
                if (IsPluralNoun)
                    result.Add(StringPluralization.Singularize(singularPlural));
                if (IsSingularNoun)
                    StringPluralization.AddPlural(singularPlural, result);
            }
            else
            {
                // Without singularizing, the text itself is always kept, plus its plural and, when
                // possessive creation returned empty, the plural of the text with its possessive
                // removed.
                result.Add(text);
                if (string.IsNullOrEmpty(possessive))
                {
                    singularPlural = NaturalWordHelper.RemovePossessive(text, 0);
                    StringPluralization.AddPlural(singularPlural, result);
                }
                StringPluralization.AddPlural(text, result);
            }

            // AddPossessiveForms is given the whole collected set, so possessive spellings follow
            // from every base form gathered above.
            StringPossesive.AddPossessiveForms(result);
            return result;
        }

        private HashSet<string> CreateSingularPlurals(string text)
        {
            HashSet<string> result = null;
            if (SingularizeText)
            {
                string singularized = text;
                // A plural noun is singularized first, so the singular/plural forms are generated
                // from its singular.
                if (IsPluralNoun)
                    singularized = StringPluralization.Singularize(text);
                // If the text is neither a singular nor a plural noun, null is returned and
                // GetSingularPlurals stores an empty set.
                if (IsSingularNoun || IsPluralNoun)
                {
                    result = new HashSet<string>();
                    StringPluralization.GetSingularPluralForms(singularized, result);
                }
            }
            else
            {
                result = new HashSet<string>();
                StringPluralization.GetSingularPluralForms(text, result);
            }
            return result;
        }

        private static bool MayBeMadePossesive(IToken token)
        {
            // A token qualifies only when it is a Word and is not a Preposition, CardinalNumber or
            // OrdinalNumber.
            return null != token && !token.HasCategory("Preposition")
                && !token.HasCategory("CardinalNumber") && !token.HasCategory("OrdinalNumber") 
                && token.HasCategory("Word");
        }

        private static bool CanProcess(string textOriginal)
        {
            // The text is rejected if it has no letters, is a month name (case-insensitive),
            // contains any digit, or is a cardinal or ordinal number key. For example, "3rd" fails
            // on its digit and "May" fails as a month.
            if (textOriginal.All(c => !char.IsLetter(c))
             || MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.MonthNames, null, true).Contains(
                        textOriginal, StringComparer.OrdinalIgnoreCase)
             || textOriginal.Any(char.IsDigit)
             || MicroDictionaries.Shared.CardinalNumbers.ContainsKey(textOriginal)
             || MicroDictionaries.Shared.OrdinalNumbers.ContainsKey(textOriginal) )
            {
                return false;
            }
            return true;
        }

        public void ResetTextTriggers()
        {
            // The caches are static, so clearing them from any instance affects every instance.
            SingularPluralPossesiveCache.Clear();
            PluralPossesiveCache.Clear();
            SingularPluralCache.Clear();
        }
    }
}
