/*
 * Maps a tile's width (a boxed double) to a font size: widths of at least 186 give 18, and
 * narrower ones give 14; for example, 186.0 gives 18 and 185.9 gives 14. It is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
  public class TileWidthToFontSizeCoverter : IValueConverter
  {
    private const int LargeFontThreshold = 186;
    private const int SmallFontSize = 14;
    private const int LargeFontSize = 18;

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // The result is a boxed int; a non-double value throws on the unboxing cast.
      return (double) value >= LargeFontThreshold ? LargeFontSize : SmallFontSize;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
