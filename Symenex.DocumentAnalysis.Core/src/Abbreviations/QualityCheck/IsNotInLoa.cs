/*
 * Returns true when none of the supplied list-of-abbreviations collections contains the
 * abbreviation. A null outer sequence and null collections are treated as empty, so with no tables
 * every abbreviation counts as not listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class IsNotInLoa : IQCRule<IAbbreviation>
    {
        public string FailureMessage { get; private set; }
        internal IEnumerable<ICollection<IAbbreviation>> AbbreviationTables { get; set; }

        internal IsNotInLoa(IEnumerable<ICollection<IAbbreviation>> loaAbbreviationCollections)
        {
            AbbreviationTables = loaAbbreviationCollections;
            this.FailureMessage = string.Empty;
        }
        
        public bool Validate(IAbbreviation abbreviation)
        {
            if (AbbreviationTables != null)
            {
                foreach (var abbreviationTable in AbbreviationTables)
                {
                    if (abbreviationTable != null)
                    {
                        // Membership uses each collection's own Contains, so equality is whatever
                        // that collection and IAbbreviation define.
                        if (abbreviationTable.Contains(abbreviation)) return false;
                    }
                }
            }
            return true;
        }
    }
}
