/*
 * Marks an instance as written with or without an accent.
 */
namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Accents
{
    internal enum InstanceCategory
    {
        Accent,
        NoAccent
    }
}
