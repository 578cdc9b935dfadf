/*
 * Holds an empty internal class with no members in the Utilities namespace.
 */
namespace Minerex.Common.Utilities
{
    internal class NamespaceDoc
    {
    }
}
