/*
 * Plain data holder pairing an integer length with an integer position.
 */
namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    public class GroupSequence
    {
        public int Length { get; set; }
        public int Position { get; set; }
    }
}
