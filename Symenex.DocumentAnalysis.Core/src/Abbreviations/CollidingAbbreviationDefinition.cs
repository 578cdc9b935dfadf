/*
 * Wraps another abbreviation definition and forwards every member to it, the InstanceForm and
 * LoaInclusion setters and Equals included, so changes made here land on the wrapped object. Only
 * FindFormat differs: it drops the description and delimiters and returns the wrapped
 * abbreviation's own tokens.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// An abbreviation definition for which the find format is just the abbreviation. This is useful when the description might not
    /// be tokenized properly and will therefore disturb abbreviation find.
    /// </summary>
    class CollidingAbbreviationDefinition : IAbbreviationDefinition
    {
        private IAbbreviationDefinition _abbreviationDefinition;

        public CollidingAbbreviationDefinition(IAbbreviationDefinition abbreviationDefinition)
        {
            _abbreviationDefinition = abbreviationDefinition;
        }

        /// <summary>
        /// Unlike the inline, LOA and master-list getters, this one has no null-conditional access,
        /// so a wrapped definition whose Abbreviation is null makes it throw
        /// NullReferenceException; the sequence handed back is the wrapped abbreviation's, not one
        /// built here.
        /// </summary>
        public IEnumerable<IToken> FindFormat { get { return _abbreviationDefinition.Abbreviation.Tokens; } }
        public IAbbreviation Abbreviation { get { return _abbreviationDefinition.Abbreviation; } }
        public IAbbreviationDescription Description { get { return _abbreviationDefinition.Description; } }
        public IEnumerable<IToken> ResultDisplayFormat { get { return _abbreviationDefinition.ResultDisplayFormat; } }
        public IEnumerable<IToken> Tokens { get { return _abbreviationDefinition.Tokens; } }
        public int LowestTokenId { get { return _abbreviationDefinition.LowestTokenId; } }
        public IToken FirstToken { get { return _abbreviationDefinition.FirstToken; } }
        public AbbreviationInstanceForm InstanceForm { get { return _abbreviationDefinition.InstanceForm; } set { _abbreviationDefinition.InstanceForm = value; } }
        public AbbreviationLoaInclusion LoaInclusion { get { return _abbreviationDefinition.LoaInclusion; } set { _abbreviationDefinition.LoaInclusion = value; } }
        public bool Equals(ISubject other) { return _abbreviationDefinition.Equals(other); }
    }
}
