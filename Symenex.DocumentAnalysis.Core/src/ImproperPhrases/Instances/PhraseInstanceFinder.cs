/*
 * Configures the shared subject instance finder for improper phrases. It sets the token
 * categories, the default token comparer, how many tokens may be concatenated, the apostrophe
 * forms tried for a token, and the instance and collection types produced. Matching itself goes
 * through SequentialTokenPlusEqualityComparer, starting from a given document token, and never
 * skips a document token.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    internal class PhraseInstanceFinder : BaseSubjectInstanceFinder<IPhrase, IPhraseInstance, IPhraseInstanceCollection>, IPhraseInstanceFinder
    {
        protected override IEnumerable<string> CategoriesToApplyOnFind { get; } = new string[] { "ImproperPhrase" };

        protected override IEnumerable<string> IgnoredTokenCategories { get; } = new string[] { "ImproperPhrase" };

        /// <summary>
        /// Always answers false, so a match never skips over a document token.
        /// </summary>
        private readonly Predicate<IToken> _doNotSkip = new Predicate<IToken>((IToken token) => false);

        public PhraseInstanceFinder(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText, ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {
            // Only a caller-supplied comparer replaces this default; the base constructor has
            // already received the null value.
            if (comparer == null)
            {
                this.EqualityComparer = new SequentialTokenPlusEqualityComparer(true, false);
            }
        }

        protected override int MaxConcatenationCount => 2;

        protected override bool IsMatch(List<IToken> matchTokens, ISequentialToken startingDocumentToken, out ISequentialToken endingDocumentToken, out InconsistencyKind inconsistency)
        {
            return SequentialTokenPlusEqualityComparer.TokenListMatchesFromStartingToken(matchTokens, startingDocumentToken, this.EqualityComparer, this._doNotSkip, out endingDocumentToken, out inconsistency, OnStartMatch, OnEndMatch, 2);
        }

        protected override IEnumerable<string> GetPluralPossessiveForms(IPhrase phrase, IToken token)
        {
            // A token that already ends in an apostrophe or apostrophe-s yields itself plus a copy
            // with each straight apostrophe turned into a curly one, so "client's" gives
            // "client's" and "client’s". Other tokens get the forms produced by
            // PluralPossessiveHelper.
            if (NaturalWordHelper.EndsWithApostropheS(token.Text) || Symenex.Common.StringHelper.IsApostrophe(token.Text.Last()))
            {
                return new List<string> { token.Text, token.Text.Replace('\'', '’') };
            }

            return new Helpers.PluralPossessiveHelper(token);
        }

        protected override IPhraseInstance CreateInstance(IEnumerable<IToken> instanceTokens, IPhrase subject)
        {
            return new PhraseInstance(instanceTokens);
        }

        protected override IPhraseInstanceCollection CreateInstanceCollection(IPhrase subject)
        {
            return new PhraseInstanceCollection(subject);
        }
    }
}
