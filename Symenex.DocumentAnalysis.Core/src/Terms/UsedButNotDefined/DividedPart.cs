/*
 * Pairs a semantic unit with the prepositions that follow it and keeps the derived text and flags
 * in step with that preposition list. The constructor seeds the list, computes the values once,
 * and then subscribes to CollectionChanged. After that, every add or removal, whether through
 * AddPrepositionAfter or directly on the public collection, recomputes PrepositionsAfterText and
 * both flags.
 */
using System.Collections.ObjectModel;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
    internal class DividedPart
    {
        public SemanticUnit Unit { get; private set; }

        public ObservableCollection<ISequentialToken> PrepositionsAfter { get; private set; }

        public string PrepositionsAfterText { get; private set; }

        public bool ContainsSpecialSequenceOfPrepositions { get; private set; }

        public bool ContainsOnlyOfPreposition { get; private set; }

        /// <summary>
        /// A null preposition leaves the list empty. The explicit update call is needed because the
        /// initial add happens before the change handler is attached.
        /// </summary>
        public DividedPart(SemanticUnit unit, ISequentialToken prepositionAfter)
        {
            this.Unit = unit;

            this.PrepositionsAfter = new ObservableCollection<ISequentialToken>();

            if (prepositionAfter != null)
            {
                this.PrepositionsAfter.Add(prepositionAfter);
            }

            this.UpdatePrepositionsAfterText();

            this.PrepositionsAfter.CollectionChanged += (sender, args) => this.UpdatePrepositionsAfterText();
        }

        public void AddPrepositionAfter(ISequentialToken preposition)
        {
            this.PrepositionsAfter.Add(preposition);
        }

        private void UpdatePrepositionsAfterText()
        {
            this.PrepositionsAfterText = TokenHelper.GetCombinedText(this.PrepositionsAfter);

            this.UpdateContainsProperties();
        }

        private void UpdateContainsProperties()
        {
            this.UpdateContainsSpecialSequenceOfPrepositions();
            this.UpdateContainsOnlyOfPreposition();
        }

        private void UpdateContainsSpecialSequenceOfPrepositions()
        {
            // True only when the combined text is an entry of
            // Shared.TermsUndefinedMustBeDividedByPrepositions.
            this.ContainsSpecialSequenceOfPrepositions = Shared.TermsUndefinedMustBeDividedByPrepositions.Contains(this.PrepositionsAfterText);
        }

        private void UpdateContainsOnlyOfPreposition()
        {
            // The match is case-insensitive on the whole text, so a combined text of "Of" also
            // sets the flag.
            this.ContainsOnlyOfPreposition = "of".Equals(this.PrepositionsAfterText, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
