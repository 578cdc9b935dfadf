using Symenex.DocumentAnalysis.Core.Common;
using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.DocumentAnalysis.DataLayer;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults
{
    #region MelsatixTokenResults + UsageQualityCheckResults
    /// <summary>
    /// Base class to simplify the creation of token results with appropriate categories and messages and logic.
    /// </summary>
    abstract class MelsatixTokenResultBase<TChildResult> : TokenResult
        where TChildResult : ITokenResult
    {
        /// <summary>
        /// Holds unique messages.
        /// </summary>
        private HashSet<string> InternalMessageCoalesced
        {
            get;
        } = new HashSet<string>();

        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        internal MelsatixTokenResultBase(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.None)
            : base(textSource, null, null, message, resultSeverity)
        {
            CategoryGroupName = categoryGroupName;
            // Throws if the group has no entry in GroupsByGroup, so only registered groups can be
            // used.
            GroupNameId = MicroEngineGroupNames.GroupsByGroup[categoryGroupName].GroupNameId;
            CoalesceMessage(message);
            // Display text falls back to the text source; rich text is kept as WordML, plain text
            // is joined from the tokens.
            SetDisplayText(displayText ?? textSource);

            // A leading phrase with no tokens is treated as no text source at all, so every source
            // is dropped rather than kept empty.
            if (TextSources != null && TextSources.Count > 0)
            {
                if (TextSources[0].Tokens == null || TextSources[0].Tokens.Count == 0)
                {
                    TextSources.Clear();
                }
            }
        }

        /// <summary>
        /// Encapsulates the child creation logic for results with categories not directly representing a child instance --
        /// for example, when the category is something like BodyDocumentSectionAbbreviation, which represents a condition,
        /// not a specific instance; the result should have two children - one for BodyDocumentInstance, one for
        /// SynopsisDocumentInstance.
        /// </summary>
        /// <returns></returns>
        protected abstract TChildResult CreateChildResult(List<IToken> textSource, EGroupName categoryGroup);

        /// <summary>
        /// The category group of the result.
        /// </summary>
        private EGroupName CategoryGroupName
        {
            get;
        }

        /// <summary>
        /// Gets a single Message from all messages coalesced from the various overloads.
        /// </summary>
        protected string MessageCoalesced => string.Join("\n- ", InternalMessageCoalesced);

        /// <summary>
        /// Gets the number of unique messages coalesced.
        /// </summary>
        protected int MessageCoalescedCount => InternalMessageCoalesced?.Count ?? 0;

        /// <summary>
        /// Sets the text of the result by aggregating tokens, and whether the result is WordML bsaed on the tokens.
        /// </summary>
        public void SetDisplayText(IEnumerable<IToken> displayText)
        {
            if (displayText != null)
            {
                var paragraph = new Paragraph(displayText);

                if (paragraph.IsRichText)
                {
                    Text = paragraph.ToXml();
                    TextIsWordML = true;
                }
                else
                {
                    Text = TokenHelper.GetCombinedText(displayText);
                    TextIsWordML = false;
                }
            }
        }

        /// <summary>
        /// Creates a text source from the tokens aggregated from each subject provided.
        /// Phrase is anchored.
        /// </summary>
        protected IEnumerable<ITokenResultPhrase> AddSubjectsToTextSources(IEnumerable<ISubject> subjects)
        {
            // Returns null, not an empty list, when subjects is null.
            List<ITokenResultPhrase> tokenResultPhrases = null;

            if (subjects != null)
            {
                tokenResultPhrases = new List<ITokenResultPhrase>();
                foreach (var subject in subjects)
                {
                    if (subject != null)
                    {
                        ITokenResultPhrase tokenResultPhrase = AddSubjectToTextSources(subject);
                        if(tokenResultPhrase != null)
                        {
                            tokenResultPhrases.Add(tokenResultPhrase);
                        }
                    }
                }
            }

            return tokenResultPhrases;
        }

        /// <summary>
        /// Creates a text source from the tokens aggregated for the specified subject.
        /// Phrase is anchored.
        /// </summary>
        protected ITokenResultPhrase AddSubjectToTextSources(ISubject subject)
        {
            ITokenResultPhrase tokenResultPhrase = null;

            if (subject?.Tokens != null)
            {
                tokenResultPhrase = AddToTextSources(subject.Tokens);
            }
            return tokenResultPhrase;
        }

        /// <summary>
        /// Adds a new text source aggregating the specified tokens. 
        /// Phrase is anchored.
        /// </summary>
        protected ITokenResultPhrase AddToTextSources(IEnumerable<IToken> tokens)
        {
            ITokenResultPhrase tokenResultPhrase = null;
            if (tokens != null)
            {
                // Null tokens are skipped; an empty list still yields a phrase that is added to
                // the text sources.
                List<IToken> phraseTokens = new List<IToken>();
                foreach (var token in tokens)
                {
                    if (token != null)
                    {
                        phraseTokens.Add(token);
                    }
                }
                tokenResultPhrase = new TokenResultPhrase() { Tokens = phraseTokens };
                TextSources.Add(tokenResultPhrase);                
            }

            return tokenResultPhrase;
        }

        /// <summary>
        /// Adds child results for each of the subjects aggregated and optionally sorts them.
        /// </summary>
        /// <param name="subjects">The subjects to aggragate as results.</param>
        /// <param name="comparison">Optional. A sort to apply to the child results.</param>
        /// <param name="meetsCriteria">Optional. A test that must pass for the subject to be aggregated.</param>
        /// <returns>Last result from the set when created, if any. Otherwise null.</returns>
        protected TChildResult AddSubjectsToChildren(
            IEnumerable<ISubject> subjects,
            Comparison<ITokenResult> comparison = null,
            Predicate<ISubject> meetsCriteria = null)
        {
            TChildResult lastChild = default(TChildResult);
            // Children are only added when this result already has a text source, so a result with
            // no text never gets children.
            if (subjects != null && TextSources.Count > 0)
            {
                foreach (var subject in subjects)
                {
                    if (subject != null && (meetsCriteria == null || meetsCriteria(subject)))
                    {
                        // Each child uses this result's own category, and the return value is only
                        // the last child added.
                        lastChild = AddSubjectToChildren(subject, CategoryGroupName);
                    }
                }

                if (comparison != null)
                {
                    // The sort covers all children, including any added before this call.
                    Children?.Sort(comparison);
                }
            }

            return lastChild;
        }

        /// <summary>
        /// Adds a new result categorized b the specified group to Children.
        /// </summary>
        protected TChildResult AddSubjectToChildren(ISubject subject, EGroupName categoryGroup, string message = null)
        {
            TChildResult child = default(TChildResult);
            if (subject != null)
            {
                child = AddToChildren(subject.Tokens, categoryGroup, message);
            }
            return child;
        }

        /// <summary>
        /// Adds a new result categorized b the specified group to Children.
        /// </summary>
        protected TChildResult AddToChildren(IEnumerable<IToken> instanceTokens, EGroupName categoryGroup, string message = null, TokenResultSeverity severity = TokenResultSeverity.None)
        {
            TChildResult child = default(TChildResult);
            if (instanceTokens != null)
            {
                child = CreateChildResult(new List<IToken>(instanceTokens), categoryGroup);
                if (child != null)
                {
                    child.Message = message;
                    // A child's non-blank message is also merged into the parent's unique message
                    // set.
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        InternalMessageCoalesced.Add(message);
                    }
                    if (Children == null)
                    {
                        Children = new List<ITokenResult>();
                    }
                    Children.Add(child);
                }
            }
            return child;
        }

        /// <summary>
        /// Coalesces messages into a single message.
        /// </summary>
        protected void CoalesceMessage(string message)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                InternalMessageCoalesced.Add(message);
            }
        }
    }

    /// <summary>
    /// A token result indicating the table header of a table of abbreviatins in a footnote in the body of the DocumentSection.
    /// </summary>
    class BodyDocumentSectionAbbreviation : TokenResult
    {
        public BodyDocumentSectionAbbreviation(List<IToken> textSource, string message = null)
            : base(textSource, MicroEngineGroupNames.GroupsByGroup[EGroupName.Abbreviations_BodyDocumentSectionAbbreviation].GroupNameId, null, message)
        {
            // These section results are fixed at Info severity and hold no children.
            Severity = TokenResultSeverity.Info;
        }
    }
	
	/// <summary>
    /// A token result indicating the table header of a table of abbreviatins in a footnote in the synopsis of the DocumentSection.
    /// </summary>
    class SynopsisDocumentSectionAbbreviation : TokenResult
    {
        public SynopsisDocumentSectionAbbreviation(List<IToken> textSource, string message = null)
            : base(textSource, MicroEngineGroupNames.GroupsByGroup[EGroupName.Abbreviations_SynopsisDocumentSectionAbbreviation].GroupNameId, null, message)
        {
            Severity = TokenResultSeverity.Info;
        }
    }
	
	/// <summary>
    /// A token result indicating the table header of a table of abbreviatins in a footnote in the Executive Summary of the DocumentSection.
    /// </summary>
    class ExecutiveSummaryDocumentSectionAbbreviation : TokenResult
    {
        public ExecutiveSummaryDocumentSectionAbbreviation(List<IToken> textSource, string message = null)
            : base(textSource, MicroEngineGroupNames.GroupsByGroup[EGroupName.Abbreviations_ExecutiveSummaryDocumentSectionAbbreviation].GroupNameId, null, message)
        {
            Severity = TokenResultSeverity.Info;
        }
    }

    class CollidingDefinitionQualityCheckResult : UsageQualityCheckResultBase
    {
        public CollidingDefinitionQualityCheckResult(List<IToken> textSource, EGroupName categoryGroupName, IEnumerable<IToken> displayText = null, string message = null, TokenResultSeverity resultSeverity = TokenResultSeverity.Error)

            : base(textSource, categoryGroupName, displayText, message, resultSeverity, false)
        {
        }
    }

    class UnknownAbbreviationUsageQualityCheckResult : UsageQualityCheckResultBase
    {
        public UnknownAbbreviationUsageQualityCheckResult(List<IToken> textSource, EGroupName categoryGroupName, IEnumerable<IToken> displayText = null, string message = null, TokenResultSeverity resultSeverity = TokenResultSeverity.Warning)

            : base(textSource, categoryGroupName, displayText, message, resultSeverity, false)
        {
        }
    }

    /// <summary>
    /// Define "Definition|Table|Footnote|Document Abbreviations" result based on the Subject guid of the shared instance.
    /// </summary>
    class TableFootnoteDocumentAbbreviationsResult : MelsatixTokenResultBase<ITokenResult>
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="subjectInstances">Required. Must not be null. This should be the collection of instances associated with a usage, not the instances associated with the token.</param>
        /// <param name="categoryGroupName">Required. The category group of the result.</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. Defaults to null</param>
        public TableFootnoteDocumentAbbreviationsResult(
            IEnumerable<ISubjectInstance> subjectInstances, 
            EGroupName categoryGroupName, 
            IEnumerable<IToken> displayText = null, 
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.None)
            : base(null, categoryGroupName, displayText, message, resultSeverity)
        {
            if (subjectInstances == null)
            {
                throw new ArgumentNullException();
            }

            // Each instance adds its own phrase, so one text source per usage instance.
            foreach (var subjectInstance in subjectInstances)
            {
                AddToTextSources(subjectInstance.Tokens);
            }
        }

        /// <summary>
        /// Creates a child result corresponding to the specified categoryGroup.
        /// </summary>
        protected override ITokenResult CreateChildResult(List<IToken> textSource, EGroupName categoryGroup)
        {
            // Any category other than the three section groups throws, unlike the usage results,
            // which return null.
            switch (categoryGroup)
            {
                case EGroupName.Abbreviations_SynopsisDocumentSectionAbbreviation:
                    return new SynopsisDocumentSectionAbbreviation(textSource);

                case EGroupName.Abbreviations_ExecutiveSummaryDocumentSectionAbbreviation:
                    return new ExecutiveSummaryDocumentSectionAbbreviation(textSource);

                case EGroupName.Abbreviations_BodyDocumentSectionAbbreviation:
                    return new BodyDocumentSectionAbbreviation(textSource);

                default:
                    throw new ArgumentException($@"Invalid {nameof(categoryGroup)}: {categoryGroup}");
            }
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class TableFootnoteUsageQualityCheckResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        public TableFootnoteUsageQualityCheckResult(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.Warning)
            : base(textSource, categoryGroupName, displayText, message, resultSeverity)
        {
            DiagnosticMessage = "THIS IS diagnostic message TEST";
        }
    }

    class InlineUsageQualityCheckResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        public InlineUsageQualityCheckResult(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.Warning)
            : base(textSource, categoryGroupName, displayText, message, resultSeverity)
        {
        }
    }

    /// <summary>
    /// LOA Usage QC Result - not serialized with web service results
    /// </summary>
    class LoaUsageQualityCheckResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        public LoaUsageQualityCheckResult(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.Warning)
            : base(textSource, categoryGroupName, displayText, message, resultSeverity)
        {
        }
    }

    /// <summary>
    /// Master List Usage QC Result - expected NOT serialized in web service results
    /// </summary>
    class MasterListUsageQualityCheckResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        /// <param name="splitScreen">Optional. true to create a child result for each definition, false to aggregate text into a single result.</param>
        public MasterListUsageQualityCheckResult(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.Warning,
            bool splitScreen = false)
            : base(textSource, categoryGroupName, displayText, message, resultSeverity, splitScreen)
        {
        }
    }


    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    abstract class UsageQualityCheckResultBase : MelsatixTokenResultBase<IUsageQualityCheckResult>, IUsageQualityCheckResult
    {
        /// <summary>
        /// Goes to a split screen for every external definition result if true. False if not.
        /// </summary>
        protected readonly bool SplitScreen;

        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="categoryGroupName">Required. Must be a group name in the EGroupName.MelsatixSupportedGroupingsForTokenResults</param>
        /// <param name="displayText">Optional. List of tokens holding the text to replace textSource in textSource[0].Text. If null, textSource will be used.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        /// <param name="resultSeverity">Optional. Defaults to success (no message).</param>
        /// <param name="splitScreen">Optional. true to create a child result for each definition, false to awgregate text from multiple definitions into a single result.</param>

        internal UsageQualityCheckResultBase(
            List<IToken> textSource,
            EGroupName categoryGroupName,
            IEnumerable<IToken> displayText = null,
            string message = null,
            TokenResultSeverity resultSeverity = TokenResultSeverity.Warning,
            bool splitScreen = true)
            : base(textSource, categoryGroupName, displayText, message, resultSeverity)
        {
            SplitScreen = splitScreen;
        }

        /// <inheritdoc/>
        [DataMember(EmitDefaultValue = false)]
        public string Message
        {
            get
            {
                // With zero or one message the text is returned as is; with two, "A" and "B", it
                // becomes "Multiple reasons exist:\n- A\n- B".
                return MessageCoalescedCount <= 1 ? MessageCoalesced : string.Join("\n- ", new[] { "Multiple reasons exist:", MessageCoalesced });
            }
            set
            {
                // The setter never replaces a message: it adds to the unique set, and blank or
                // whitespace values are ignored.
                CoalesceMessage(value);
            }
        }

        /// <summary>
        /// The last phrase within Text that should be anchored.
        /// </summary>
        public ITokenResultPhrase LastTokenResultPhrase => this.GetLastTokenResultPhrase();

        /// <summary>
        /// Creates a child result corresponding to the specified categoryGroup.
        /// </summary>
        protected override IUsageQualityCheckResult CreateChildResult(List<IToken> textSource, EGroupName categoryGroup)
        {
            switch (categoryGroup)
            {
                case EGroupName.Abbreviations_Abbreviate:
                    return new AbbreviateTokenResult(textSource);

                case EGroupName.Abbreviations_Expand:
                    return new ExpandTokenResult(textSource);

                case EGroupName.Abbreviations_DefineInline:
                    return new DefineInlineTokenResult(textSource);

                case EGroupName.Abbreviations_InconsistentAbbreviationInstance:
                    return new InconsistentAbbreviationInstanceTokenResult(textSource);

                case EGroupName.Abbreviations_InconsistentDescriptionInstance:
                    return new InconsistentDescriptionInstanceTokenResult(textSource);

                case EGroupName.Abbreviations_UnknownAbbreviationInstance:
                    return new UnknownAbbreviationInstanceTokenResult(textSource);

                default:
                    // Categories outside this list give no child, and AddToChildren then adds
                    // nothing and returns null.
                    return null;
            }
        }

        /// <summary>
        /// Adds a child AbbreviateTokenResult, instance tokens, with no message.
        /// </summary>
        /// <param name="instance">Required. the ISubjectInstance containing the tokens to highlight.</param>
        public virtual IUsageQualityCheckResult AddAbbreviateInstance(ISubjectInstance instance, string message = null)
        {
            return AddInstance(instance?.Tokens, EGroupName.Abbreviations_Abbreviate, message);
        }

        /// <summary>
        /// Adds a child DefineInlineQualityCheckResult, instance tokens, with no message.
        /// </summary>
        /// <param name="instance">Required. the ISubjectInstance containing the tokens to highlight.</param>
        public virtual IUsageQualityCheckResult AddDefineInlineInstance(ISubjectInstance instance, string message = null)
        {
            return AddInstance(instance?.Tokens, EGroupName.Abbreviations_DefineInline, message);
        }

        /// <summary>
        /// Adds a child ExpandTokenResult, instance tokens, with no message.
        /// </summary>
        /// <param name="instance">Required. the ISubjectInstance containing the tokens to highlight.</param>
        public virtual IUsageQualityCheckResult AddExpandInstance(ISubjectInstance instance, string message = null)
        {
            return AddInstance(instance?.Tokens, EGroupName.Abbreviations_Expand, message);
        }

        /// <summary>
        /// Adds a child UnknownAbbreviationInstanceTokenResult, instance tokens, with no message.
        /// </summary>
        /// <param name="instance">Required. the ISubjectInstance containing the tokens to highlight.</param>
        public virtual IUsageQualityCheckResult AddUnknownInstance(ISubjectInstance instance, string message = null)
        {
            return AddInstance(instance?.Tokens, EGroupName.Abbreviations_UnknownAbbreviationInstance, message);
        }

        /// <summary>
        /// Adds a child instance to Children, or adds the phrase to TextSources based on whether SplitScreen is true or false.
        /// </summary>
        /// <param name="instanceTokens">The tokens from the instance.</param>
        /// <param name="categoryGroupName">The specific type of result.</param>
        /// <param name="message">The optional message for the instance.</param>
        /// <returns>The last child created, null on failure.</returns>
        public virtual IUsageQualityCheckResult AddInstance(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message = null)
        {
            IUsageQualityCheckResult lastResult = null;
            if (instanceTokens != null)
            {
                // Split mode adds one child per instance; otherwise the instance tokens are
                // appended to this result's own text and its message merged.
                if (SplitScreen)
                {
                    lastResult = AddToChildren(instanceTokens, categoryGroupName, message);
                    // Severity of the parent only ever rises to that of its worst child; a milder
                    // child leaves it unchanged.
                    if (lastResult != null && lastResult.Severity > Severity)
                    {
                        Severity = lastResult.Severity;
                    }
                }
                else
                {
                    // Not a split screen presentation. Just append the new tokens to text source, coalescing the message.
                    AddToTextSources(instanceTokens).Anchor = false;
                    CoalesceMessage(message);
                    // Returns the parent itself, so callers get a non-null result in both modes
                    // whenever tokens are given.
                    lastResult = this;
                }
            }

            return lastResult;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class DefineInlineTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal DefineInlineTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_DefineInline, null, message, TokenResultSeverity.Warning)
        {
            // Set again after the base call so the severity is Warning whatever the base
            // constructor assigns.
            Severity = TokenResultSeverity.Warning;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class AbbreviateTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal AbbreviateTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_Abbreviate, null, message, TokenResultSeverity.Warning)
        {
            Severity = TokenResultSeverity.Warning;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class ExpandTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal ExpandTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_Expand, null, message, TokenResultSeverity.Warning)
        {
            Severity = TokenResultSeverity.Warning;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class InconsistentAbbreviationInstanceTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal InconsistentAbbreviationInstanceTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_InconsistentAbbreviationInstance, null, message, TokenResultSeverity.Warning)
        {
            Severity = TokenResultSeverity.Warning;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class InconsistentDescriptionInstanceTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal InconsistentDescriptionInstanceTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_InconsistentDescriptionInstance, null, message, TokenResultSeverity.Warning)
        {
            Severity = TokenResultSeverity.Warning;
        }
    }

    /// <summary>
    /// Base class to simplify the creation of TokenResultBase classes with related children and messages. 
    /// Failure(negative) Result categories are exclusionary:  Pass, but not double negative negated fail.
    /// </summary>
    class UnknownAbbreviationInstanceTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="textSource">Required. Should be the list of tokens encapsulating the phrase to which the token result applies.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        internal UnknownAbbreviationInstanceTokenResult(
            List<IToken> textSource,
            string message = null)
            : base(textSource, EGroupName.Abbreviations_UnknownAbbreviationInstance, null, message, TokenResultSeverity.Warning)
        {
            Severity = TokenResultSeverity.Warning;
        }
    }

    class DocumentTableDefinitionIssueTokenResult : UsageQualityCheckResultBase
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="table">Required. The table whose heading, or else first row, supplies the text of the result.</param>
        /// <param name="message">Optional. The default result message for subsequent child results where the result does not provide a specific message.</param>
        public DocumentTableDefinitionIssueTokenResult(IDocumentTable table, string message = null)
            : base(null, EGroupName.Abbreviations_DocumentDefinitionsTable, null, message, TokenResultSeverity.Warning, false)
        {
            // Heading tokens are preferred; the first row is used only when the heading is null or
            // empty.
            var tokens = table.HeadingTokens != null && table.HeadingTokens.Any() ? 
                new List<IToken>(table.HeadingTokens) : 
                new List<IToken>(table.FirstRowTokens);
            SetDisplayText(tokens);
            // Cleared after the display text is set, so the result shows the table text but has no
            // text source, and therefore cannot receive children through AddSubjectsToChildren.
            TextSources.Clear();
        }
    }
    #endregion
}
