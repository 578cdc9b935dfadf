/*
 * Backs a results pane that lists abbreviations from an analysis response and lets the user insert
 * them into the Word document, either as a list of abbreviations (LOA) or as an abbreviations line
 * in a table footer. SetResults rebuilds the items from the response, merged with the document's
 * custom abbreviations. It also records a size-and-hash signature for every table, so a later
 * footer insertion can tell whether the document changed since that analysis. Items are shown
 * through ItemsView, which the search bar and filter panel filter and the sort panel orders.
 * Check-all and the checked count work on the visible items only. Footer text is built as
 * WordCharacters, wrapped into paragraph XML taken from the document's first paragraph, and
 * written inside one undo record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.Core.Common;
using ParagraphHelper = Symenex.DocumentAnalysis.AddIn.UI.WordUtilities.ParagraphHelper;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class InsertAbbreviationsViewModel : DisposableViewModel, ITileResults
  {
    /// <summary>
    /// Raw item list that SetResults clears and refills; ItemsView is a filtered, sorted view over
    /// it, so counts taken here ignore filters.
    /// </summary>
    private readonly ObservableCollection<InsertAbbreviationsItemViewModel> _itemsCollection = new ObservableCollection<InsertAbbreviationsItemViewModel>();
    private readonly CollectionViewSource _itemsSource;
    private readonly TileDashboardViewModel _dashboard;
    private readonly IExtendedLogger _logger;
    private readonly Document _document;

    private string _headerText;
    private string _checkAllButtonText;
    private readonly MicroEngineTile _tile;
    /// <summary>
    /// Set by UpdateCheckAllButton: false only when the view is non-empty and every visible item is
    /// selected; OnCheckAll applies this value to every visible item.
    /// </summary>
    private bool _showCheckAll = true;
    private string _checkedItemsText;
    private readonly AbbreviationManager _abbreviationManager;
    /// <summary>
    /// Maps a table-region length to the text hash codes seen at that length, built by SetResults;
    /// OnInsertTableAbbreviations indexes it, so results must have been set before a footer is
    /// inserted.
    /// </summary>
    private ILookup<int, int> _tableSignatures;
    private bool _disposed;
    
    /// <summary>
    /// ItemsView is created before the filter, sort and refresh helpers that take it. The
    /// collection is still empty when the filter is attached, so the predicate, which reads
    /// SearchBar and FilterPanel, is not run before they are assigned.
    /// </summary>
    public InsertAbbreviationsViewModel(TileDashboardViewModel dashboard, TileSettings tileSettings, MicroEngineTile tile, IData data, ILiveLinkService liveLink)
    {
      Caption = tile.Title;
      _tile = tile;

      Data = data;

      _dashboard = dashboard;

      LiveLink = liveLink;
      _logger = AddinLogger.Instance;

      _document = data.DocumentObject;

      RefreshResultsCommand = new DelegateCommand(RefreshResults);
      GoBackCommand = new DelegateCommand(GoBack);
      InsertLoaCommand = new DelegateCommand(OnInsertLoa);
      InsertTableFooterCommand = new DelegateCommand(OnInsertTableAbbreviations);
      CheckAllCommand = new DelegateCommand(OnCheckAll);

      _itemsSource = new CollectionViewSource {Source = _itemsCollection};
      ItemsView = _itemsSource.View;
      ItemsView.Filter = ItemsSourceOnFilter;

      var tileDefaults = tileSettings.GetTileDefaults(tile.Id);
      FilterPanel = new FilterPanelViewModel(ItemsView, tileSettings.FilterDefaults, dashboard, false);
      FilterPanel.FiltersChanged += FilterPanelOnFiltersChanged;

      SearchBar = new SearchBarViewModel();
      SearchBar.NewSearchQuery += SearchBarOnNewSearchQuery;

      _abbreviationManager = new AbbreviationManager(_document, LiveLink);

      SortPanel = new SortPanelViewModel(
        ItemsView,
        tileDefaults.SortDefaults,
        tile.Sort,
        tile.SortOrder,
        tile.SortWarningsFirst,
        Resources.AbbrSortPanelTextColumnText,
        Resources.AbbrSortPanelCategoryColumnText);

      RefreshButton = new RefreshButtonViewModel(Data);

      CheckAllButtonText = Resources.MassActionsCheckAllButtonText;

      // No items exist yet, so this sets the no-items-checked text.
      UpdateItemsCountText();
    }

    /// <summary>
    /// Finds the table at or near the cursor and checks that its signature was recorded at the last
    /// analysis. It then chooses the abbreviations (checked items first, else those whose sources
    /// lie in the table) and writes or replaces the footer line. With none found, it offers to
    /// delete an existing abbreviations line. Screen updating is restored in the outer finally even
    /// after an early return.
    /// </summary>
    private void OnInsertTableAbbreviations()
    {
      try
      {
        _document.Application.ScreenUpdating = false;

        // A duplicate is moved so the user's selection stays where it is; it is released in the
        // inner finally.
        var selectionRange = _document.Application.Selection.Range.Duplicate;
        try
        {
          // When the cursor is outside any table, the range is widened four paragraphs back and
          // two forward, so a table just above the cursor, for example one whose footer holds the
          // cursor, is still found.
          if (selectionRange.Tables.Count == 0)
          {
            object unit = WdUnits.wdParagraph;
            object count = -4;

            selectionRange.MoveStart(ref unit, ref count);

            unit = WdUnits.wdParagraph;
            count = 2;

            selectionRange.MoveEnd(ref unit, ref count);
          }

          if (selectionRange.Tables.Count > 0)
          {
            // If the widened range touches several tables, the last one is taken.
            var table = selectionRange.Tables[selectionRange.Tables.Count];

            // Only body tables are handled; tables in headers, footnotes or other stories get the
            // bad-location warning.
            if (table.Range.StoryType != WdStoryType.wdMainTextStory)
            {
              ShowWarningDialog(Resources.TableAbbreviationsBadCursorLocation);
              return;
            }

            // Recomputes the signature now and looks for the same length and hash among those
            // recorded at analysis. The ILookup indexer returns an empty sequence for an unknown
            // length, so a table whose nearby text changed length, or kept its length but changed
            // text, fails the test. The user is then offered a refresh instead of an insert.
            var signature = GetTableSignature(table);
            if (!_tableSignatures[signature.Key].Any(i => i == signature.Value))
            {
              if (ShowDialogWithRefreshButton(Resources.InsertAbbreviationsNeedsRefreshDialogMessage))
              {
                // Pending live-link changes are cleared before the refresh analysis starts.
                LiveLink.ClearPendingChanges();
                Data?.Analyze(AnalysisInitiatingAction.Refresh);
              }

              return;
            }

            _logger.RecordEvent("Insert Table Abbreviations");

            List<Abbreviation> abbreviations;

            // Checked items take precedence; with none checked, the abbreviations whose sources
            // lie inside the table or its caption are used.
            if (CheckedItems.Count > 0)
            {
              abbreviations = new List<Abbreviation>();
              abbreviations.AddRange(CheckedItems.Select(vm => vm.Definition.Abbreviation));
            }
            else
            {              
              abbreviations = AbbreviationsFromTable(table, _dashboard);
            }

            if (abbreviations.Count > 0)
            {
              SetTableAbbreviations(table, abbreviations, _document, _abbreviationManager);
            }
            else
            {
              // FromTable can return null when the table has no footer; deletion is offered only
              // when an abbreviations paragraph already exists.
              var tableFooter = TableFooter.FromTable(table);
              if (tableFooter != null && tableFooter.AbbreviationsParagraph != null)
              {
                if (ShowDialogWithQuestion(Resources.TableAbbreviationsNoneFoundRemovePrompt))
                {
                  tableFooter.AbbreviationsParagraph.Range.Delete();
                }
              }
              else
              {
                ShowWarningDialog(Resources.TableAbbreviationsNoneFound);
              }
            }
          }
          else
          {
            ShowWarningDialog(Resources.TableAbbreviationsBadCursorLocation);
          }
        }
        finally
        {
          Marshal.ReleaseComObject(selectionRange);
        }
      }
      catch (Exception exception)
      {
        _logger.RecordException(exception);
        ShowWarningDialog(Resources.TableAbbreviationsError);
      }
      finally
      {
        _document.Application.ScreenUpdating = true;
      }
    }

    /// <summary>
    /// Decides the footer formatting, builds the text and paragraph XML, and writes it in one undo
    /// record. An existing abbreviations paragraph keeps its own prefix, separator, delimiter,
    /// spacing, location and paragraph properties. A new line takes all of these from the manager's
    /// defaults. Returns true only after the write delegate runs; an empty list yields no text, so
    /// nothing is written and false is returned.
    /// </summary>
    public static bool SetTableAbbreviations(Table table, List<Abbreviation> newAbbreviations, Document document, AbbreviationManager abbreviationManager)
    {
      var result = false;

      var tableFooter = TableFooter.FromTable(table);

      List<WordCharacter> prefix;
      char separator;
      WordCharacter delimiter;
      List<WordCharacter> spacesBefore;
      List<WordCharacter> spacesAfter;
      string paragraphProperties;
      TableFooterLocations location;
      AbbreviationsLocations abbreviationsLocation;

      Paragraph footerParagraph = null;

      if (tableFooter != null)
      {
        footerParagraph = tableFooter.AbbreviationsParagraph;
      }

      // No abbreviations line yet. The two flags tell the manager whether source or notes
      // paragraphs exist, so the default location can be placed relative to them.
      if (footerParagraph == null)
      {
        abbreviationManager.GetTableFooterDefaults(
          needSourceRelativeLocation: tableFooter?.FirstSourceParagraph != null,
          needNotesRelativeLocation: tableFooter?.FirstNotesParagraph != null,
          prefix: out prefix,
          separator: out separator,
          delimiter: out delimiter,
          spacesBefore: out spacesBefore,
          spacesAfter: out spacesAfter,
          paragraphProperties: out paragraphProperties,
          location: out location,
          abbreviationsLocation: out abbreviationsLocation);

        // When the defaults give no paragraph formatting, the new line copies the first notes
        // paragraph, or else the first source paragraph, so it matches the footer lines beside it.
        if (tableFooter != null && paragraphProperties == null)
        {
          Paragraph footerOrSourceParagraph = null;
          if (tableFooter.FirstNotesParagraph != null)
          {
            footerOrSourceParagraph = tableFooter.FirstNotesParagraph;
          }
          else if (tableFooter.FirstSourceParagraph != null)
          {
            footerOrSourceParagraph = tableFooter.FirstSourceParagraph;
          }
          if (footerOrSourceParagraph != null)
          {
            paragraphProperties = ParagraphHelper.GetPropertiesXml(footerOrSourceParagraph);
          }
        }
      }
      else
      {
        prefix = tableFooter.AbbreviationsPrefix;
        separator = tableFooter.AbbreviationsSeparator;
        delimiter = tableFooter.AbbreviationsDelimiter;
        spacesBefore = tableFooter.AbbreviationsSpacesBefore;
        spacesAfter = tableFooter.AbbreviationsSpacesAfter;
        location = tableFooter.Location;
        abbreviationsLocation = tableFooter.AbbreviationsLocation;

        paragraphProperties = ParagraphHelper.GetPropertiesXml(footerParagraph);

        if (abbreviationsLocation == AbbreviationsLocations.Unknown || delimiter == null)
        {
          List<WordCharacter> defaultPrefix;
          char defaultSeparator;
          WordCharacter defaultDelimiter;
          List<WordCharacter> defaultSpacesBefore;
          List<WordCharacter> defaultSpacesAfter;
          string ignoredParagraphProperties;
          TableFooterLocations defaultlocation;
          AbbreviationsLocations defaultAbbreviationsLocation;


          abbreviationManager.GetTableFooterDefaults(
            needSourceRelativeLocation: tableFooter.FirstSourceParagraph != null,
            needNotesRelativeLocation: tableFooter.FirstNotesParagraph != null,
            prefix: out defaultPrefix,
            separator: out defaultSeparator,
            delimiter: out defaultDelimiter,
            spacesBefore: out defaultSpacesBefore,
            spacesAfter: out defaultSpacesAfter,
            paragraphProperties: out ignoredParagraphProperties,
            location: out defaultlocation,
            abbreviationsLocation: out defaultAbbreviationsLocation);

          if (abbreviationsLocation == AbbreviationsLocations.Unknown)
          {
            abbreviationsLocation = defaultAbbreviationsLocation;
          }

          if (delimiter == null)
          {
            delimiter = defaultDelimiter;
          }
        }
      }

      // Stays null when there are no abbreviations, which skips the write below.
      string newXml = null;
      WordText abbreviationsWordText = GenerateTableAbbreviations(
        newAbbreviations,
        prefix,
        separator,
        delimiter,
        spacesBefore,
        spacesAfter);

      if (abbreviationsWordText != null)
      {
        newXml = GenerateAbbreviationsFooterXml(
          abbreviationsWordText,
          paragraphProperties,
          document);
      }

      if (newXml != null)
      {
        // Wrapping the change in one undo record lets a single Undo revert the whole insertion.
        using (new CustomUndoRecord(document, Resources.UndoInsertTableAbbreviations))
        {
          AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(
            document,
            delegate
            {
              // An existing footer has its abbreviations replaced in place at
              // abbreviationsLocation. Otherwise a footer is created at location and returns the
              // new range. In both cases the new text ends up selected.
              if (tableFooter != null)
              {
                tableFooter.SetAbbreviations(newXml, abbreviationsLocation);
                ParagraphHelper.Select(tableFooter.AbbreviationsParagraph);
              }
              else
              {
                Range newAbbreviationsRange;
                tableFooter = TableFooter.Create(table, location, newXml, out newAbbreviationsRange);
                newAbbreviationsRange.Select();
                Marshal.ReleaseComObject(newAbbreviationsRange);
              }
              result = true;
              return;
            },
            false);
        }
      }

      return result;
    }

    /// <summary>
    /// Expands a duplicate of the table range two paragraphs back and four forward and returns the
    /// region's character length and the hash of its text. Null text hashes as 0. Example: a region
    /// from 1200 to 2050 gives key 850. Both the recorded and the current signatures are computed
    /// in the same process, so string hash codes stay comparable.
    /// </summary>
    private KeyValuePair<int, int> GetTableSignature(Table table)
    {
      KeyValuePair<int, int> signature;

      var tableRange = table.Range.Duplicate;
      try
      {
        tableRange.MoveStart(WdUnits.wdParagraph, -2);
        tableRange.MoveEnd(WdUnits.wdParagraph, 4);
          
        signature = new KeyValuePair<int, int>(tableRange.End - tableRange.Start, tableRange.Text?.GetHashCode() ?? 0);
      }
      finally
      {
        Marshal.ReleaseComObject(tableRange);
      }

      return signature;
    }

    /// <summary>
    /// WordprocessingML names used to edit the flat package XML returned for a paragraph.
    /// </summary>
    static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    static readonly XName w_body = w + "body";
    static readonly XName w_rPr = w + "rPr";
    static readonly XName w_r = w + "r";

    /// <summary>
    /// Uses the first paragraph's Word Open XML as a package template, empties its body and puts
    /// the generated runs there. Paragraph properties become the first child of the runs' wrapper.
    /// Character properties in the paragraph's rPr are merged into every run, and a run's own
    /// settings win. Example: paragraph rPr has bold and size, run rPr has size, so only bold is
    /// added.
    /// </summary>
    private static string GenerateAbbreviationsFooterXml(
      WordText abbreviationsWordText,
      string paragraphProperties,
      Document document)
    {
      var paragraphXml = ParagraphHelper.GetWordOpenXML(document.Paragraphs.First);
      var wrappedRuns = XElement.Parse(abbreviationsWordText.AsWrappedRuns);
      var globalDocument = XDocument.Parse(paragraphXml);
      var body = globalDocument.Descendants(w_body).First();

      // Remove all paragraphs
      body.RemoveAll();

      // Paragraph properties:
      if (paragraphProperties != null)
      {
        var paragraphPropertiesElement = XElement.Parse(paragraphProperties);

        wrappedRuns.AddFirst(paragraphPropertiesElement);

        var sourceRpr = paragraphPropertiesElement.Element(w_rPr);
        if (sourceRpr != null)
        {
          // LINQ to XML copies an element that already has a parent when it is added, so the same
          // source rPr and its children can be attached to every run.
          foreach (var run in wrappedRuns.Elements(w_r))
          {
            var destinationRpr = run.Element(w_rPr);
            if (destinationRpr != null)
            {
              foreach (var rpr in sourceRpr.Elements())
              {
                if (destinationRpr.Element(rpr.Name) == null)
                {
                  destinationRpr.Add(rpr);
                }
              }
            }
            else
            {
              run.AddFirst(sourceRpr);
            }
          }
        }
      }

      body.Add(wrappedRuns);

      return globalDocument.ToString();
    }

    /// <summary>
    /// Sorts the passed list in place, case-insensitively by comparison text, so callers see the
    /// new order. Builds the prefix, then for each entry abbreviation, spacesBefore, separator,
    /// spacesAfter and description. Entries are joined by the delimiter (semicolon when null) and a
    /// space. Example with separator '=' and single spaces: "ABC = alpha beta; XY = x y". Returns
    /// null for an empty list.
    /// </summary>
    private static WordText GenerateTableAbbreviations(
      List<Abbreviation> abbreviations,
      List<WordCharacter> prefix,
      char separator,
      WordCharacter delimiter,
      List<WordCharacter> spacesBefore,
      List<WordCharacter> spacesAfter
      )
    {
      WordText result = null;

      if (abbreviations.Count > 0)
      {
        abbreviations.Sort((x, y) => string.Compare(x.AbbreviationForm.GetTextToCompare(), y.AbbreviationForm.GetTextToCompare(), StringComparison.InvariantCultureIgnoreCase));

        var wordCharactersList = new List<WordCharacter>();
        var first = true;

        if (prefix != null)
        {
          wordCharactersList.AddRange(prefix);
        }
        
        foreach (var abbreviation in abbreviations)
        {
          if (!first)
          {
            wordCharactersList.Add(delimiter ?? new WordCharacter(Characters.SemiColon));
            wordCharactersList.Add(new WordCharacter(Characters.Space));
          }
          first = false;

          wordCharactersList.AddRange(abbreviation.AbbreviationForm.AsCharacters);

          if (spacesBefore != null)
          {
            wordCharactersList.AddRange(spacesBefore);
          }

          wordCharactersList.Add(new WordCharacter(separator));

          if (spacesAfter != null)
          {
            wordCharactersList.AddRange(spacesAfter);
          }

          wordCharactersList.AddRange(abbreviation.DescriptionForm.AsCharacters);
        }

        result = new WordText(wordCharactersList);
      }

      return result;
    }

    /// <summary>
    /// Collects abbreviations whose current-document sources of type Abbreviation sit in paragraphs
    /// inside the table range, or its caption. They come from the results of the tile with id
    /// "TAB". Each matching item contributes its abbreviation once; without that tile the list is
    /// empty.
    /// </summary>
    public static List<Abbreviation> AbbreviationsFromTable(Table table, TileDashboardViewModel dashboard)
    {
      var result = new List<Abbreviation>();

      var tableRange = table.Range.Duplicate;
      try
      {
        // Update the range to include the preceding paragraph if it exists and looks like "Table 1.2  Caption".
        var preceedingParagraph = ParagraphHelper.ParagraphPreceedingTable(table);
        if (preceedingParagraph != null)
        {
          if (preceedingParagraph.Range.Text.ToLower().Trim().StartsWith(Resources.TableHeaderPrefix, StringComparison.CurrentCultureIgnoreCase))
          {
            // The table range is extended to start at the caption paragraph.
            tableRange.Start = preceedingParagraph.Range.Start;
          }
        }

        var abbreviationTile = dashboard.AllTiles.FirstOrDefault(t => t.TileId == "TAB");
        if (abbreviationTile != null)
        {
          var fromResults = abbreviationTile.ResultsPane.ItemsView.SourceCollection.Cast<AbbreviationItemViewModel>().Where(
            vm => vm.ChildrenFromCurrentDocument.Any(
              s =>
              {
                var isInRange = false;
                var source = s as AbbreviationSourceViewModel;
                if (source != null)
                {
                  isInRange = (s.LazyRange.ContainingParagraphRange()).InRange(tableRange) &&
                              source.AbbreviationType == AbbreviationResultType.Abbreviation;
                }
                return isInRange;
              }));
          result.AddRange(fromResults.Select(vm => vm.Definition.Abbreviation));
        }
      }
      finally
      {
        Marshal.ReleaseComObject(tableRange);
      }

      return result;
    }
      
    public ICommand RefreshResultsCommand { get; private set; }
    public ICommand GoBackCommand { get; private set; }

    public ICommand InsertLoaCommand { get; private set; }

    public ICommand InsertTableFooterCommand { get; private set; }
    public ICommand CheckAllCommand { get; private set; }

    /// <summary>
    /// Filtered view over _itemsCollection; CheckedItems, check-all and CollapseItems act only on
    /// items it currently shows.
    /// </summary>
    public ICollectionView ItemsView { get; }
    public FilterPanelViewModel FilterPanel { get; }
    public SearchBarViewModel SearchBar { get; }
    public SortPanelViewModel SortPanel { get; }
    public RefreshButtonViewModel RefreshButton { get; private set; }
    public IData Data { get; }
    public ILiveLinkService LiveLink { get; }

    public bool IsBackButtonVisible => _tile.ShowBackButton;

    public string Caption { get; }
    public string HeaderText
    {
      get { return _headerText; }
      set
      {
        if (value == _headerText)
        {
          return;
        }

        _headerText = value;
        OnPropertyChanged(nameof(HeaderText));
      }
    }

    public string CheckAllButtonText
    {
      get { return _checkAllButtonText; }
      set
      {
        if (value == _checkAllButtonText)
        {
          return;
        }
        _checkAllButtonText = value;
        OnPropertyChanged(nameof(CheckAllButtonText));
      }
    }

    public string InsertLoaButtonText => Resources.MassActionsInsertLoaButtonText;
    public string InsertAbbreviatedFormButtonText => Resources.InsertAbbreviatedFormButtonText;
    public string InsertExpandedFormButtonText => Resources.InsertExpandedFormButtonText;
    public string InsertDefinitionButtonText => Resources.InsertDefinitionButtonText;

    public string CheckedItemsText
    {
      get { return _checkedItemsText; }
      set
      {
        if (value == _checkedItemsText)
        {
          return;
        }

          _checkedItemsText = value;
        OnPropertyChanged(nameof(CheckedItemsText));
      }
    }



    public void OpenHelp(RoutedEventArgs e)
    {
      _dashboard.OpenHelp(e, _tile.TileHelpUrl);
    }

    public string BackButtonText => Resources.ResultsViewBackButtonText;
    public string FilterButtonText => Resources.ResultsViewFilterButtonText;
    public string NoResultsText => Resources.ResultsViewNoResultsFound;
    /// <summary>
    /// Counts the unfiltered collection, so it is true only when analysis gave no items, not when
    /// filters hide them all.
    /// </summary>
    public bool IsNoResultsFound => _itemsCollection.Count == 0;
    public TileStatus OverallStatus => TileStatus.Default;
    /// <summary>
    /// True when any filter's IsEnabled is false or null.
    /// </summary>
    public bool AnyFilteredItems => FilterPanel.Filters.Any(f => f.IsEnabled != true);

    public void CollapseItems()
    {
      // Only items the view currently shows are collapsed.
      foreach (ItemViewModel item in ItemsView)
      {
        item.Collapse(false);
      }
    }

    public void UpdateResults(IAnalysisContextWordUi context)
    {
      SetResults(context, _document);
    }

    /// <summary>
    /// Table signatures are taken first, so the next footer insertion is compared against the
    /// document as it was at this analysis. Items are then rebuilt. A group filter is added only
    /// when items of that group exist, and the header shows the item count.
    /// </summary>
    public void SetResults(IAnalysisContextWordUi context, Document document)
    {
      var abbreviationTableSignatures = new List<KeyValuePair<int, int>>();

      var tables = _document.GetDocumentTables();
      foreach (Table table in tables)
      {
        abbreviationTableSignatures.Add(GetTableSignature(table));
      }
      // A lookup is used because tables can share a length: two 400-character regions give key 400
      // with two hashes.
      _tableSignatures = abbreviationTableSignatures.ToLookup(kvp => kvp.Key, kvp => kvp.Value);

      _itemsCollection.Clear();
      
      _abbreviationManager.ClearCaches();
      var customAbbreviations = _abbreviationManager.DocumentCustomAbbreviations.ToList();

      AddDocumentAbbreviations(context, customAbbreviations);

      FilterPanel.ClearGroupFilters();
      // Items in the combined group fall under both the master-list and the document filter.
      if (
          _itemsCollection.Any(vm => string.Equals(vm.GroupName, Resources.MasterListGroupName)) ||
          _itemsCollection.Any(vm => string.Equals(vm.GroupName, Resources.DocumentAndMasterListGroupName))
        )
      {
        FilterPanel.AddGroupFilter("MasterListFilter", Resources.MasterListFilterName, new List<string> { Resources.MasterListGroupName, Resources.DocumentAndMasterListGroupName });
      }
      if (
          _itemsCollection.Any(vm => string.Equals(vm.GroupName, Resources.DocumentGroupName)) ||
          _itemsCollection.Any(vm => string.Equals(vm.GroupName, Resources.DocumentAndMasterListGroupName))
        )
      {
        FilterPanel.AddGroupFilter("UsedInDocFilter", Resources.DocumentAbbreviationsFilterName, new List<string> { Resources.DocumentGroupName, Resources.DocumentAndMasterListGroupName });
      }

      FilterPanel.Update();

      HeaderText = $"{Caption} ({_itemsCollection.Count})";
    }

    public void OnClose()
    {
    }

    /// <summary>
    /// Handles the master-list group first, keyed by lower-cased definition text. The other groups
    /// come next, where a custom abbreviation with the same abbreviation form replaces the analysis
    /// definition. A custom one marked Removed drops the result entirely. The dictionary keeps one
    /// item per definition text.
    /// </summary>
    private void AddDocumentAbbreviations(IAnalysisContextWordUi context, List<AbbreviationDefinition> customAbbreviations)
    {
      var definitions = new Dictionary<string, InsertAbbreviationsItemViewModel>();

      var groups = new List<MicroEngineGroup>(_tile.Groups);
      // Matches the configured group name literally, not the localized display name used on items.
      var masterList = groups.FirstOrDefault(c => c.GroupName == "Master List");
      if (masterList != null)
      {
        groups.Remove(masterList);
        foreach (var mlResult in context.Response.Lists)
        {
          if (mlResult.GroupName == masterList.GroupName && mlResult.EngineName == masterList.EngineName)
          {
            var definition = DefinitionFromResult(mlResult);
            if (definition != null)
            {
              var vm = new InsertAbbreviationsItemViewModel(definition, Resources.MasterListGroupName, this, _document, false);
              // A later master-list result with the same key overwrites the earlier one.
              definitions[definition.Abbreviation.DefinitionForm.Text.ToLowerInvariant()] = vm;
            }
          }
        }
      }

      foreach (var group in groups)
      {
        foreach (var result in context.Response.Lists)
        {
          if (result.GroupName == group.GroupName && result.EngineName == group.EngineName)
          {
            var definition = DefinitionFromResult(result);
            if (definition != null)
            {
              // True only for results of the AbbreviationDocument group; passed through to the
              // item.
              var instanceCount = result.GroupNameId == EGroupName.AbbreviationDocument.ToString();

              var customAbbr = customAbbreviations.FirstOrDefault(d => d.Abbreviation.AbbreviationForm.Equals(definition.Abbreviation.AbbreviationForm));
              if (customAbbr == null)
              {
                AddDocumentAbbreviationIfUnique(definition, instanceCount, definitions);
              }
              else if (!customAbbr.Removed)
              {
                AddDocumentAbbreviationIfUnique(customAbbr, instanceCount, definitions);
              }
            }
          }
        }
      }

      foreach (var definiton in definitions.Values)
      {
        _itemsCollection.Add(definiton);
      }
    }

    /// <summary>
    /// Key absent: a document item is added. Key held by a master-list item: it is replaced by a
    /// combined item built from this definition. Key held by a document or combined item: the first
    /// one is kept. Example: master list "Alpha Beta" then document "alpha beta" share key "alpha
    /// beta" and become one combined item.
    /// </summary>
    private void AddDocumentAbbreviationIfUnique(
      AbbreviationDefinition definition,
      bool instanceCount,
      Dictionary<string, InsertAbbreviationsItemViewModel> vmLookup
    )
    {
      var lookupKey = definition.Abbreviation.DefinitionForm.Text.ToLowerInvariant();
      if (vmLookup.TryGetValue(lookupKey, out var item))
      {
        if (string.Equals(item.GroupName, Resources.MasterListGroupName))
        {
          vmLookup[lookupKey] = new InsertAbbreviationsItemViewModel(
            definition,
            Resources.DocumentAndMasterListGroupName,
            this,
            _document,
            instanceCount
          );
        }
      }
      else
      {
        vmLookup[lookupKey] = new InsertAbbreviationsItemViewModel(
          definition,
          Resources.DocumentGroupName,
          this,
          _document,
          instanceCount
        );
      }
    }

    /// <summary>
    /// Reads the title as WordML or plain text. FromDisplayForm yields null when the title does not
    /// parse as an abbreviation, and callers then skip the result.
    /// </summary>
    private AbbreviationDefinition DefinitionFromResult(Result result)
    {
      AbbreviationDefinition definition = null;

      WordText title;
      if (result.IsTitleWordML)
      {
        title = new WordText(result.Title);
      }
      else
      {
        title = WordText.FromStringWithNoFormatting(result.Title);
      }
      var abbr = Abbreviation.FromDisplayForm(title);
      if (abbr != null)
      {
        definition = new AbbreviationDefinition(abbr, EExpandRule.Default, ELoaRule.Default, false);
      }

      return definition;
    }

    /// <summary>
    /// Changing a filter re-runs the view filter and refreshes the checked count and check-all
    /// state.
    /// </summary>
    private void FilterPanelOnFiltersChanged(object sender, EventArgs eventArgs)
    {
      Refresh();
    }

    private void SearchBarOnNewSearchQuery(object sender, EventArgs eventArgs)
    {
      Refresh();
    }

    private void RefreshResults()
    {
      Data.Analyze(AnalysisInitiatingAction.Refresh);
    }

    private void GoBack()
    {
      var eventDetails = new Dictionary<string, string> {{"Tile", Caption.CleanForTelemetry()}};
      _logger.RecordEvent("Back From Results", eventDetails);

      _dashboard.Show();
    }

    /// <summary>
    /// Items must pass both the search query and the filter panel.
    /// </summary>
    private bool ItemsSourceOnFilter(object o)
    {
      InsertAbbreviationsItemViewModel itemViewModel = (InsertAbbreviationsItemViewModel)o;

      return SearchBar.Accept(itemViewModel) && FilterPanel.Accept(itemViewModel);
    }

    /// <summary>
    /// Re-filters the view first, so the selection-derived texts count only the items now visible.
    /// </summary>
    public void Refresh(RefreshCause cause = RefreshCause.NeedFullRefresh)
    {
      ItemsView.Refresh();
      SelectionChanged();
    }

    public void SelectionChanged()
    {
      UpdateCheckAllButton();
      UpdateItemsCountText();
    }

    /// <summary>
    /// Uses CheckedItems, so selected items hidden by filters are not counted.
    /// </summary>
    private void UpdateItemsCountText()
    {
      switch (CheckedItems.Count)
      {
        case 0:
        {
          CheckedItemsText = Resources.MassActionsNoItemsCheckedText;
          break;
        }

        case 1:
        {
          CheckedItemsText = Resources.MassActionsOneItemCheckedText;
          break;
        }

        default:
        {
          CheckedItemsText = string.Format(Resources.MassActionsSeveralItemsCheckedTemplate, CheckedItems.Count);
          break;
        }
      }
    }

    /// <summary>
    /// An empty view always shows "check all"; "uncheck all" appears only when every visible item
    /// is selected.
    /// </summary>
    private void UpdateCheckAllButton()
    {
      var items = ItemsView.Cast<InsertAbbreviationsItemViewModel>().ToList();
      if (items.Any())
      {
        if (items.All(x => x.IsSelected))
        {
          CheckAllButtonText = Resources.MassActionsUnCheckAllButtonText;
          _showCheckAll = false;

          return;
        }
      }

      CheckAllButtonText = Resources.MassActionsCheckAllButtonText;
      _showCheckAll = true;
    }

    /// <summary>
    /// Builds a new list on each access, from visible selected items only.
    /// </summary>
    public List<InsertAbbreviationsItemViewModel> CheckedItems => ItemsView.Cast<InsertAbbreviationsItemViewModel>().Where(i => i.IsSelected).ToList();

    /// <summary>
    /// Needs either an existing LOA table or a valid cursor, and refuses while live-link changes
    /// are pending. The dialog offers replace only when a table exists. Choosing Insert re-checks
    /// the cursor because the first check was skipped when a table existed. Errors are logged only,
    /// with no dialog.
    /// </summary>
    private void OnInsertLoa()
    {
      try
      {
        // The selection is captured before the dialog, so the count shown and the items inserted
        // agree.
        var checkedItems = CheckedItems;
        var countOfCheckedItems = CheckedItems.Count;
        var wordLoaTable = _abbreviationManager.WordLoaTable;

        if (wordLoaTable == null && !TableInserter.CursorIsValid(new WordCursor(Data.DocumentObject.Application)))
        {
          ShowWarningDialog(Resources.WarningMessageBadLoaLocation);

          return;
        }

        if (LiveLink.HavePendingChanges)
        {
          if (ShowDialogWithRefreshButton(Resources.InsertAbbreviationsNeedsRefreshDialogMessage))
          {
            Data?.Analyze(AnalysisInitiatingAction.Refresh);
          }

          return;
        }

        string dialogMessage;
        if (countOfCheckedItems == 0)
        {
          dialogMessage = Resources.InsertLoaNoItemsCheckedText; // Will use all items.
        }
        else
        {
          dialogMessage = string.Format(Resources.InsertLoaSomeItemsCheckedText, countOfCheckedItems, countOfCheckedItems == 1 ? Resources.AbbreviationSingular : Resources.AbbreviationPlural);
        }

        var dialogViewModel = new InsertLoaDialogViewModel(dialogMessage, wordLoaTable != null);

        DialogService.Instance.ShowDialog(dialogViewModel);

        if (dialogViewModel.Result != InsertLoaDialogResult.Cancel)
        {
          if (dialogViewModel.Result == InsertLoaDialogResult.Insert && !TableInserter.CursorIsValid(new WordCursor(Data.DocumentObject.Application)))
          {
            ShowWarningDialog(Resources.WarningMessageBadLoaLocation);

            return;
          }

          _logger.RecordEvent("Insert a List of Abbreviations");

          // The result is deduplicated but unsorted, so it is sorted here before insertion.
          var abbreviations = GetAbbreviationsForLoa(checkedItems);
          abbreviations.Sort((x, y) => string.Compare(x.AbbreviationForm.GetTextToCompare(), y.AbbreviationForm.GetTextToCompare(), StringComparison.InvariantCultureIgnoreCase));

          _abbreviationManager.InsertLoa(dialogViewModel.Result == InsertLoaDialogResult.Replace, abbreviations, wordLoaTable);
          LiveLink.SetArgsOnHold("Insert LOA");
        }
      }
      catch (Exception exception)
      {
        _logger.RecordException(exception); 
      }
    }

    /// <summary>
    /// The flag is read once, so every visible item gets the same value even if selection changes
    /// update _showCheckAll during the loop.
    /// </summary>
    private void OnCheckAll()
    {
      var showCheckAll = _showCheckAll;
      foreach (InsertAbbreviationsItemViewModel item in ItemsView)
      {
        item.IsSelected = showCheckAll;
      }

      _logger.RecordEvent("EventRowAction - Check All Clicked");
    }

    /// <summary>
    /// With checked items, their definitions are used. With none, every item flagged ShouldBeInLoa
    /// is used, ignoring filters, and then adjusted by visible quick-check results:
    /// NotDefinedQuickCheck entries remove a matching abbreviation and UndefinedQuickCheck entries
    /// add theirs. Example: [ABC, XY], with XY not defined and ABC undefined, becomes [ABC, ABC],
    /// then [ABC] after deduplication.
    /// </summary>
    private List<Abbreviation> GetAbbreviationsForLoa(List<InsertAbbreviationsItemViewModel> chosenItems)
    {
      var abbreviations = new List<Abbreviation>();

      if (chosenItems.Count > 0)
      {
        var itemsWithDefinitions = chosenItems.Where(vm => vm.Definition != null);
        abbreviations.AddRange(itemsWithDefinitions.Select(vm => vm.Definition.Abbreviation));
      }
      else
      {
        var vmAbbreviations = ItemsView.SourceCollection.Cast<InsertAbbreviationsItemViewModel>().Where(vm => vm.ShouldBeInLoa);
        abbreviations.AddRange(vmAbbreviations.Select(vm => vm.Definition.Abbreviation));

        ResultsViewModel qcViewModel = null;
        var quickCheckTileViewModel = _dashboard.AllTiles.FirstOrDefault(t => t.TileId == "TQC");
        if (quickCheckTileViewModel != null)
        {
          qcViewModel = quickCheckTileViewModel.ResultsPane as ResultsViewModel;
        }

        if (qcViewModel != null)
        {
          var qcItems = qcViewModel.ItemsView.SourceCollection.Cast<ItemViewModel>().ToList();
          foreach (var item in qcItems)
          {
            var title = item.IsTitleWordML ? new WordText(item.TitleWordML) : WordText.FromStringWithNoFormatting(item.Title);
            var abbr = Abbreviation.FromDisplayForm(title);
            if (abbr == null)
            {
              continue;
            }

            if (!item.IsHidden && item.GroupNameId == EGroupName.NotDefinedQuickCheck.ToString())
            {
              // A quick-check title that does not parse leaves abbr null, and such items are
              // skipped above.
              var match = abbreviations.FirstOrDefault(a => a.AbbreviationForm.Equals(abbr.AbbreviationForm));
              if (match == null)
              {
                continue;
              }

              // Only the first matching abbreviation is removed per quick-check item.
              abbreviations.Remove(match);
            }

            if (!item.IsHidden && item.GroupNameId == EGroupName.UndefinedQuickCheck.ToString())
            {
              abbreviations.Add(abbr);
            }
          }
        }
      }

      // Keeps the first abbreviation for each comparison text, in list order.
      return abbreviations.GroupBy(a => a.AbbreviationForm.GetTextToCompare()).Select(group => group.First()).ToList();
    }

    /// <summary>
    /// Repeat calls do nothing; only the refresh button is disposed here before the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        RefreshButton?.Dispose();
      }
      _disposed = true;
      base.Dispose(disposing);
    }
  }
}
