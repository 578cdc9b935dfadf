/*
 * A rule for one item type that returns a Boolean verdict and exposes failure message text.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal interface IQCRule<TAbbr>
    {
        Boolean Validate(TAbbr abbreviation);

        String FailureMessage { get; }
    }
}
