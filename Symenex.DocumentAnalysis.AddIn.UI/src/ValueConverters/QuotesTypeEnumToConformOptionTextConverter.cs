/*
 * Turns a QuotesType into the conform-option label "<name> quotes" and parses such labels back.
 * Only text starting with "Curly" comes back as Curly; everything else becomes Straight.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
  [ValueConversion( typeof ( QuotesType ), typeof ( string ) )]
  public class QuotesTypeEnumToConformOptionTextConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Unboxing cast; null or another type throws.
      QuotesType quotesTypeType = (QuotesType) value;

      string result = string.Empty;

      switch ( quotesTypeType )
      {
        case QuotesType.Straight:
          result = $"{quotesTypeType} quotes";
          break;
        case QuotesType.Curly:
          result = $"{quotesTypeType} quotes";
          break;
      }

      // Any enum value other than Straight or Curly produces an empty label.
      return result;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var quotesTypeType = value.ToString();
      // The default is Straight, so "Straight quotes", empty text or unknown text all map to it.
      var result = QuotesType.Straight;

      if ( quotesTypeType.StartsWith( "Curly" ) )
      {
        result = QuotesType.Curly;
      }

      return result;
    }
  }
}
