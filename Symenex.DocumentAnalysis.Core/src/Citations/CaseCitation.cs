using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    /// <summary>
    /// Represents the metadata for a citation taggged by the Natural Language Processing CitationsTagger
    /// that has a grammar group GroupNameId of UsRefCase.
    /// </summary>
    public class CaseCitation : IComparable<CaseCitation>
    {
        #region Constructor

        /// <summary> Initilizes the instance with the specified tokenResult, based on its GroupNameId </summary>
        /// <param name="tokenResult"> The citation token result that contains the components to analyze</param>
        public CaseCitation(TokenResult tokenResult)
        {
            // The token list is kept by reference, so AddTokens later appends to this same list.
            _tokens = tokenResult.Tokens;
            // A citation starts as its own parent; callers may later point this at the long form
            // it refers back to.
            ParentCitation = this;
            AuthorityClass authority;
            // A GroupNameId missing from the map is treated as Custom, and IsLongFormCitation
            // counts every Custom citation as long form unless it is an Id or Ibid or names a
            // single party.
            if (!GroupNameIdToAuthorityClass.TryGetValue(tokenResult.GroupNameId, out authority))
            {
                authority = AuthorityClass.Custom;
            }
            AuthorityClass = authority;

            // Analysis runs once, here. AddTokens does not rerun it, so categories, counts and
            // indices keep the values found at construction.
            Analyze();
        }

        #endregion

        #region Public Properties

        /// <summary> Gets the paragraph number for this <see cref="CaseCitation" /> if available;
        /// otherwise, UninitializedValue.</summary>
        public int ParagraphNumber => !(_tokens?.Count > 0) ? UninitializedValue : _tokens[0].LineNumber;

        /// <summary> Gets the number of party components in this <see cref="CaseCitation" />. </summary>
        public int NumParties
        {
            get
            {
                // The count is cached on first read and is not refreshed if components change
                // afterwards.
                if (this._numParties == UninitializedValue)
                {
                    _numParties = NumOccurrences(CitationCategory.Party);
                }

                return _numParties;
            }
        }

        /// <summary> Gets the number of reporter components in this <see cref="CaseCitation" />. </summary>
        public int NumReporters
        {
            get
            {
                if (this._numReporters == UninitializedValue)
                {
                    _numReporters = NumOccurrences(CitationCategory.Reporter);
                }

                return _numReporters;
            }
        }

        #endregion

        #region Public Methods

        /// <summary> Gets the number of occurrences of the given <see cref="CitationCategory" />. </summary>
        /// <param name="category"> The categorty based on <see cref="CitationCategory" />. </param>
        /// <returns> The number of times the given <see cref="CitationCategory" /> is found. The minimum value will
        /// be zero. </returns>
        public int NumOccurrences(CitationCategory category)
        {
            // Returns 0 both when the category is absent and when its list is null, so callers can
            // test with "> 0" alone.
            return (HasCategory(category) && CitationCategories[category] != null) ? CitationCategories[category].Count : 0;
        }

        /// <summary> Gets the <see cref="IList{SequentialToken}" /> collection as a <see cref="List{SequentialToken}" />. </summary>
        public List<ISequentialToken> Tokens => _tokens as List<ISequentialToken>;

        #endregion

        #region Public Members

        /// <summary> Gets this <see cref="CaseCitation" /> as text; building the text if necessary. </summary>
        public string AsText
        {
            get
            {
                // Cached on first read. Tokens appended later through AddTokens do not show up
                // here.
                return _asText ?? (_asText = Tokens.GetCombinedText(" "));
            }
        }

        /// <summary> Gets this <see cref="CaseCitation" /> as conformed text; building the text if necessary. </summary>
        public string ConformedText
        {
            // An empty cached result counts as not built, so an empty citation text is normalized
            // again on every read.
            get { return string.IsNullOrEmpty(_conformedText) ? _conformedText = AsText.NormalizeCurly() : _conformedText; }
        }

        #endregion

        #region Internal Properites

        /// <summary> Gets or sets the value to indicate whether this <see cref="CaseCitation" /> is available online. </summary>
        public bool IsMatched;

        /// <summary> Gets or sets the value to indicate whether this <see cref="CaseCitation" /> is incorrect. </summary>
        public bool IncorrectForm;

        /// <summary> Gets or sets the value to indicate whether this <see cref="CaseCitation" /> is a long form citation. </summary>
        public bool IsLongForm = true;

        /// <summary> Gets or sets the <see cref="CaseCitation" /> parent of this citation; if there are no parents, it will be itself. </summary>
        public CaseCitation ParentCitation;

        /// <summary> Gets the authority class for the citation. </summary>
        private AuthorityClass AuthorityClass { get; }

        /// <summary> Gets or sets the value to indicate whether this <see cref="CaseCitation" /> is an implicit short form. </summary>
        public bool IsImplicitShortForm;

        /// <summary> Gets or sets the value to indicate whether this <see cref="CaseCitation" /> is short form with "In re". </summary>
        public bool IsInRe;

        /// <summary> Gets or sets the index of this <see cref="CaseCitation" /> found in text. </summary>
        public int BeginningIndex = UninitializedValue;

        /// <summary> Gets or sets the sub index of this <see cref="CaseCitation" /> in footnote. </summary>
        public int FootnoteSubIndex = UninitializedValue;

        /// <summary> Gets a collection of reported which are associated with this <see cref="CaseCitation" />. </summary>
        public HashSet<string> AssociatedReporters = new HashSet<string>();

        /// <summary> Gets a collection of <see cref="CitationComponent" /> available for this <see cref="CaseCitation" />. </summary>
        public Dictionary<CitationCategory, List<CitationComponent>> CitationCategories = new Dictionary<CitationCategory, List<CitationComponent>>();

        /// <summary> Gets the NLP form; whether it is <see cref="CitationForm.FullLaw"/> or <see cref="CitationForm.ShortForm"/>. </summary>
        public CitationForm TaggedForm;

        #endregion

        #region Private Members

        /// <summary> Gets the text for this <see cref="CaseCitation" /> with no pincites. </summary>
        /// <returns> The no pincite string based on the <see cref="CitationComponent" />s available for this <see cref="CaseCitation" />. </returns>
        public string GetNoPinciteString()
        {
            // Pincite tokens are dropped only while they directly follow a reporter token. Any
            // other token ends that run. For example, tokens "5 F.3d 10 , 12" become "5 F.3d".
            var components = new List<ISequentialToken>();
            var foundReporter = false;
            var numFound = false;
            // Tokens is the cast of _tokens to List, so it is null when _tokens is another IList
            // implementation.
            foreach (var token in Tokens)
            {
                bool skip = false;
                if (token.HasCategory("UsCitationReporter"))
                {
                    foundReporter = true;
                }
                else if (foundReporter && CanRemovePinciteToken(token))
                {
                    // Only a dropped integer counts as a real pincite. Dropped punctuation or
                    // words alone do not change the result.
                    if (token.HasCategory("Integer"))
                    {
                        numFound = true;
                    }
                    skip = true;
                }
                else
                {
                    // Any token that is neither a reporter nor removable ends the run, so later
                    // integers, such as a year, are kept.
                    foundReporter = false;
                }

                if (!skip)
                {
                    components.Add(token);
                }
            }

            // When no integer followed a reporter, the full text is returned unchanged, even if
            // punctuation was skipped.
            return numFound ? components.GetCombinedText(" ") : AsText;
        }

        /// <summary> Gets a value indicating whether the given token can removed from pincite. </summary>
        private bool CanRemovePinciteToken(ISequentialToken token)
        {

            // && binds tighter than ||, so an integer is always removable. A word or sign from the
            // list is removable only when another token follows and that token is not a reporter
            // or database identifier. This keeps, for example, a "," that leads into a parallel
            // reporter.
            return token.HasCategory("Integer") ||
                   _removablePinciteText.Contains(token.Text, StringComparer.OrdinalIgnoreCase) && token.Next != null &&
                   !token.Next.HasCategory("UsCitationReporter") &&
                   !token.Next.HasCategory("UsCitationDbIdAndERN");
        }

        /// <summary> The associated possible tokens that need to be removed from a pincite at the end of a citation. </summary>
        private readonly HashSet<string> _removablePinciteText = new HashSet<string>
            {
                ".", ",", "-", "at", "page", "p", "p.", "pp", "pp.", "supp", "supp.", "*",
            };

        /// <summary> Gets a hashset of words that are for future reference. </summary>
        private static readonly HashSet<string> ImplicitShortForms = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "id", "ibid" };

        /// <summary> Represents a value which has not yet been initialized. </summary>
        private const int UninitializedValue = -1;

        /// <summary> Gets the collection of tokens being used to perform citation tagging. </summary>
        private readonly IList<ISequentialToken> _tokens;

        /// <summary> Cache of textual form for displaying. </summary>
        private string _asText;

        /// <summary> Cache of the conformed text based on <see cref="StringHelper.NormalizeCurly" />. </summary>
        private string _conformedText;

        /// <summary> Represents the number of parties in a citation which has not yet been initialized. </summary>
        private int _numParties = UninitializedValue;

        /// <summary> Represents the number of reports in a citation which has not yet been initialized. </summary>
        private int _numReporters = UninitializedValue;

        #endregion

        #region Private Analysis

        /// <summary> Groups similar citation categories, e.g, <see cref="CitationCategory.Party" />, together. </summary>
        private void CategorizeComponents()
        {
            // Consecutive tokens of the same category form one component. A token that matches no
            // category closes the open component, so two parties separated by "v." become two
            // Party components.
            var currentCategory = CitationCategory.None;
            var validTokens = new List<ISequentialToken>();
            bool tokenSet = false;
            foreach (var token in _tokens)
            {
                // Categories is ordered, and the first matching key wins. A token tagged with
                // several categories is filed under the earliest entry, so reordering the map
                // changes the results.
                foreach (DictionaryEntry category in Categories)
                {
                    if (token.HasCategory(category.Key as string))
                    {
                        // A change of category flushes the tokens gathered so far before the new
                        // category starts collecting.
                        if (currentCategory != (CitationCategory)category.Value)
                        {
                            AddCitationComponent(currentCategory, validTokens);
                            validTokens.Clear();
                        }
                        currentCategory = (CitationCategory)category.Value;
                        validTokens.Add(token);
                        tokenSet = true;
                        break;
                    }
                }

                // This token matched nothing, so the open run is closed and the next match starts
                // a fresh component.
                if (!tokenSet && currentCategory != CitationCategory.None)
                {
                    AddCitationComponent(currentCategory, validTokens);
                    validTokens.Clear();
                    currentCategory = CitationCategory.None;
                }
                // Reset for the next token, because the flag only describes the current one.
                tokenSet = false;
            }

            // Flushes the last run when the citation ends inside a category.
            if (currentCategory != CitationCategory.None)
            {
                AddCitationComponent(currentCategory, validTokens);
                validTokens.Clear();
            }
        }

        /// <summary> Performs analysis of the entire <see cref="CaseCitation" />. </summary>
        private void CategorizeWholeCase()
        {
            // SingleParty and MultipleParty are not separate lists. They point to the same list as
            // Party, so all three keys see the same components.
            if (HasCategory(CitationCategory.Party))
            {
                // One party component gives SingleParty, which IsLongFormCitation treats as
                // excluding long form. Two or more give MultipleParty.
                var partyCategory = NumParties > 1 ? CitationCategory.MultipleParty : CitationCategory.SingleParty;
                CitationCategories[partyCategory] = CitationCategories[CitationCategory.Party];
            }

            // IsInRe and IsImplicitShortForm must be set before IsLongForm, because
            // IsLongFormCitation reads them.
            IsInRe = HasInRe();
            IsImplicitShortForm = HasIdOrIbid();
            IsLongForm = IsLongFormCitation();
        }

        /// <summary> Sets the indices for this <see cref="CaseCitation" />, if needed. </summary>
        private void SetIndices()
        {
            // If in main story then the obvious thing to do, otherwise need to look up into main story to
            // figure out where to place the beginning index with respect to the footnote sub index
            // once main story beginning index is discovered.
            if (_tokens?.Count > 0)
            {
                // Only tokens that carry story information can be placed. For other tokens both
                // indices stay UninitializedValue.
                var plus = _tokens?[0] as ISequentialTokenPlus;
                if (plus != null)
                {
                    if (plus.StoryType == EStoryType.Main)
                    {
                        // For citations in the main story, FootnoteSubIndex stays
                        // UninitializedValue (-1), so they sort before footnote citations anchored
                        // at the same index.
                        BeginningIndex = plus.TextIndex;
                    }
                    else if (plus.StoryType == EStoryType.Footnote || plus.StoryType == EStoryType.Endnote)
                    {
                        // The code walks backward from the first token to the nearest token that
                        // carries an anchor, which is the point where the footnote or endnote is
                        // attached.
                        var wayback = plus;
                        while (wayback != null && wayback.Anchor == null)
                        {
                            wayback = wayback.Previous as ISequentialTokenPlus;
                        }

                        // If no anchor is found, both indices stay UninitializedValue.
                        if (wayback != null)
                        {
                            ISequentialTokenPlus backToMain = null;
                            wayback.Anchor.HostingTokens?.TryGetValue(EStoryType.Main, out backToMain);

                            if (backToMain != null)
                            {
                                // A footnote citation is ordered by where its anchor sits in the
                                // main story, and then by its own position inside the note.
                                BeginningIndex = backToMain.TextIndex;
                                FootnoteSubIndex = plus.TextIndex;
                            }
                            else
                            {
                                // The anchor has no main-story host, so the citation falls back to
                                // its own story index, and FootnoteSubIndex stays unset.
                                BeginningIndex = plus.TextIndex;
                            }
                        }
                    }
                }
            }
        }

        /// <summary> Perfors the Id or Ibid check for this <see cref="CaseCitation" />. </summary>
        /// <returns> True if this is an Id or Ibid; otherwise false. </returns>
        private bool HasIdOrIbid()
        {
            if (Tokens?.Count > 0)
            {
                var beginning = Tokens[0];
                if (beginning != null)
                {
                    // The whole first token must equal "id" or "ibid", ignoring case. A token with
                    // other characters attached does not match.
                    return ImplicitShortForms.Contains(beginning.Text);
                }
            }

            return false;
        }

        /// <summary> Performs the "In re" analysis for this <see cref="CaseCitation" />. </summary>
        private bool HasInRe()
        {
            // At least two tokens are needed. The first must be "In" and the second "Re", both
            // compared ignoring case.
            if (Tokens?.Count >= 2)
            {
                var first = Tokens[0];
                var two = Tokens[1];

                return string.Equals(first.Text, "In", StringComparison.CurrentCultureIgnoreCase) &&
                       string.Equals(two.Text, "Re", StringComparison.CurrentCultureIgnoreCase);
            }

            return false;
        }

        /// <summary> Categories that are excluded. </summary>
        private static readonly List<CitationCategory> Excluded = new List<CitationCategory> { CitationCategory.SingleParty };

        /// <summary> Performs the long form citation analysis. </summary>
        private bool IsLongFormCitation()
        {
            // An Id or Ibid citation, or one with a SingleParty component, is never long form,
            // whatever else it contains. Otherwise it is long form when it is In re, belongs to a
            // LegislationOrRule or Custom authority, or has every category of one of the three
            // groups below.
            return !IsImplicitShortForm && !HasAtLeastOneCategory(Excluded) &&
                   (IsInRe ||
                    AuthorityClass == AuthorityClass.LegislationOrRule ||
                    AuthorityClass == AuthorityClass.Custom ||
                    HasCategories(ReporterLongForm) ||
                    HasCategories(DocketNumberLongForm) ||
                    HasCategories(DatabaseIdentifierLongForm));
        }

        /// <summary> Groups of categories for short forms. </summary>
        private static readonly List<CitationCategory> ReporterLongForm = new List<CitationCategory>
            {
                CitationCategory.MultipleParty, CitationCategory.CourtNameAndDate, CitationCategory.Reporter
            };

        /// <summary> Groups of categories for short forms. </summary>
        private static readonly List<CitationCategory> DocketNumberLongForm = new List<CitationCategory>
            {
                CitationCategory.MultipleParty, CitationCategory.CourtNameAndDate, CitationCategory.DocketNumber,
            };

        /// <summary> Groups of categories for short forms. </summary>
        private static readonly List<CitationCategory> DatabaseIdentifierLongForm = new List<CitationCategory>
            {
                CitationCategory.MultipleParty, CitationCategory.CourtNameAndDate, CitationCategory.DatabaseIdentifier,
            };

        /// <summary> Map from token categories to <see cref="CitationCategory" />. </summary>
        private static readonly OrderedDictionary Categories = new OrderedDictionary
            {
                { "NameOfCaseParty", CitationCategory.Party },
                { "UsCitationDbIdAndERN", CitationCategory.DatabaseIdentifier },
                { "UsCitationCourt&Date", CitationCategory.CourtNameAndDate },
                { "UsCitationReporter", CitationCategory.Reporter },
                { "DistinctShortName", CitationCategory.DistinctShortName },
                { "UsCitationDocketNbrCandidate", CitationCategory.DocketNumber }
            };

        #region Grammar Grouping Map

        /// <summary> Map from NLP grammar GroupNameId based on
        /// <see cref="MicroEngineGroupNames.GroupsByGroup" /> by <see cref="EGroupName" />.UsRefCaseFull to
        /// <see cref="AuthorityClass" />.
        /// </summary>
        private static readonly Dictionary<string, AuthorityClass> GroupNameIdToAuthorityClass = new Dictionary<string, AuthorityClass>
            {
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseFull].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseTreatmentFull].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseTreatmentCandidate].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseCandidate].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseSectionFull].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseSectionCandidate].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefCaseSectionTreatmentCandidate].GroupNameId, AuthorityClass.Case },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefRuleRegulationFull].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefRuleRegulationSectionCandidate].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefRuleRegulationSectionFull].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteFull].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteCandidate].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefRuleRegulationCandidate].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteSectionCandidate].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteSectionFull].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteSectionTreatmentCandidate].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefStatuteSectionTreatmentFull].GroupNameId, AuthorityClass.LegislationOrRule },
                { MicroEngineGroupNames.GroupsByGroup[EGroupName.UsRefPromptedSearchTextCandidate].GroupNameId, AuthorityClass.Custom }
            };

        #endregion

        #endregion

        #region Core Analysis

        /// <summary> Performs the analysis for this <see cref="CaseCitation" />. </summary>
        private void Analyze()
        {
            // Components must exist before the whole-case checks and the reporter list read them.
            CategorizeComponents();
            CategorizeWholeCase();
            // The reporter texts seed AssociatedReporters, which CompareReporters and
            // CitationLookups then use.
            AssociatedReporters.AddAllNotNullOrEmpty(CitationReporters());
            SetIndices();
        }

        #endregion

        #region Comparing Citations

        /// <summary> Determines whether this <see cref="CaseCitation" /> is the same as the given citation. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if the two are considered equal; otherwise false. </returns>
        public bool IsSameCitation(CaseCitation otherCitation)
        {
            // A null argument throws instead of returning false.
            if (otherCitation != null)
            {
                if (_tokens == null || otherCitation._tokens == null)
                {
                    return false;
                }

                // Citations from different authority classes never match, even when their text is
                // identical.
                if (AuthorityClass != otherCitation.AuthorityClass)
                {
                    return false;
                }

                // Text that is identical apart from case is a match at once, and the name and
                // reporter checks are skipped.
                if (PreCheck(otherCitation))
                {
                    return true;
                }

                // The positional token comparison is used only when both citations are In re. If
                // only one is, the party comparison below decides.
                if (IsInRe && otherCitation.IsInRe)
                {
                    if (!CompareCaseNamesInRe(otherCitation))
                    {
                        return false;
                    }
                }
                else if (!CompareCaseNames(otherCitation))
                {
                    return false;
                }

                // Reporters are compared only after the names agree. Citations where either side
                // has no reporters pass this step.
                if (!CompareReporters(otherCitation))
                {
                    return false;
                }

                return true;
            }

            throw new ArgumentNullException(nameof(otherCitation));
        }

        /// <summary> Performs a pre-check before other more specific checks. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if the check is valid. </returns>
        private bool PreCheck(CaseCitation otherCitation)
        {
            return string.Equals(AsText, otherCitation.AsText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary> Performs a check for Id and Ibids of <see cref="CaseCitation" />. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if the check is valid. </returns>
        private bool CheckId(CaseCitation otherCitation)
        {
            // This applies only when exactly one of the two is an implicit short form. When both
            // are, or neither is, the result is false.
            if (IsImplicitShortForm != otherCitation.IsImplicitShortForm)
            {
                var idCitation = IsImplicitShortForm ? this : otherCitation;
                var ibidCitation = ReferenceEquals(this, idCitation) ? otherCitation : this;
                // An implicit short form with no reporter matches any citation. With a reporter,
                // the reporters must agree.
                if (idCitation.HasCategory(CitationCategory.Reporter))
                {
                    return ibidCitation.CompareSimpleComponents(CitationCategory.Reporter, idCitation);
                }

                return true;
            }

            return false;
        }

        /// <summary> Performs a comparison of case names for two <see cref="CaseCitation" />s. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if the comparison is valid. </returns>
        public bool CompareCaseNames(CaseCitation otherCitation)
        {
            if (otherCitation != null)
            {
                // Both citations need party components; otherwise the names never match.
                if (HasCategory(CitationCategory.Party) && otherCitation.HasCategory(CitationCategory.Party))
                {
                    // Party 3 v X
                    if (PossibleShortNameMatch(otherCitation))
                    {
                        // PossibleShortNameMatch guarantees that exactly one side has a
                        // DistinctShortName and the other has a SingleParty. The first short name
                        // is compared with the first party as whole text, ignoring case.
                        var shortName = HasCategory(CitationCategory.DistinctShortName) ? this : otherCitation;
                        var partyName = ReferenceEquals(this, shortName) ? otherCitation : this;

                        return string.Equals(shortName.CitationCategories[CitationCategory.DistinctShortName][0].ConformedText,
                                             partyName.CitationCategories[CitationCategory.Party][0].ConformedText,
                                             StringComparison.OrdinalIgnoreCase);
                    }

                    // Full Name < Short Name
                    var smaller = NumParties < otherCitation.NumParties ? this : otherCitation;
                    // On equal party counts, otherCitation is taken as the smaller one, so its
                    // parties are the ones that must all be found.
                    var bigger = smaller.Equals(this) ? otherCitation : this;

                    return CheckParties(bigger, smaller);
                }

                return false;
            }

            throw new ArgumentNullException(nameof(otherCitation));
        }

        /// <summary> Performs a case name comparison in the Im Re category. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if the comparison is valid. </returns>
        public bool CompareCaseNamesInRe(CaseCitation otherCitation)
        {
            var foundInRe = false;
            // Both citations need more than three tokens. Comparison starts at index 2, after "In"
            // and "Re".
            if (otherCitation != null && Tokens.Count > 3 && otherCitation.Tokens.Count > 3)
            {
                // Get all In re Case names between each other
                var index = 2;
                // Tokens are compared in the same positions. Any difference ends the loop with
                // false.
                do
                {
                    var ourName = Tokens[index];
                    var theirName = otherCitation.Tokens[index];

                    // A reporter, or a comma right before one, on either side marks the end of the
                    // name. If that happens at index 2, no name was compared and the result is
                    // false.
                    if (ourName.HasCategory("UsCitationReporter") ||
                        IsNameOfCaseSeparator(ourName) ||
                        theirName.HasCategory("UsCitationReporter") ||
                        IsNameOfCaseSeparator(theirName))
                    {
                        // We found a reporter or a case name separator, so cease looking
                        break;
                    }

                    foundInRe = string.Equals(ourName.Text, theirName.Text, StringComparison.CurrentCultureIgnoreCase);
                    ++index;
                }
                while (foundInRe && index < Tokens.Count && index < otherCitation.Tokens.Count);
            }

            return foundInRe;
        }

        /// <summary> Determines whether closest match for the given token represents a case name separator. </summary>
        /// <param name="token"> The token to evaluate. </param>
        /// <returns> True if the closest match for the given token represents a case name separator. </returns>
        private bool IsNameOfCaseSeparator(ISequentialToken token)
        {
            // Only a comma followed directly by a reporter counts. Commas inside a name do not end
            // it.
            return token.IsTextEqual(Characters.Coma.ToString()) && token.Next != null &&
                   token.Next.HasCategory("UsCitationReporter");
        }

        /// <summary> Performs a comparison of single party in a list of parties. </summary>
        /// <param name="largerCitation"> The larger of the two <see cref="CaseCitation" /> to compare with. </param>
        /// <param name="smallerCitation"> The smaller of the two <see cref="CaseCitation" /> to compare with. </param>
        /// <returns> True if the comparison is valid. </returns>
        private bool CheckParties(CaseCitation largerCitation, CaseCitation smallerCitation)
        {
            // Every party of the smaller citation must match some party of the larger one. Extra
            // parties in the larger one are ignored. A smaller citation with no parties passes.
            foreach (var partyOne in smallerCitation.GetCitationComponents(CitationCategory.Party))
            {
                var foundMatch = false;
                foreach (var partyTwo in largerCitation.GetCitationComponents(CitationCategory.Party))
                {
                    if (IsSameParty(partyOne, partyTwo))
                    {
                        foundMatch = true;
                        break;
                    }
                }

                if (!foundMatch)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary> Performs a comparison of the words in each party. </summary>
        /// <param name="partyOne"> The first part to compare with. </param>
        /// <param name="partyTwo"> The second party to compare with. </param>
        /// <returns> True if the comparison is valid. </returns>
        private bool IsSameParty(CitationComponent partyOne, CitationComponent partyTwo)
        {
            // Parties with the same conformed text match, ignoring case.
            if (string.Equals(partyOne.ConformedText, partyTwo.ConformedText, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // On equal token counts, partyTwo is taken as the larger party.
            var larger = partyOne.Tokens.Count > partyTwo.Tokens.Count ? partyOne : partyTwo;
            var smaller = ReferenceEquals(larger, partyOne) ? partyTwo : partyOne;

            // Every word of the shorter party must appear somewhere in the longer one.
            foreach (var sWord in smaller.ConformedWords)
            {
                var foundWord = false;
                foreach (var lWord in larger.ConformedWords)
                {
                    if (string.Equals(sWord, lWord, StringComparison.OrdinalIgnoreCase))
                    {
                        foundWord = true;
                        break;
                    }
                }
                if (!foundWord)
                {
                    return false;
                }
            }

            // The shorter text must also appear as a contiguous run. For example, "Smith" matches
            // "John Smith", but "Smith John" does not match "John Smith".
            return larger.ConformedText.IndexOf(smaller.ConformedText, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary> Performs a check to see if we have one short name and one long name so we can perform
        /// a short name comparison. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if there is only one short name and one long name. </returns>
        private bool PossibleShortNameMatch(CaseCitation otherCitation)
        {
            // XOR requires the pairing in exactly one direction. If both citations have a short
            // name and a single party, this returns false and the party comparison is used
            // instead.
            return
                (HasCategory(CitationCategory.DistinctShortName) &&
                 otherCitation.HasCategory(CitationCategory.SingleParty)) ^
                (otherCitation.HasCategory(CitationCategory.DistinctShortName) && HasCategory(CitationCategory.SingleParty));
        }

        /// <summary> Performs the comparison of reporters. </summary>
        /// <param name="otherCitation"> The other citation to compare with. </param>
        /// <returns> True if there are no reporters or both reporters match within the comparison. </returns>
        public bool CompareReporters(CaseCitation otherCitation)
        {
            var numReporters = NumOccurrences(CitationCategory.Reporter);
            var otherNumReporters = otherCitation.NumOccurrences(CitationCategory.Reporter);
            // When either side has no reporter, the reporters cannot conflict, and the result is
            // true.
            if (numReporters > 0 && otherNumReporters > 0)
            {
                var foundReporter = false;
                var componentReporters = GetCitationComponents(CitationCategory.Reporter);
                var otherComponentReporters = otherCitation.GetCitationComponents(CitationCategory.Reporter);
                foreach (var reporter in componentReporters)
                {
                    // This is a substring test. It succeeds when a reporter text of this citation
                    // appears inside any of the other citation's associated reporters, ignoring
                    // case.
                    if (ContainsIgnoreCase(reporter.Text, otherCitation.AssociatedReporters, false))
                    {
                        foundReporter = true;
                        break;
                    }
                }

                if (!foundReporter)
                {
                    // The check is repeated in the other direction, so one overlap either way is
                    // enough.
                    foreach (var otherReporter in otherComponentReporters)
                    {
                        if (ContainsIgnoreCase(otherReporter.Text, AssociatedReporters, false))
                        {
                            foundReporter = true;
                            break;
                        }
                    }
                }

                return foundReporter;
            }

            return true;
        }

        /// <summary> Performs a case insensitive comparison for the given <see cref="CitationCategory" /> against the given citation. </summary>
        /// <param name="category"> The <see cref="CitationCategory" /> category to compare. </param>
        /// <param name="otherCitation"> The other <see cref="CaseCitation" /> to check against. </param>
        /// <returns> True if the check is valid. </returns>
        public bool CompareSimpleComponents(CitationCategory category, CaseCitation otherCitation)
        {
            var firstNumber = NumOccurrences(category);
            var secondNumber = otherCitation.NumOccurrences(category);
            // A category missing on either side is treated as agreement.
            if (firstNumber > 0 && secondNumber > 0)
            {
                // On equal counts, this citation is the smaller one.
                var smallerCitation = firstNumber <= secondNumber ? this : otherCitation;
                var largerCitation = ReferenceEquals(this, smallerCitation) ? otherCitation : this;

                return ContainsNecessaryComponents(
                    largerCitation.CitationCategories[category], smallerCitation.CitationCategories[category], category);
            }

            return true;
        }

        /// <summary> Compares the docker numbers based on pre-determined rules using <see cref="CitationCategory.DocketNumber" />. </summary>
        /// <param name="otherCitation"> The other <see cref="CaseCitation" /> to check against. </param>
        /// <returns> True if the comparison passes; otherwise false. </returns>
        public bool CompareDocketNumbers(CaseCitation otherCitation)
        {
            if (otherCitation != null)
            {
                var refOne = HasCategory(CitationCategory.Reporter);
                var refTwo = otherCitation.HasCategory(CitationCategory.Reporter);
                // When neither citation has a reporter, the docket numbers decide.
                if (!refOne && !refTwo)
                {
                    return CompareSimpleComponents(CitationCategory.DocketNumber, otherCitation);
                }

                // When both have reporters, docket numbers are not compared here.
                if (refOne && refTwo)
                {
                    return true;
                }

                var dnOne = HasCategory(CitationCategory.DocketNumber);
                var dnTwo = otherCitation.HasCategory(CitationCategory.DocketNumber);
                // When only one side has a reporter, they conflict only if the other side relies
                // on a docket number.
                return !(refOne && dnTwo) && !(refTwo && dnOne);
            }

            throw new ArgumentNullException(nameof(otherCitation));
        }

        #endregion

        #region Utilities

        /// <summary> Test to see if this <see cref="CaseCitation" /> has at least one of the categories. </summary>
        /// <param name="categories"> The categories to use that are based on
        /// <see cref="CitationCategory" />. </param>
        /// <returns> True if this <see cref="CaseCitation" /> has at least one category from the given collection. </returns>
        public bool HasAtLeastOneCategory(List<CitationCategory> categories)
        {
            if (categories != null)
            {
                foreach (var category in categories)
                {
                    if (HasCategory(category))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> Test to see if this <see cref="CaseCitation" /> has all of the given categories. </summary>
        /// <param name="categories"> The categories to use that are based on
        /// <see cref="CitationCategory" />. </param>
        /// <returns> True if this <see cref="CaseCitation" /> has one of each category from the given colleciton. </returns>
        public bool HasCategories(List<CitationCategory> categories)
        {
            if (categories != null)
            {
                foreach (var category in categories)
                {
                    if (!HasCategory(category))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary> Test to see if this <see cref="CaseCitation" /> has the given category. </summary>
        /// <param name="category"> The category to use based on <see cref="CitationCategory" />. </param>
        /// <returns> True if this <see cref="CaseCitation" /> has the given category. </returns>
        public bool HasCategory(CitationCategory category)
        {
            // Presence of the key is all that counts. A key holding an empty or null list still
            // reports true.
            return CitationCategories.ContainsKey(category);
        }

        /// <summary> Adds a <see cref="CitationComponent" /> based on the given collection of tokens. </summary>
        /// <param name="category"> The category based on <see cref="CitationCategory" />. </param>
        /// <param name="tokens"> The collection of tokens to base the component on. </param>
        private void AddCitationComponent(CitationCategory category, List<ISequentialToken> tokens)
        {
            List<CitationComponent> components;
            if (!CitationCategories.TryGetValue(category, out components))
            {
                // The first component of a category creates its list. Later ones are appended in
                // text order.
                CitationCategories[category] = components = new List<CitationComponent>();
            }
            // The token list itself is handed to the component, and CategorizeComponents clears
            // that list right after this call.
            components?.Add(new CitationComponent(tokens));
        }

        /// <summary> Tests to see if the smaller list is contained in the larger list
        /// based on the givem <see cref="CitationCategory" /> category. </summary>
        /// <param name="largerList"> The collection to compare with. </param>
        /// <param name="smallerList"> The list to use to test with the larger list. </param>
        /// <param name="category"> The category to use based on <see cref="CitationCategory" />. </param>
        /// <returns> True if the smaller list is contained in the larger list. </returns>
        public bool ContainsNecessaryComponents(List<CitationComponent> largerList, List<CitationComponent> smallerList, CitationCategory category)
        {
            // Starts false, so an empty smaller list returns false, and a null entry in it stops
            // the check with false.
            var isContained = false;
            if (largerList != null && smallerList != null)
            {
                foreach (var currentSmallSection in smallerList)
                {
                    isContained = false;
                    if (currentSmallSection != null)
                    {
                        foreach (var currentLargeSection in largerList)
                        {
                            if (currentLargeSection != null)
                            {
                                // Party components must match exactly, ignoring case. Containment
                                // is not enough.
                                if (category is CitationCategory.Party)
                                {
                                    if (!string.Equals(currentLargeSection.Text, currentSmallSection.Text, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }

                                    isContained = true;
                                    break;
                                }

                                // For other categories, a large entry that contains the small one
                                // is enough. When both lists are the same length, containment the
                                // other way also counts. For example, "F.3d" and "F.3d 10" match
                                // in either order.
                                if (currentLargeSection.Text.IndexOf(currentSmallSection.Text, 0, StringComparison.OrdinalIgnoreCase) != -1 ||
                                    (largerList.Count == smallerList.Count &&
                                     currentSmallSection.Text.IndexOf(currentLargeSection.Text, 0, StringComparison.OrdinalIgnoreCase) != -1))
                                {
                                    isContained = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Each smaller entry needs its own match. The first one without a match ends
                    // the check with false.
                    if (!isContained)
                    {
                        break;
                    }
                }
            }

            return isContained;
        }

        /// <summary> Appends the components of the given <see cref="CaseCitation" /> to the components of
        /// this <see cref="CaseCitation" />. </summary>
        /// <param name="tokens"> The tokens in the citation to add. </param>
        public void AddTokens(IList<ISequentialToken> tokens)
        {
            if (tokens != null)
            {
                foreach (var token in tokens)
                {
                    if (token != null)
                    {
                        // Null entries are skipped. Cached text, counts and categories are not
                        // rebuilt for the added tokens.
                        _tokens.Add(token);
                    }
                }
            }
        }

        /// <summary> Gets the parties in each <see cref="CaseCitation" /> where they mtach. </summary>
        /// <param name="otherCitation"> The other <see cref="CaseCitation" /> to check with. </param>
        /// <returns> The collection of <see cref="CitationComponent" />s. </returns>
        public HashSet<CitationComponent> GetMatchingParties(CaseCitation otherCitation)
        {
            if (otherCitation != null)
            {
                var components = new HashSet<CitationComponent>();
                // Matches are collected only when the other citation has two or more parties.
                if (otherCitation.HasCategory(CitationCategory.MultipleParty))
                {
                    foreach (var partyOne in otherCitation.GetCitationComponents(CitationCategory.Party))
                    {
                        foreach (var partyTwo in GetCitationComponents(CitationCategory.Party))
                        {
                            if (IsSameParty(partyOne, partyTwo))
                            {
                                // Both sides of each matching pair are added. The set removes
                                // repeats across pairs.
                                components.Add(partyOne);
                                components.Add(partyTwo);
                            }
                        }
                    }
                }

                // No match returns null, not an empty set.
                return components.Count > 0 ? components : null;
            }

            throw new ArgumentNullException(nameof(otherCitation));
        }

        /// <summary> Returns a collection of <see cref="CitationComponent" />s based on the given <see cref="CitationCategory" />. </summary>
        /// <param name="category"> The category to use based on <see cref="CitationCategory" />. </param>
        /// <returns> The collection of components found based on the given category. If one is not found, it will be an empty list. </returns>
        public List<CitationComponent> GetCitationComponents(CitationCategory category)
        {
            List<CitationComponent> components;
            if (!CitationCategories.TryGetValue(category, out components))
            {
                // A new empty list is returned when the category is absent, so adding to it does
                // not change this citation.
                components = new List<CitationComponent>();
            }

            return components;
        }

        /// <summary> Gets the reporters used in this <see cref="CaseCitation" />. </summary>
        /// <returns> The list of text found. </returns>
        public List<string> CitationReporters()
        {
            var reporters = new List<string>();
            List<CitationComponent> components;
            if (CitationCategories.TryGetValue(CitationCategory.Reporter, out components))
            {
                foreach (var component in components)
                {
                    reporters.Add(component.Text);
                }
            }

            return reporters;
        }

        /// <summary> Gets the lookups for this <see cref="CaseCitation" /> based on its associated reporters
        /// and database identifiers. </summary>
        /// <returns> The collection of citation lookups. </returns>
        public List<CitationLookup> CitationLookups()
        {
            var lookups = new List<CitationLookup>();
            if (AssociatedReporters.Count > 0)
            {
                // Each associated reporter becomes a Reporter lookup. They come first, followed by
                // the DatabaseIdentifier lookups.
                lookups.AddRange(AssociatedReporters
                                     .Select(reporter => new CitationLookup
                                         {
                                             Type = CitationLookupType.Reporter,
                                             Value = reporter
                                         }));
            }

            List<CitationComponent> components;
            if (CitationCategories.TryGetValue(CitationCategory.DatabaseIdentifier, out components))
            {
                lookups.AddRange(components.Select(component => new CitationLookup { Type = CitationLookupType.DatabaseIdentifier, Value = component.Text }));
            }

            return lookups;
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <returns>
        /// An integer that indicates whether the current object is before, after, or in the same position as the <paramref name="otherCitation" /> parameter in the sort order. Return negative if other is null that is less than zero.
        /// </returns>
        /// <param name="otherCitation">Citation that we will be comparing to </param>
        public int CompareTo(CaseCitation otherCitation)
        {
            if (otherCitation != null)
            {
                // Citations with the same anchor position are ordered by their place inside the
                // note. Main-story citations there have -1 and come first.
                if (BeginningIndex.CompareTo(otherCitation.BeginningIndex) == 0)
                {
                    return FootnoteSubIndex.CompareTo(otherCitation.FootnoteSubIndex);
                }

                return BeginningIndex.CompareTo(otherCitation.BeginningIndex);
            }

            // A null argument sorts after this citation, because the result is -1.
            return UninitializedValue;
        }

        #endregion

        #region Equality

        /// <summary> Determines whether the given string is contained in the given hashset. The match is case insensitive. </summary>
        /// <param name="text"> The text to search for. </param>
        /// <param name="dataSet"> The collection of strings to search in. </param>
        /// <param name="fullMatch"> True if the text has to fully match; otherwise, false if a "indexOf" will be used for token sequence checking. </param>
        public static bool ContainsIgnoreCase(string text, HashSet<string> dataSet, bool fullMatch)
        {
            // Null or empty text never matches.
            if (dataSet != null && !string.IsNullOrEmpty(text))
            {
                foreach (var data in dataSet)
                {
                    if (data != null)
                    {
                        if (fullMatch)
                        {
                            if (!string.Equals(text, data, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            return true;
                        }

                        // In partial mode, the stored entry must contain the text, not the other
                        // way round. For example, "F.3d" is found in "5 F.3d".
                        if (data.IndexOf(text, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Overrides

        /// <summary> Returns the string represenation of this <see cref="CaseCitation" />. </summary>
        /// <returns> The string that represents this <see cref="CaseCitation" />. </returns>
        public override string ToString()
        {
            return "Citation: " + AsText;
        }

        #endregion

        #region Nested Types

        /// <summary> The categories of the components found in a citation. </summary>
        public enum CitationCategory
        {
            None = 0,
            ShortForm = 1,
            LongForm = 2,
            DistinctShortName = 3,
            Reporter = 4,
            CourtNameAndDate = 5,
            Party = 6,
            SingleParty = 7,
            MultipleParty = 8,
            DocketNumber = 9,
            DatabaseIdentifier = 10,
        }

        #endregion
    }
}
