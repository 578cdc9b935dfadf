/*
 * Flags enum for inconsistency checks. Each check has its own bit, so several can be combined with
 * OR and tested one at a time. All is Int32.MaxValue, which sets every non-sign bit and so
 * includes each defined check.
 */
using Symenex.DocumentAnalysis.Core.ImproperPhrases;
using System;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    /// <summary>
    /// Enumeration of inconsistency check types.
    /// </summary>
    [Flags]
    internal enum InconsistencyKind
    {
        None                 = 0x0,
        Capitalization       = 0x1,
        MissingSubscript     = 0x2,
        MissingSuperscript   = 0x4,
        MissingSpace         = 0x8,
        Hyphenation          = 0x10,
        All                  = Int32.MaxValue,
    }
}
