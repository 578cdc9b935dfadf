/*
 * Chooses at construction which jurisdiction inputs are shown, based on the configured adaptation.
 * Select-all and select-none clicks for the federal and state lists are forwarded to the
 * JurisdictionViewModel held in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;
using Telbeno.Zalsatia.Common;
using System.Diagnostics.CodeAnalysis;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for Jurisdictions.xaml
    /// </summary>
    public partial class Jurisdictions : UserControl
    {
        #region Constructor
        
        public Jurisdictions()
        {
            try
            {
                InitializeComponent();
                // The adaptation is read once here, so a later configuration change does not
                // switch the layout of an existing control.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoHealthNavigator))
                {
                    // Hidden rather than Collapsed, so the unused input still reserves its layout
                    // space.
                    cmbJurisdiction.Visibility = System.Windows.Visibility.Hidden;
                    JurisdictionFederal.Visibility = System.Windows.Visibility.Visible;
                    StatesAndTerritories.Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    // Any other adaptation uses the single combo box.
                    cmbJurisdiction.Visibility = System.Windows.Visibility.Visible;
                    JurisdictionFederal.Visibility = System.Windows.Visibility.Hidden;
                    StatesAndTerritories.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception e)
            {

                AddInTrace.WriteException(e);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Each handler casts DataContext with as, so DataContext must be a JurisdictionViewModel.
        /// Any other value gives null, and the call then throws.
        /// </summary>
        private void Federal_SelectAll(object sender, RoutedEventArgs e)
        {
            (this.DataContext as JurisdictionViewModel).SelectAllFederalJurisdiction(true);

        }

        private void Federal_SelectNone(object sender, RoutedEventArgs e)
        {
            (this.DataContext as JurisdictionViewModel).SelectAllFederalJurisdiction(false);
        }

        private void State_SelectAll(object sender, RoutedEventArgs e)
        {
            (this.DataContext as JurisdictionViewModel).SelectAllStateJurisdiction(true);
        }

        private void State_SelectNone(object sender, RoutedEventArgs e)
        {
            (this.DataContext as JurisdictionViewModel).SelectAllStateJurisdiction(false);
        }

        #endregion

    }
}
