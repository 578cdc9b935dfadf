/*
 * Option enums for auto-conform: quote style (straight or curly) and bullet size (small to extra
 * large).
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
    public enum QuotesType
    {
        Straight, Curly
    }

    public enum BulletSize
    {
        Small,
        Medium,
        Large,
        ExtraLarge        
    }
}
