/*
 * A list row for one abbreviation definition in the insert-abbreviations pane. It keeps the
 * definition, its group name and its list-of-abbreviations and expand flags. Selection changes are
 * reported to the parent view model. Search matches on the title or the group name. Each of the
 * three insert commands logs a telemetry event, asks an AbbreviationManager on the row's document
 * to insert one form of the abbreviation at the cursor, and then either returns focus to the
 * document window or shows a warning.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class InsertAbbreviationsItemViewModel : BaseViewModel, IFilterableItem, ISearchableItem
  {
    public readonly InsertAbbreviationsViewModel Parent;
    public readonly AbbreviationDefinition Definition;

    private bool _isSelected;
    private readonly IExtendedLogger _logger;
    private readonly Document _document;
    private string _titleForSorting;

    public InsertAbbreviationsItemViewModel(AbbreviationDefinition definition, string groupName, InsertAbbreviationsViewModel parent, Document document, bool shouldBeInLoa)
    {
      // Definition is built from the argument, but the loa and expand settings below are read from
      // the argument itself.
      Definition = new AbbreviationDefinition(definition);
      Parent = parent;
      _document = document;
      GroupName = groupName;

      ShouldBeInLoa = shouldBeInLoa;
      // The row counts as included in the list of abbreviations only when the rule is exactly
      // Include.
      IsIncludeInLoa = definition.LoaRule == ELoaRule.Include;
      // This goes through the ExpandRule setter, which turns the rule into the IsAlwaysAbbreviate
      // and IsAlwaysExpand flags.
      ExpandRule = definition.ExpandRule;

      CheckedCommand = new DelegateCommand(OnCheckedCommand);

      InsertAbbreviationCommand = new DelegateCommand(InsertAbbreviation);
      InsertDescriptionCommand = new DelegateCommand(InsertDescription);
      InsertDefinitionCommand = new DelegateCommand(InsertDefinition);
      _logger = AddinLogger.Instance;
    }

    public string GroupName { get; set; }
    public bool ShouldBeInLoa { get; private set; }
    /// <summary>
    /// These three are constant false, so abbreviation rows are never flagged, in a tracked change
    /// or hidden.
    /// </summary>
    public bool IsFlagged { get { return false; } }
    public bool IsInTrackedChange { get { return false; } }
    public bool IsHidden { get { return false; } }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        // Returning early on an unchanged value avoids a redundant change notification and a
        // redundant call into the parent. Parent must be non-null once the value actually changes.
        if (value == _isSelected)
        {
          return;
        }

        _isSelected = value;
        OnPropertyChanged("IsSelected");
        Parent.SelectionChanged();
      }
    }

    public string Title
    {
      get { return Definition.Abbreviation.DisplayForm.Text; }
    }

    public string TitleForSorting
    {
      get
      {
        // The sort key is computed once and cached. A later change to the definition's display
        // form is not reflected in it.
        if (_titleForSorting == null)
        {
          // IsTitleWordML is always true, so the key is always built from the WordML runs rather
          // than from the plain Title.
          var titleText = IsTitleWordML ? new WordText(TitleWordML) : WordText.FromStringWithNoFormatting(Title);
          _titleForSorting = titleText.GetTextToCompare();
        }
        return _titleForSorting;
      }
    }

    public string TitleWordML
    {
      get { return Definition.Abbreviation.DisplayForm.AsWrappedRuns; }
    }

    public bool IsTitleWordML
    {
      get { return true; }
    }

    public bool AcceptsSearchQuery(string query)
    {
      // A null or empty query matches every row.
      if (string.IsNullOrEmpty(query))
      {
        return true;
      }

      // The title and the query are both normalized for quotes and hyphens before comparing. The
      // group name below is compared against the raw query, for example query "med" matches group
      // "Medical" even when the title does not.
      if (Title.NormalizeQuotesAndHyphens().ContainsIgnoringCase(query.NormalizeQuotesAndHyphens()))
      {
        return true;
      }

      if (GroupName.ContainsIgnoringCase(query))
      {
        return true;
      }

      return false;
    }

    public ICommand CheckedCommand { get; private set; }

    public ICommand InsertAbbreviationCommand { get; private set; }
    public ICommand InsertDescriptionCommand { get; private set; }
    public ICommand InsertDefinitionCommand { get; private set; }

    /// <summary>
    /// Only records telemetry. It reads IsSelected when the command runs, so the logged state is
    /// whatever the binding has set by then.
    /// </summary>
    private void OnCheckedCommand()
    {
      var eventProperties = new Dictionary<string, string> { { "Warning or Error", "No" } };
      _logger.RecordEvent(IsSelected ? "Row - Checked" : "Row - Unchecked", eventProperties);
    }

    private void InsertAbbreviation()
    {
      var eventProperties = new Dictionary<string, string> { { "Tile", Parent.Caption.CleanForTelemetry() } };
      _logger.RecordEvent("Insert Abbreviation", eventProperties);

      var manager = new AbbreviationManager(_document, null);
      Range range;
      // The out range is required by this overload but is not used here.
      var result = manager.InsertAbbreviationAtCursor(Definition.Abbreviation, AbbreviationForm.Abbreviation, out range);
      if (result == InsertResult.Success)
      {
        // On success, focus goes back to the document window so the user can keep typing.
        _document.ActiveWindow.SetFocus();
      }
      else
      {
        ShowWarningDialog(Properties.Resources.WarningMessageInsertAbbreviation);
      }
    }

    /// <summary>
    /// Same flow as InsertAbbreviation, but inserts the Description form using the overload without
    /// a range.
    /// </summary>
    private void InsertDescription()
    {
      var eventProperties = new Dictionary<string, string> { { "Tile", Parent.Caption.CleanForTelemetry() } };
      _logger.RecordEvent("Insert Abbreviation Expanded Form", eventProperties);

      var manager = new AbbreviationManager(_document, null);
      var result = manager.InsertAbbreviationAtCursor(Definition.Abbreviation, AbbreviationForm.Description);
      if (result == InsertResult.Success)
      {
        _document.ActiveWindow.SetFocus();
      }
      else
      {
        ShowWarningDialog(Properties.Resources.WarningMessageInsertAbbreviation);
      }
    }

    /// <summary>
    /// Same flow again, inserting the Definition form.
    /// </summary>
    private void InsertDefinition()
    {
      var eventProperties = new Dictionary<string, string> { { "Tile", Parent.Caption.CleanForTelemetry() } };
      _logger.RecordEvent("Insert Abbreviation Definition", eventProperties);

      var manager = new AbbreviationManager(_document, null);
      var result = manager.InsertAbbreviationAtCursor(Definition.Abbreviation, AbbreviationForm.Definition);
      if (result == InsertResult.Success)
      {
        _document.ActiveWindow.SetFocus();
      }
      else
      {
        ShowWarningDialog(Properties.Resources.WarningMessageInsertAbbreviation);
      }
    }

    public string InsertAbbreviationTooltipText
    {
      get { return Properties.Resources.InsertAbbreviationToolTipText; }
    }

    public string InsertDescriptionTooltipText
    {
      get { return Properties.Resources.InsertDescriptionToolTipText; }
    }

    public string InsertDefinitionTooltipText
    {
      get { return Properties.Resources.InsertDefinitionToolTipText; }
    }

    public bool IsIncludeInLoa { get; set; }
    public bool IsAlwaysAbbreviate { get; set; }
    public bool IsAlwaysExpand { get; set; }

    /// <summary>
    /// The two flags encode the rule. If both are true, Abbreviate wins; if neither is true, the
    /// result is Insert.
    /// </summary>
    public EExpandRule ExpandRule
    {
      get
      {
        if (IsAlwaysAbbreviate)
        {
          return EExpandRule.Abbreviate;
        }
        else
        {
          if (IsAlwaysExpand)
          {
            return EExpandRule.Expand;
          }
          else
          {
            return EExpandRule.Insert;
          }
        }
      }
      set
      {
        // Each handled case leaves at most one flag set. A value outside these three cases leaves
        // both flags unchanged.
        switch (value)
        {
          case EExpandRule.Insert:
            IsAlwaysExpand = IsAlwaysAbbreviate = false;
            break;

          case EExpandRule.Abbreviate:
            IsAlwaysAbbreviate = true;
            IsAlwaysExpand = false;
            break;

          case EExpandRule.Expand:
            IsAlwaysAbbreviate = false;
            IsAlwaysExpand = true;
            break;
        }
      }
    }
  }
}
