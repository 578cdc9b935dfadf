/*
 * Extends IEqualityComparer for sequential tokens with a string comparison mode, a
 * case-sensitivity flag, and an inconsistency kind to check. It also has a result of that type and
 * a method to reset it.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    /// <summary>
    /// TToken is contravariant, so a comparer for a base token type can be used where a more
    /// derived token type is expected.
    /// </summary>
    internal interface ITokenEqualityComparer<in TToken> : IEqualityComparer<TToken>
        where TToken : ISequentialTokenPlus
    {
        StringComparison StringComparison { get; set; }

        Boolean IsCaseSensitive { get; }

        InconsistencyKind InconsistencyCheck { get; set; }

        InconsistencyKind InconsistencyCheckResult { get; }

        void ResetInconsistencyCheckResult();
    }
}
