/*
 * Converts a BulletSize value to conform-option text (its name followed by a bullet character of
 * matching size) and back again. ConvertBack looks only at the leading word, so it accepts any
 * text that begins the way Convert's output does.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
  [ValueConversion( typeof ( BulletSize ), typeof ( string ) )]
  public class BulletSizeEnumToConformOptionTextConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Unboxing cast, so a null or non-BulletSize value throws instead of converting.
      BulletSize bulletSize = (BulletSize) value;

      // A value outside the four cases falls through and yields this empty string.
      string result = string.Empty;

      switch ( bulletSize )
      {
        case BulletSize.Small:
          result = $"{bulletSize} ·";         
          break;
        case BulletSize.Medium:
          result = $"{bulletSize} •";          
          break;
        case BulletSize.Large:
          result = $"{bulletSize} ●";
          break;     
        case BulletSize.ExtraLarge:
          // Written out with a space because the enum name has none; ConvertBack recognises it by
          // its "Extra" prefix.
          result = $"Extra Large ⚫";
          break;
      }

      return result;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var bulletSize = value.ToString();
      // Small is the default, so "Small" text, empty text or any unmatched prefix all map to
      // Small.
      var result = BulletSize.Small;

      if ( bulletSize.StartsWith( "Medium" ) )
      {
        result = BulletSize.Medium;
      }
      else if ( bulletSize.StartsWith( "Large" ) )
      {
        result = BulletSize.Large;
      }
      else if ( bulletSize.StartsWith( "Extra" ) )
      {
        result = BulletSize.ExtraLarge;
      }

      return result;
    }
  }
}
