/*
 * Defines a subject instance as itself a subject, equatable with any subject, with settable
 * inconsistency flags and a table flag.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using System;

    internal interface ISubjectInstance : ISubject, IEquatable<ISubject>
    {
        InconsistencyKind Inconsistencies { get; set; }

        bool IsInTable { get; }
    }
}
