using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using log4net;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard {
    /// <summary>
    /// Tile on the dashboard for one category; the risk-assessment tiles ("TRA"/"TRAA") are kept
    /// off the grid by ShowTile.
    /// </summary>
    public class TileViewModel : DisposableViewModel {
        private readonly IExtendedLogger _logger;
        private string _tileIconStyle;
        private bool _isEnabled;
        private TileDragState _tileDragState;
        private bool _disposed;

        public TileViewModel(TileDashboardViewModel dashboard, MicroEngineTile tile, bool enabled = true) {
            TileId = tile.Id;
            IsEnabled = enabled;
            // Both counts are captured from the tile data at construction, so a window that reads
            // them right away sees values without waiting for later results.
            CountOfFlags = tile.Risk.GuiStateTypeCount[EGuiState.Risk];
            CountOfErrors = tile.Risk.RiskTypeCount[Severity.ERROR];
            TileIndex = tile.TileIndex;
            _logger = AddinLogger.Instance;
            Caption = tile.Title2 ?? tile.Title;
            Tooltip = tile.Tooltip;
            Visible = tile.VisibleOnDashboard;
            Dashboard = dashboard;
            ClickCommand = new DelegateCommand<string>(Click);
            ClickMarkCommand = new DelegateCommand(ClickMark);
            // A weak handler lets the dashboard, which outlives its tiles, avoid keeping a tile
            // alive through its PropertyChanged event.
            WeakEventManager<TileDashboardViewModel, PropertyChangedEventArgs>.AddHandler(
                Dashboard,
                nameof(PropertyChanged),
                Dashboard_PropertyChanged
            );
        }

        /// <summary>
        /// Runs once; a second call returns at once. The dashboard handler is removed and the
        /// current results pane is disposed with it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_disposed) {
                return;
            }

            if (disposing) {
                WeakEventManager<TileDashboardViewModel, PropertyChangedEventArgs>.RemoveHandler(
                    Dashboard,
                    nameof(PropertyChanged),
                    Dashboard_PropertyChanged
                );
                ResultsPane?.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// ShowTile and ShowFilterIcon both read IsConfigureTileMode, so they must be re-raised
        /// whenever the dashboard toggles that mode.
        /// </summary>
        private void Dashboard_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(TileDashboardViewModel.IsConfigureTileMode)) {
                OnPropertyChanged(nameof(ShowTile));
                OnPropertyChanged(nameof(ShowFilterIcon));
            }
        }

        public ITileResults ResultsPane { get; protected set; }

        public int TileIndex { get; private set; }

        /// <summary>
        /// We need another "count" property for the ability to meausre
        /// the number of flags on both the tile and its teaser window. On
        /// the tile, it doesn't seem to matter but on the risk window, its
        /// displayed immediately and is stale: if we respond to PopulateTile
        /// later, its too late to update the count on that already up & showing
        /// window (since we're in the middle of computing the total count). So
        /// we capture the count when RA items are passed to the client and base
        /// the teaser part of the risk window on that.
        /// </summary>
        public int CountOfFlags { get; set; }

        public int CountOfErrors { get; set; }

        public TileDashboardViewModel Dashboard { get; }

        public string TileId { get; }

        public string Caption { get; }

        public string Tooltip { get; }

        /// <summary>
        /// Read from the tile once at construction; later changes to the tile are not reflected
        /// here.
        /// </summary>
        public bool Visible { get; } // at startup only!

        /// <summary>
        /// for supporting Drag and Drop
        /// </summary>
        public int Order { get; set; }

        public ICommand ClickCommand { get; set; }

        public ICommand ClickMarkCommand { get; set; }

        public string TileIconStyle {
            get => _tileIconStyle;
            set {
                if (value == _tileIconStyle) {
                    return;
                }

                _tileIconStyle = value;
                OnPropertyChanged(nameof(TileIconStyle));
            }
        }
        public bool IsEnabled {
            get => _isEnabled;
            set {
                if (value == _isEnabled) {
                    return;
                }
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Dragging tiles around in configure mode
        /// </summary>
        public TileDragState TileDragState {
            get => _tileDragState;
            set {
                if (value == _tileDragState) {
                    return;
                }

                _tileDragState = value;
                OnPropertyChanged(nameof(TileDragState));
            }
        }

        /// <summary>
        /// In configure mode disabled tiles are shown too, so the user can re-enable them;
        /// risk-assessment tiles never show here.
        /// </summary>
        public bool ShowTile => (Dashboard.IsConfigureTileMode || IsEnabled) && !IsRiskAssessment;

        /// <summary>
        /// ResultsPane is read only once the other terms are true, yet it is unset until SetResults
        /// runs, so an enabled tile outside configure mode needs results first.
        /// </summary>
        public bool ShowFilterIcon => !Dashboard.IsConfigureTileMode && IsEnabled && !IsRiskAssessment &&
                                      ResultsPane.AnyFilteredItems;

        public bool IsRiskAssessment => TileId == "TRA" || TileId == "TRAA";

        public SymenexProduct Product => Configuration.Product;

        /// <summary>
        /// Some enhancements to the whitepaper client product-based tile's content are
        /// dependent on the tile names not exactly fitting their buttons.  They results
        /// are better if the default font size is a bit too large and the text is allowed to
        /// abbreviate.  A couple of things help: (1) the button itself resizes based on
        /// the length of its Text (so we can see about three times the number of characters)
        /// and (2) setting the default down a bit looks okay because its usually a little
        /// too big to fit and because buttons resize, its usually just enough to not
        /// abbreviate.  This has been confirmed to be an advantage with the DXTLS product
        /// so only that product will use this setting/feature.
        /// </summary>
        public bool UseVariableSizeButtonText => Configuration.Product == SymenexProduct.DXTLS;

        private void ClickMark() {
            Dashboard.ShowMark();
        }

        /// <summary>
        /// The previous pane is disposed before it is replaced, so a pane is owned by one tile and
        /// must not be reused after being replaced.
        /// </summary>
        public virtual void SetResults(ITileResults results) {
            ResultsPane?.Dispose();
            ResultsPane = results;
            UpdateTileIcon();
        }

        /// <summary>
        /// Needs ResultsPane set; any status not listed falls back to "TileIconDefault". The
        /// strings are style keys and must match the resource names exactly.
        /// </summary>
        public void UpdateTileIcon() {
            switch (ResultsPane.OverallStatus) {
                case TileStatus.AllReviewed:
                    TileIconStyle = "TileIconAllReviewed";
                    break;
                case TileStatus.Error:
                    TileIconStyle = "TileIconError";
                    break;
                case TileStatus.Flagged:
                    TileIconStyle = "TileIconFlag";
                    break;
                case TileStatus.Warning:
                    TileIconStyle = "TileIconWarning";
                    break;
                case TileStatus.None:
                    TileIconStyle = "TileIconNoResults";
                    break;
                default:
                    TileIconStyle = "TileIconDefault";
                    break;
            }
        }

        public void Refresh() {
            UpdateTileIcon();
            OnPropertyChanged(nameof(ShowFilterIcon));
        }

        /// <summary>
        /// In configure mode a click only toggles whether the tile is enabled and opens nothing.
        /// Otherwise the open is logged with its source before results are shown.
        /// </summary>
        public void Click(string source) {
            if (Dashboard.IsConfigureTileMode) {
                IsEnabled = !IsEnabled;
                return;
            }

            var customProperties = new Dictionary<string, string> {
                {"Tile Open Source", source}
            };
            var eventString = $"Tile Opened - {Caption}";
            _logger.RecordEvent(eventString, customProperties);

            Dashboard.ShowResults(ResultsPane, this);
            Dashboard.TurnOffAnimation();
        }
    }
}
