/*
 * Pairs a sequential token with the role it plays in a numbering (keyword, format, format
 * interior, number or unknown), and the constructor stores the given role unchanged.
 */
using System;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    [System.Diagnostics.DebuggerDisplay("{Token} {GroupType} {FormatPrimitive}")]
    public class NumberingComponent
    {
        public enum ComponentType { Unknown, Keyword, Format, FormatInterior, Number }

        public NumberingComponent.ComponentType Type { get; protected set; }
        public ISequentialToken Token { get; protected set; }

        public NumberingComponent(ISequentialToken token, NumberingComponent.ComponentType type)
        {
            // A null token throws, so construction never leaves Token unset.
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            Token = token;
            Type = type;
        }
    }
}
