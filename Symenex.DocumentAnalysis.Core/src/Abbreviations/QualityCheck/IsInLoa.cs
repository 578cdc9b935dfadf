/*
 * Reports whether an abbreviation appears in any list-of-abbreviations collection by inverting
 * IsNotInLoa. A null or empty sequence of collections therefore yields false.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class IsInLoa : IQCRule<IAbbreviation>
    {
        public string FailureMessage { get; private set; }

        private IQCRule<IAbbreviation> IsNotInLoaRule { get; }

        public IsInLoa(IEnumerable<ICollection<IAbbreviation>> loaAbbreviations)
        {
            IsNotInLoaRule = new IsNotInLoa(loaAbbreviations);
        }

        public bool Validate(IAbbreviation abbreviation)
        {
            if (IsNotInLoaRule.Validate(abbreviation))
                return false;

            return true;
        }
    }
}
