/*
 * Read-only row view with two header-detection flags and an Index.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public interface ILoaRow
    {
        bool HasHeaderRowKeywords { get; }

        bool HasHeaderRowProperty { get; }

        int Index { get; }
    }
}
