/*
 * Backs the general settings page: it switches the dashboard between tile and tree styles, edits
 * per-category markup colors, turns sticky settings on, off or back to defaults, and tracks a
 * color-picker popup's open state. The constructor copies colors from Configuration into a
 * category-to-color map and into matching brushes. SetColor and DisableCategory edit both,
 * choosing the category from PopupAnchorElementName. Save compares the map with Configuration and,
 * on any difference, pushes the colors to the task pane and writes them back. Closing the popup is
 * announced only after a 250 ms timer, and not at all if it reopens first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Color = System.Drawing.Color;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  [HasSelfValidation]
  public class SettingsGeneralViewModel : SettingsContentViewModel
  {
    /// <summary>
    /// Starts true; OnResetToDefaults clears it, and nothing in this class sets it back to true.
    /// </summary>
    private bool _isResetToDefaultsEnabled = true;
    private bool _isStickySettingsChecked;
    private DashboardViewModelBase _dashboard;
    private bool _treeViewChecked;
    private bool _tileViewChecked;

    private readonly List<MarkupCategory> _activeDraftingCategories;
    /// <summary>
    /// Working copy of the markup colors, where _disabledColor marks a disabled category. It is
    /// checked against Configuration to decide whether Save has anything to apply.
    /// </summary>
    private readonly Dictionary<MarkupCategory, Color> _markupCategoryToColor = new Dictionary<MarkupCategory, Color>();

    private Brush _usedNotDefinedBackgroundColor;
    private Brush _definedNotUsedBackgroundColor;
    private Brush _inconsistentCapitalizationBackgroundColor;
    private Brush _definitionBackgroundColor;

    /// <summary>
    /// Delays the close notification for the popup; see IsPopupOpen and PopupLeaveTimerOnTick.
    /// </summary>
    private readonly DispatcherTimer _popupLeaveTimer;
    private const int PopupTimeout = 250;

    /// <summary>
    /// White marks a disabled category. Comparisons use ToArgb because System.Drawing.Color
    /// equality also compares the known-color name, so Color.White and Color.FromArgb(255, 255,
    /// 255) would not be equal.
    /// </summary>
    private readonly Color _disabledColor = Color.White;
    private int DisabledColorArgb => _disabledColor.ToArgb();

    // our global instance of the Extended Logger
    protected readonly IExtendedLogger Logger;

    public SettingsGeneralViewModel(string name,
                                    IAnalysisClientWordUi api,
                                    DashboardViewModelBase dashboard)
    {
      Name = name;
      _dashboard = dashboard;
      // The category list comes from TaskPaneViewModel, so this page edits the same set of
      // categories the task pane marks up.
      _activeDraftingCategories = TaskPaneViewModel.ActiveDraftingCategories;

      _isStickySettingsChecked = Configuration.EnableStickySettings;
      ResetToDefaultsCommand = new DelegateCommand(OnResetToDefaults);
      StickySettingsCheckboxCommand = new DelegateCommand(OnStickySettingsCheckbox);
      UpdateRadioButtonSelections();

      foreach (var category in _activeDraftingCategories)
      {
        // Each category is added with Dictionary.Add, so a duplicate in the list throws
        // ArgumentException.
        LoadColorsFromSettingsForCategory(category);
      }

      // initialize member variables
      Logger = AddinLogger.Instance;

      _popupLeaveTimer = new DispatcherTimer(DispatcherPriority.Normal)
      {
        Interval = TimeSpan.FromMilliseconds(PopupTimeout)
      };
      _popupLeaveTimer.Tick += PopupLeaveTimerOnTick;
    }

    /// <summary>
    /// The style is switched only when the checked radio button differs from
    /// Configuration.DashboardType. HasSavedChanges is set only by a style switch, not by a color
    /// change.
    /// </summary>
    public override void Save()
    {
      // Changes in this settings category require a dashboard modification.
      if (TileViewChecked)
      {
        if (Configuration.DashboardType == DashboardType.Tree)
        {
          Configuration.DashboardType = DashboardType.Tile;

          _dashboard?.SwitchDashboardStyle();
          // After the switch, _dashboard is re-read from TaskPane.CurrentDashboard, so later color
          // and sticky-settings calls use the dashboard now shown.
          _dashboard = _dashboard?.TaskPane.CurrentDashboard;

          Logger.RecordEvent("Settings - Switch to Tile View");
          HasSavedChanges = true;
        }
      }
      else if (TreeViewChecked)
      {
        if (Configuration.DashboardType == DashboardType.Tile)
        {
          Configuration.DashboardType = DashboardType.Tree;

          _dashboard?.SwitchDashboardStyle();
          _dashboard = _dashboard?.TaskPane.CurrentDashboard;

          Logger.RecordEvent("Settings - Switch to Tree View");
          HasSavedChanges = true;
        }
      }

      // If color settings have been changed, update them everywhere they are used
      if (ColorSettingsChanged())
      {
        UpdateColorSettings();
      }
    }

    /// <summary>
    /// Color.FromArgb(r, g, b) drops the picked alpha, so the map always holds opaque colors while
    /// the brush keeps the alpha. Example: picking (128, 255, 0, 0) gives a half-transparent brush
    /// but stores (255, 255, 0, 0). Picking opaque white stores a value equal to _disabledColor, so
    /// Save treats that category as disabled. An anchor name not listed in the switch changes
    /// nothing.
    /// </summary>
    public void SetColor(System.Windows.Media.Color color)
    {
      switch (PopupAnchorElementName)
      {
        case "UsedNotDefinedColor":
          UsedNotDefinedBackgroundColor = new SolidColorBrush(color);
          _markupCategoryToColor[MarkupCategory.UsedNotDefined] = Color.FromArgb(color.R, color.G, color.B);
          break;
        case "DefinedNotUsedColor":
          DefinedNotUsedBackgroundColor = new SolidColorBrush(color);
          _markupCategoryToColor[MarkupCategory.DefinedNotUsed] = Color.FromArgb(color.R, color.G, color.B);
          break;
        case "InconsistentCapitalizationColor":
          InconsistentCapitalizationBackgroundColor = new SolidColorBrush(color);
          _markupCategoryToColor[MarkupCategory.InconsistentCapitalization] = Color.FromArgb(color.R, color.G, color.B);
          break;
        case "DefinitionColor":
          DefinitionBackgroundColor = new SolidColorBrush(color);
          _markupCategoryToColor[MarkupCategory.Definition] = Color.FromArgb(color.R, color.G, color.B);
          break;
      }
    }

    /// <summary>
    /// Shows the swatch as transparent and stores the white marker, which UpdateColorSettings reads
    /// as "disable this category".
    /// </summary>
    public void DisableCategory()
    {
      switch (PopupAnchorElementName)
      {
        case "UsedNotDefinedColor":
          UsedNotDefinedBackgroundColor = new SolidColorBrush(Colors.Transparent);
          _markupCategoryToColor[MarkupCategory.UsedNotDefined] = _disabledColor;
          break;
        case "DefinedNotUsedColor":
          DefinedNotUsedBackgroundColor = new SolidColorBrush(Colors.Transparent);
          _markupCategoryToColor[MarkupCategory.DefinedNotUsed] = _disabledColor;
          break;
        case "InconsistentCapitalizationColor":
          InconsistentCapitalizationBackgroundColor = new SolidColorBrush(Colors.Transparent);
          _markupCategoryToColor[MarkupCategory.InconsistentCapitalization] = _disabledColor;
          break;
        case "DefinitionColor":
          DefinitionBackgroundColor = new SolidColorBrush(Colors.Transparent);
          _markupCategoryToColor[MarkupCategory.Definition] = _disabledColor;
          break;
      }
    }

    /// <summary>
    /// Runs once per category from the constructor, filling both the map and the swatch brush.
    /// </summary>
    private void LoadColorsFromSettingsForCategory(MarkupCategory category)
    {
      var markupColor = GetColorFromSettingsForMarkupCategory(category);
      _markupCategoryToColor.Add(category, markupColor);
      switch (category)
      {
        case MarkupCategory.UsedNotDefined:
          UsedNotDefinedBackgroundColor = GetBackgroundColorFromMarkupColor(markupColor);
          break;
        case MarkupCategory.DefinedNotUsed:
          DefinedNotUsedBackgroundColor = GetBackgroundColorFromMarkupColor(markupColor);
          break;
        case MarkupCategory.InconsistentCapitalization:
          InconsistentCapitalizationBackgroundColor = GetBackgroundColorFromMarkupColor(markupColor);
          break;
        case MarkupCategory.Definition:
          DefinitionBackgroundColor = GetBackgroundColorFromMarkupColor(markupColor);
          break;
      }
    }

    /// <summary>
    /// Categories outside the four listed read as White, which means disabled.
    /// </summary>
    private Color GetColorFromSettingsForMarkupCategory(MarkupCategory category)
    {
      switch (category)
      {
        case MarkupCategory.UsedNotDefined:
          return Configuration.ActiveDraftingUsedNotDefinedColor;
        case MarkupCategory.DefinedNotUsed:
          return Configuration.ActiveDraftingDefinedNotUsedColor;
        case MarkupCategory.InconsistentCapitalization:
          return Configuration.ActiveDraftingInconsistentCapitalizationColor;
        case MarkupCategory.Definition:
          return Configuration.ActiveDraftingDefinitionColor;
        default:
          return Color.White;
      }
    }

    /// <summary>
    /// Writes the map's value into the matching Configuration property; other categories are not
    /// written.
    /// </summary>
    private void SaveColorInSettingsForMarkupCategory(MarkupCategory category)
    {
      switch (category)
      {
        case MarkupCategory.UsedNotDefined:
          Configuration.ActiveDraftingUsedNotDefinedColor = _markupCategoryToColor[category];
          break;
        case MarkupCategory.DefinedNotUsed:
          Configuration.ActiveDraftingDefinedNotUsedColor = _markupCategoryToColor[category];
          break;
        case MarkupCategory.InconsistentCapitalization:
          Configuration.ActiveDraftingInconsistentCapitalizationColor = _markupCategoryToColor[category];
          break;
        case MarkupCategory.Definition:
          Configuration.ActiveDraftingDefinitionColor = _markupCategoryToColor[category];
          break;
      }
    }

    /// <summary>
    /// A white color gives a fully transparent brush, matching what DisableCategory shows. Any
    /// other color keeps its ARGB, so FromArgb(255, 0, 128, 0) becomes an opaque green brush.
    /// </summary>
    private SolidColorBrush GetBackgroundColorFromMarkupColor(Color color)
    {
      return color.ToArgb() == DisabledColorArgb ?
                new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0)) :
                new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    /// <summary>
    /// Markup is removed first, colors are applied, and markup is then redrawn, so the document
    /// shows the new colors.
    /// </summary>
    private void UpdateColorSettings()
    {
      var currViewModel = _dashboard?.TaskPane;

      // if MarkUp Button is currently selected, unMarkup
      if (currViewModel != null && currViewModel.IsMarkupButtonPressed)
      {
        currViewModel.MarkUp(false, MarkupFeature.ActiveDrafting);
      }

      foreach (var category in _activeDraftingCategories)
      {
        var markupColor = _markupCategoryToColor[category];
        if (currViewModel != null)
        {
          // Only categories whose color differs from the task pane's current color are touched.
          if (markupColor.ToArgb() != currViewModel.GetActiveDraftingColor(category).ToArgb())
          {
            // A white entry disables the category only if it is still enabled. Otherwise the color
            // is applied as is.
            if (markupColor.ToArgb() == DisabledColorArgb &&
                currViewModel.IsCategoryEnabled(category))
            {
              currViewModel.DisableMarkupCategory(category);
            }
            else
            {
              currViewModel.SetActiveDraftingColor(category, markupColor);
            }
          }
        }

        // save settings to config
        if (markupColor.ToArgb() != GetColorFromSettingsForMarkupCategory(category).ToArgb())
        {
          SaveColorInSettingsForMarkupCategory(category);
        }
      }

      // if MarkUp Button was currently selected, remarkup
      if (currViewModel != null && currViewModel.IsMarkupButtonPressed)
      {
        currViewModel.MarkUp(true, MarkupFeature.ActiveDrafting);
      }
    }

    /// <summary>
    /// Returns true at the first category whose mapped color differs from Configuration. Categories
    /// missing from the map are skipped.
    /// </summary>
    private bool ColorSettingsChanged()
    {
      foreach (var category in _activeDraftingCategories)
      {
        if (_markupCategoryToColor.TryGetValue(category, out Color markupColor))
        {
          if (markupColor.ToArgb() != GetColorFromSettingsForMarkupCategory(category).ToArgb())
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Neither radio-button setter raises PropertyChanged, so this suits the constructor, before
    /// the view reads the values. A DashboardType other than Tile or Tree leaves both flags false.
    /// </summary>
    private void UpdateRadioButtonSelections()
    {
      switch (Configuration.DashboardType)
      {
        case DashboardType.Tile:
          TileViewChecked = true;
          TreeViewChecked = false;
          break;
        case DashboardType.Tree:
          TreeViewChecked = true;
          TileViewChecked = false;
          break;
      }
    }

    /// <summary>
    /// Logs from the current value of IsStickySettingsChecked, so it relies on that property
    /// already being updated when the command runs.
    /// </summary>
    private void OnStickySettingsCheckbox()
    {
      Logger.RecordEvent(IsStickySettingsChecked ? "Settings - Enable Sticky Settings" : "Settings - Disable Sticky Settings");
    }

    #region Properties

    public override bool HasSavedChanges { get; protected set; }

    public string Name { get; }
    public ICommand ResetToDefaultsCommand { get; }
    public ICommand StickySettingsCheckboxCommand { get; }

    /// <summary>
    /// Setting one style flag sets the other to its opposite, so setting TreeViewChecked to false
    /// selects the tile view.
    /// </summary>
    public bool TreeViewChecked
    {
      get => _treeViewChecked;
      set
      {
        if (_treeViewChecked == value) return;
        _treeViewChecked = value;
        _tileViewChecked = !value;
      }
    }

    public bool TileViewChecked
    {
      get => _tileViewChecked;
      set
      {
        if (_tileViewChecked == value) return;
        _tileViewChecked = value;
        _treeViewChecked = !value;
      }
    }

    public Brush UsedNotDefinedBackgroundColor
    {
      get => _usedNotDefinedBackgroundColor;
      set
      {
        _usedNotDefinedBackgroundColor = value;
        OnPropertyChanged(nameof(UsedNotDefinedBackgroundColor));
      }
    }

    public Brush DefinedNotUsedBackgroundColor
    {
      get => _definedNotUsedBackgroundColor;
      set
      {
        _definedNotUsedBackgroundColor = value;
        OnPropertyChanged(nameof(DefinedNotUsedBackgroundColor));
      }
    }

    public Brush InconsistentCapitalizationBackgroundColor
    {
      get => _inconsistentCapitalizationBackgroundColor;
      set
      {
        _inconsistentCapitalizationBackgroundColor = value;
        OnPropertyChanged(nameof(InconsistentCapitalizationBackgroundColor));
      }
    }

    public Brush DefinitionBackgroundColor
    {
      get => _definitionBackgroundColor;
      set
      {
        _definitionBackgroundColor = value;
        OnPropertyChanged(nameof(DefinitionBackgroundColor));
      }
    }

    public string PopupAnchorElementName { get; set; }

    /// <summary>
    /// Writes the backing field directly, so the timer is neither started nor stopped and the
    /// notification is raised at once for both open and closed.
    /// </summary>
    public void ForcePopupUpdate(bool open)
    {
      _isPopupOpen = open;
      OnPropertyChanged(nameof(IsPopupOpen));
    }

    private void OnResetToDefaults()
    {
      Logger.RecordEvent("Settings - Reset Sticky Settings");
      Configuration.ResetStickySettingsToDefault();
      IsResetToDefaultsEnabled = false;
      _dashboard?.TaskPane.ReloadStickySettings();
    }

    /// <summary>
    /// This takes effect immediately, not on Save. Turning it on copies the current dashboard's
    /// tile and tree settings into Configuration, turning it off resets them to defaults, and
    /// Configuration is saved in both cases.
    /// </summary>
    public bool IsStickySettingsChecked
    {
      get => _isStickySettingsChecked;
      set
      {
        if (value == _isStickySettingsChecked) return;

        _isStickySettingsChecked = value;
        OnPropertyChanged(nameof(IsStickySettingsChecked));
        Configuration.EnableStickySettings = value;

        if (value)
        {
          if (_dashboard != null)
          {
            Configuration.TileSettings = _dashboard.TileSettings;
            Configuration.TreeSettings = _dashboard.TreeSettings;
          }
        }
        else
        {
          Configuration.ResetStickySettingsToDefault();
        }

        Configuration.Save();
      }
    }

    public bool IsResetToDefaultsEnabled
    {
      get => _isResetToDefaultsEnabled;
      set
      {
        if (value == _isResetToDefaultsEnabled) return;
        _isResetToDefaultsEnabled = value;
        OnPropertyChanged(nameof(IsResetToDefaultsEnabled));
      }
    }

    private bool _inActiveDraftingColor;
    /// <summary>
    /// The popup stays open while either flag is set. For example, leaving the anchor while the
    /// pointer is over the popup keeps IsPopupOpen true.
    /// </summary>
    public bool InActiveDraftingColor
    {
      get => _inActiveDraftingColor;
      set
      {
        _inActiveDraftingColor = value;
        IsPopupOpen = value || _inColorChoosePopup;
      }
    }
    
    private bool _inColorChoosePopup;
    public bool InColorChoosePopup
    {
      get => _inColorChoosePopup;
      set
      {
        _inColorChoosePopup = value;
        IsPopupOpen = value || _inActiveDraftingColor;
      }
    }

    private bool _isPopupOpen;
    /// <summary>
    /// Opening notifies at once and cancels any pending close. Closing only starts the timer, and
    /// the notification comes from the tick.
    /// </summary>
    public bool IsPopupOpen
    {
      get => _isPopupOpen;
      set
      {
        if (value == _isPopupOpen) return;
        _isPopupOpen = value;
        if (value)
        {
          OnPropertyChanged(nameof(IsPopupOpen));
          _popupLeaveTimer.Stop();
        }
        else
        {
          _popupLeaveTimer.Start();
        }
      }
    }

    #endregion

    /// <summary>
    /// Announces the close only if nothing reopened the popup during the timeout, then stops the
    /// timer so it fires once.
    /// </summary>
    private void PopupLeaveTimerOnTick(object sender, EventArgs e)
    {
      if (!IsPopupOpen)
      {
        OnPropertyChanged(nameof(IsPopupOpen));
      }
      _popupLeaveTimer.Stop();
    }

  }
}
