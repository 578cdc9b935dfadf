/*
 * Puts a result count into exactly one of three size classes: below 5000 is small, 5000 to 9999 is
 * medium, and 10000 or more is large. Zero and negative counts are small.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public class ResultsSizeClassifyHelper
    {
        private const int MinMediumSetSize = 5000;
        private const int MinLargeSetSize = 10000;

        public bool IsSmallSet { get; }
        public bool IsMediumSet { get; }
        public bool IsLargeSet { get; }

        public ResultsSizeClassifyHelper(int numberOfResults)
        {
            if (numberOfResults < MinMediumSetSize)
            {
                IsSmallSet = true;
            }
            else if (numberOfResults < MinLargeSetSize)
            {
                IsMediumSet = true;
            }
            else
            {
                IsLargeSet = true;
            }
        }
    }
}
