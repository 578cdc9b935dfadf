/*
 * Picks the Style for the logo itself, using the same inputs as the logo button converter but
 * different resource keys. values[0] supplies the resource lookup scope, and values[1] is the
 * product name. Unparsed names, NotSet and missing resources all end at the contract-companion
 * logo style, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
  public class LogoStyleConverter : IMultiValueConverter
  {
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      var logowin = values[0] as FrameworkElement;
      var license = values[1] as string;
      // A non-string or missing license value yields null, leaving the target without this style.
      if ( license == null )
      {
        return null;
      }

      SymenexProduct id;
      // For example, "WritingComp" parses to its member, while "writingcomp" or "" fail and become
      // NotSet.
      if ( !Enum.TryParse( license, out id ) )
      {
        id = SymenexProduct.NotSet;
      }
      Style generalStyle = null;

      switch ( id )
      {
        case SymenexProduct.WritingComp:
          generalStyle = (Style)logowin.TryFindResource( "WritingCompanionLogoStyle" );
          break;
        case SymenexProduct.ContractComp:
          generalStyle = (Style)logowin.TryFindResource( "ContractCompanionLogoStyle" );
          break;
        case SymenexProduct.LitigationComp:
          generalStyle = (Style)logowin.TryFindResource( "LitigationCompanionLogoStyle" );
          break;
      }
      // Reached for NotSet and for a listed product whose key is not found in scope.
      if ( generalStyle == null )
      {
        generalStyle = (Style)logowin.TryFindResource( "ContractCompanionLogoStyle" );
      }
      return generalStyle;
    }

    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
