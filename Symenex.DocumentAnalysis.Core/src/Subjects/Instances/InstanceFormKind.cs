/*
 * Flags for an instance's grammatical form; each value is a distinct bit, so Plural | Possessive
 * gives 6.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using System;

    [Flags]
    internal enum InstanceFormKind
    {
        Unknown = 0,
        Singular = 1 << 0,
        Plural = 1 << 1,
        Possessive = 1 << 2
    }
}
