/*
 * Chooses the Style for a logo button from a two-value binding. values[0] is the element whose
 * resources are searched, and values[1] names a SymenexProduct. Product names that are unparsed or
 * unlisted, and resource keys that are missing, all fall back to the contract-companion button
 * style. The conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
  public class LogoButtonStyleConverter : IMultiValueConverter
  {
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      var logowin = values[0] as FrameworkElement;
      var license = values[1] as string;
      // When the second bound value is not a string, no style is returned and the element keeps
      // its own.
      if ( license == null )
      {
        return null;
      }

      // Enum.TryParse matches names case-sensitively; a failed parse becomes NotSet, which no case
      // below handles.
      if ( !Enum.TryParse<SymenexProduct>( license, out var id ) )
      {
        id = SymenexProduct.NotSet;
      }
      Style generalStyle = null;

      switch ( id )
      {
        case SymenexProduct.WritingComp:
          generalStyle = (Style)logowin.TryFindResource( "WritingCompanionLogoButton" );
          break;
        case SymenexProduct.ContractComp:
          generalStyle = (Style)logowin.TryFindResource( "ContractCompanionLogoButton" );
          break;
        case SymenexProduct.LitigationComp:
          generalStyle = (Style)logowin.TryFindResource( "LitigationCompanionLogoButton" );
          break;
      }

      // TryFindResource returns null for a missing key, so this fallback covers both an unknown
      // product and an absent resource.
      if ( generalStyle == null )
      {
        generalStyle = (Style)logowin.TryFindResource( "ContractCompanionLogoButton" );
      }

      return generalStyle;
    }

    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
      // Logo style is read-only state derived from the license, so there is no reverse mapping.
      throw new NotImplementedException();
    }
  }
}
