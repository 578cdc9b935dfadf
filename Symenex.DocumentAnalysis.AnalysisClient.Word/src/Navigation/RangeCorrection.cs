/*
 * Holds one correction entry: how many characters at a position are invisible in the displayed
 * text and how many stay visible, with TotalLength being their sum.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    public class RangeCorrection
    {
        public RangeCorrection(int invisibleLength, int visibleLength)
        {
            this.InvisibleLength = invisibleLength;
            this.VisibleLength = visibleLength;
        }

        public int InvisibleLength { get; private set; }

        public int VisibleLength { get; private set; }

        public int TotalLength
        {
            get { return this.InvisibleLength + this.VisibleLength; }
        }
    }
}
