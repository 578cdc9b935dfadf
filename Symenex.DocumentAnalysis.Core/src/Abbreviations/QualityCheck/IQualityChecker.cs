/*
 * Holds a settable set of rules for one item type, validates an item into an ITokenResult, and has
 * a settable message.
 */
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal interface IQualityChecker<TAbbr>
    {
        IEnumerable<IQCRule<TAbbr>> Rules { get; set; }

        ITokenResult Validate(TAbbr subject);

        String Message { get; set; }
    }
}
