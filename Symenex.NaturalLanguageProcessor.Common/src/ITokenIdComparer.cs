/*
 * Equality comparer for ITokenId values that uses TokenId's static comparison and hash, so ids
 * with the same DocumentId and Id count as equal.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class ITokenIdComparer : EqualityComparer<ITokenId>
    {
        public override bool Equals(ITokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) == 0;
        }

        public override int GetHashCode(ITokenId obj)
        {
            return TokenId.GetHashCode(obj);
        }

    }
}
