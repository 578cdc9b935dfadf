/*
 * Lists Word colour values. NotApplicable is first, so a default WordColors value is
 * NotApplicable.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
  public enum WordColors
  {
    NotApplicable,
    Automatic,
    Black,
    Blue,
    BrightGreen,
    ByAuthor,
    DarkBlue,
    DarkRed,
    DarkYellow,
    Gray25,
    Gray50,
    Green,
    NoHighlight,
    Pink,
    Red,
    Teal,
    Turquoise,
    Violet,
    White,
    Yellow,
  }
}
