/*
 * Settings page listing menu entries. Clicking an entry fetches that entry's page, gives it this
 * menu's DefaultInputValue, and passes the page with the entry name to the callback supplied by
 * the owner. Saved changes are summed up from the entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public class SettingsMenuViewModel : SettingsContentViewModel
  {
    private readonly Action<SettingsContentViewModel, string> _afterMenuItemClickCallback;

    public SettingsMenuViewModel( List<SettingsMenuItemViewModel> items, Action<SettingsContentViewModel, string> afterMenuItemClickCallback, string defaultInputValue = "" )
    {
      _afterMenuItemClickCallback = afterMenuItemClickCallback;
      DefaultInputValue = defaultInputValue;

      Items = items;

      ClickCommand = new DelegateCommand<SettingsMenuItemViewModel>( ItemClick );
    }

    public List<SettingsMenuItemViewModel> Items { get; set; }

    public ICommand ClickCommand { get; private set; }

    public override bool HasSavedChanges
    {
      // True when at least one entry's page exists and has saved changes; a null or empty list
      // gives false.
      get { return Items != null && Items.Exists(x => x.SettingsWereChanged); }
      // Ignored, because the value is always computed from Items.
      protected set { }
    }

    private void ItemClick( SettingsMenuItemViewModel item )
    {
      SettingsContentViewModel content = item.GetContent();
      // Overwrites the page's DefaultInputValue on every click, not only the first.
      content.DefaultInputValue = this.DefaultInputValue;

      _afterMenuItemClickCallback( content, item.Name );
    }
  }
}
