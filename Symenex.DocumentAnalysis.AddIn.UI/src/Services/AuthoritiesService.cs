/*
 * Builds, locates, refreshes, flattens and removes tables of authorities in a Word document. There
 * are two output forms: one Word TOA field per authority category, or a single combined TOC field
 * (points and authorities) fed by TC entry fields that this service writes next to each TA entry.
 * CreateTableOfAuthorities checks that the analysis is current, then runs CreateCategories,
 * PrepareInsertionPoint and MarkAuthorities, inserts the heading and CreateTable, and for the
 * combined form finishes with MergeAdjacentEntriesForSameAuthority. Setting AnalysisContext
 * refreshes the shared state: CurrentToaRange, CurrentTocToaRange and AllTocRanges.
 * _authorityTypeToCategoryIndex maps authority types to Word category indexes; it is loaded at
 * construction and filled in as categories are claimed. The static members
 * (UpdateTableOfAuthorities, FlattenToaAndRemoveTaCodes) work on any Document without that
 * instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Field = Microsoft.Office.Interop.Word.Field;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public partial class AuthoritiesService
    {
        /// <summary>
        /// Where a new table is placed. ReplaceExisting only has an effect when HaveToa or
        /// HaveTocToa is true; PrepareInsertionPoint picks the range to overwrite from
        /// CurrentTocToaRange first, then CurrentToaRange.
        /// </summary>
        public enum InsertLocation
        {
            DocumentTop = 0,
            Cursor = 1,
            ReplaceExisting = 2
        }

        /// <summary>
        /// CreateTable compares (int)TableOfPointsAndAuthorities with a 0/1 flag taken from
        /// settings.CombineTocToa, so these two values must stay 0 and 1.
        /// </summary>
        private enum AuthoritiesTableType
        {
            TableOfAuthorities = 0,
            TableOfPointsAndAuthorities = 1
        }

        private Symenex.DocumentAnalysis.AddIn.UI.Api.IAnalysisContextWordUi _analysisContext;
        /// <summary>
        /// Key under which GetCodesFromFieldString returns the long-form text of a TA field's \l
        /// switch; only the first TA field written for an authority carries it.
        /// </summary>
        private const char TaCodeLongFormIndicator = 'l';
        /// <summary>
        /// The 'f' switch used on both TOC and TC fields to carry an entry identifier.
        /// MarkAuthorities and UpdateTcCodesForAuthorities append "\f &lt;id&gt;" to every TC code
        /// they insert, and a TOC field's \f value decides which TC codes are its own.
        /// </summary>
        private const char TocCodeEntryIdIndicator = 'f';
        /// <summary>
        /// Word's built-in TOA category indexes (1 cases, 2 statutes, 3 other authorities, 4
        /// rules). MarkAuthorities uses them directly as fallbacks, while federal/state categories
        /// get whatever free index CreateCategory claims.
        /// </summary>
        private const int WordCategoryCasesIndex = 1;
        private const int WordCategoryStatutesIndex = 2;
        private const int WordCategoryOtherAuthoritiesIndex = 3;
        private const int WordCategoryRulesIndex = 4;
        /// <summary>
        /// Switch character appended to every TC code and to the combined TOC field this service
        /// creates. A TOC field with it is treated as a points-and-authorities table, and
        /// DeleteFieldCodes with it removes only this service's TC codes.
        /// </summary>
        private const char BelrorixTcCodeIndicator = 'Q';
        /// <summary>
        /// Entry identifier written after \f on the TC codes MarkAuthorities inserts; CreateTable's
        /// combined field uses "\f l" to collect them, and UpdateTableOfAuthorities reuses it for
        /// \Q tables.
        /// </summary>
        private const char BelrorixTocEntryId = 'l';
        /// <summary>
        /// Heading texts that identify a TOC field as a points-and-authorities table, compared
        /// case-insensitively against the trimmed text of one of the three paragraphs above the
        /// field.
        /// </summary>
        private static readonly HashSet<string> PointAndAuthoritiesHeader = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase) { "Points and Authorities", "Table of Points and Authorities", "Table of Authorities"};
        /// <summary>
        /// Inverse of _authorityTypeToCategoryIndex, built on the first read of
        /// CategoryToAuthorityType from the map as it stood at that moment and returned unchanged
        /// afterwards.
        /// </summary>
        private Dictionary<int, EAuthorityType> _categoryToAuthorityType;

        /// <summary>
        /// Document must be assigned before AnalysisContext, because the AnalysisContext setter
        /// scans Document.Fields and computes both table ranges. LoadCategories runs last so it can
        /// read Document's TOA categories.
        /// </summary>
        public AuthoritiesService(Document document,
            DashboardViewModelBase dashboard, 
            Symenex.DocumentAnalysis.AddIn.UI.Api.IAnalysisContextWordUi context,
            IData data,
            ILiveLinkService liveLink)
        {
            Document = document;
            Dashboard = dashboard;
            AnalysisContext = context;
            Data = data;
            LiveLink = liveLink;

            LoadCategories();
        }

        /// <summary>
        /// True when GetToaRange found a table via the analysis context's "ToaTyped" list.
        /// DeleteTableOfAuthorities sets the range back to null.
        /// </summary>
        public bool HaveToa
        {
            get { return CurrentToaRange != null; }
        }
        protected Microsoft.Office.Interop.Word.Range CurrentToaRange { get; private set; }

        /// <summary>
        /// True when GetTocToaRange found a TOC field with a points-and-authorities heading or the
        /// \Q switch.
        /// </summary>
        public bool HaveTocToa
        {
            get { return CurrentTocToaRange != null; }
        }
        protected Microsoft.Office.Interop.Word.Range CurrentTocToaRange { get; private set; }
        protected Microsoft.Office.Interop.Word.Document Document { get; }
        public Symenex.DocumentAnalysis.AddIn.UI.ViewModels.DashboardViewModelBase Dashboard { get; set; }

        public Symenex.DocumentAnalysis.AddIn.UI.Api.IAnalysisContextWordUi AnalysisContext
        {
            get { return _analysisContext; }
            // Any change of context recomputes every cached location. The COM ranges in
            // AllTocRanges are released before the list is cleared and refilled. A null context
            // leaves CurrentToaRange null, but the TOC-based ranges are still computed, because
            // they only read Document.
            set
            {
                _analysisContext = value;
                CurrentToaRange = GetToaRange(_analysisContext);
                CurrentTocToaRange = GetTocToaRange(_analysisContext);
                foreach (var item in AllTocRanges)
                {
                    Marshal.ReleaseComObject(item);
                }
                AllTocRanges.Clear();
                // Collects every TOC field, the combined table included; IsInATableOfContents
                // later uses these ranges so that no TA code is placed inside a table of contents.
                foreach (Field @field in Document.Fields)
                {
                    if (@field.Type == WdFieldType.wdFieldTOC)
                    {
                        AllTocRanges.Add(@field.GetRange());
                    }
                }
            }
        }

        public ViewModels.IData Data { get; set; }

        public ILiveLinkService LiveLink { get; }

        /// <summary>
        /// Ranges of all TOC fields at the last context change; the AnalysisContext setter owns
        /// them and releases them on the next change.
        /// </summary>
        protected List<Microsoft.Office.Interop.Word.Range> AllTocRanges { get; } = new List<Range>();

        /// <summary>
        /// Maps the server's GroupNameId to an authority type when federal and state are not
        /// divided: every US federal or state group collapses into generic Cases, Statutes or
        /// GenericRules. Lookups are case-sensitive, and a group id not listed here falls through
        /// to Other Authorities in MarkAuthorities.
        /// </summary>
        readonly Dictionary<string, EAuthorityType> _serverCategoryToAuthorityType = new Dictionary<string, EAuthorityType>
        {
            {"CitationReferencesUs", EAuthorityType.Cases}, //cases
            {"CitationReferencesAus", EAuthorityType.Cases}, //cases
            {"CitationReferencesCa", EAuthorityType.Cases}, //cases
            {"CitationReferencesNz", EAuthorityType.Cases}, //cases
            {"CitationReferencesUk", EAuthorityType.Cases}, //cases
            {"CitationReferencesUsFederal", EAuthorityType.Cases}, //cases
            {"CitationReferencesUsState", EAuthorityType.Cases}, //cases
            {"LegislationReferencesAus", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesCa", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesNz", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesUk", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesUs", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesUsFederal", EAuthorityType.Statutes}, //generic statutes
            {"LegislationReferencesUsState", EAuthorityType.Statutes}, //generic statutes
            {"RuleReferencesUs", EAuthorityType.GenericRules}, //generic
            {"RuleReferencesUsFederal", EAuthorityType.GenericRules}, //generic
            {"RuleReferencesUsState", EAuthorityType.GenericRules} //generic
        };

        readonly Dictionary<string, EAuthorityType> _serverCategoryToAuthorityTypeFedState = new Dictionary<string, EAuthorityType>
        {
            {"LegislationReferencesUsFederal", EAuthorityType.FedStatutes}, //fedstatutes
            {"LegislationReferencesUsState", EAuthorityType.StateStatutes}, //statestatutes
            {"LegislationReferencesUs", EAuthorityType.Statutes}, //statutes
            {"LegislationReferencesAus", EAuthorityType.Statutes}, //generic
            {"LegislationReferencesCa", EAuthorityType.Statutes}, //generic
            {"LegislationReferencesNz", EAuthorityType.Statutes}, //generic
            {"LegislationReferencesUk", EAuthorityType.Statutes}, //generic
            {"CitationReferencesUsFederal", EAuthorityType.FedCases}, //fedcases
            {"CitationReferencesUsState", EAuthorityType.StateCases}, //statecases
            {"CitationReferencesUs", EAuthorityType.Cases}, //cases
            {"CitationReferencesAus", EAuthorityType.Cases}, //generic
            {"CitationReferencesCa", EAuthorityType.Cases}, //generic
            {"CitationReferencesNz", EAuthorityType.Cases}, //generic
            {"CitationReferencesUk", EAuthorityType.Cases}, //generic
            {"RuleReferencesUsFederal", EAuthorityType.FedRules}, //fedrules
            {"RuleReferencesUsState", EAuthorityType.StateRules}, //staterules
            {"RuleReferencesUs", EAuthorityType.GenericRules} //generic
        };

        /// <summary>
        /// Category names written by CreateCategory and matched case-insensitively by
        /// LoadCategories and the federal/state Is* helpers. Renaming an entry stops categories
        /// already named in saved documents from being recognised.
        /// </summary>
        readonly Dictionary<EAuthorityType, string> _authorityTypeToDefaultCategoryName = new Dictionary<EAuthorityType, string>
        {
            {EAuthorityType.Cases, "Cases"},
            {EAuthorityType.FedCases, "Federal Cases"},
            {EAuthorityType.StateCases, "State Cases"},
            {EAuthorityType.Statutes, "Statutes"},
            {EAuthorityType.FedStatutes, "Federal Statutes"},
            {EAuthorityType.StateStatutes, "State Statutes"},
            {EAuthorityType.GenericRules, "Rules"},
            {EAuthorityType.FedRules, "Federal Rules"},
            {EAuthorityType.StateRules, "State Rules"},
            {EAuthorityType.Generic, "Other Authorities"}
        };

        /// <summary>
        /// Order in which CreateTable appends TOA fields: within cases, statutes and rules, federal
        /// comes before state and state before generic, and Other Authorities is last.
        /// </summary>
        readonly List<EAuthorityType> _toaSectionSortOrder = new List<EAuthorityType>
        {
            EAuthorityType.FedCases,
            EAuthorityType.StateCases,
            EAuthorityType.Cases,
            EAuthorityType.FedStatutes,
            EAuthorityType.StateStatutes,
            EAuthorityType.Statutes,
            EAuthorityType.FedRules,
            EAuthorityType.StateRules,
            EAuthorityType.GenericRules,
            EAuthorityType.Generic
        };

        /// <summary>
        /// Authority type to Word TOA category index. It is filled by LoadCategories from existing
        /// category names, by CreateCategories, and lazily by AuthorityTypeToCategoryIndex; entries
        /// are never removed.
        /// </summary>
        readonly Dictionary<EAuthorityType, int> _authorityTypeToCategoryIndex = new Dictionary<EAuthorityType, int>();

        public Dictionary<int, EAuthorityType> CategoryToAuthorityType
        {
            get
            {
                if (_categoryToAuthorityType == null)
                {
                    _categoryToAuthorityType = _authorityTypeToCategoryIndex.ToDictionary(x => x.Value, x => x.Key);
                }
                return _categoryToAuthorityType;
            }
        }

        /// <summary>
        /// The generic categories are recognised by Word's fixed index, so renaming them does not
        /// matter. The federal/state helpers below match by name instead, because those categories
        /// sit at whatever free index CreateCategory claimed.
        /// </summary>
        private bool IsGenericLegislation(TableOfAuthoritiesCategory category)
        {
            return category.Index == WordCategoryStatutesIndex;
        }

        private bool IsStateLegislation(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.StateStatutes], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFederalLegislation(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.FedStatutes], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsGenericCases(TableOfAuthoritiesCategory category)
        {
            return category.Index == WordCategoryCasesIndex;
        }

        private bool IsStateCases(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.StateCases], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFederalCases(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.FedCases], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsGenericRules(TableOfAuthoritiesCategory category)
        {
            return category.Index == WordCategoryRulesIndex;
        }

        private bool IsStateRules(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.StateRules], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFederalRules(TableOfAuthoritiesCategory category)
        {
            return string.Equals(category.Name, _authorityTypeToDefaultCategoryName[EAuthorityType.FedRules], StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsUncategorized(TableOfAuthoritiesCategory category)
        {
            return category.Index == WordCategoryOtherAuthoritiesIndex;
        }

        /// <summary>
        /// A table may only be created when the Word cursor is in the main text story, not in a
        /// header, footnote, text box or similar.
        /// </summary>
        public bool IsWordCursorAtValidCreateLocation()
        {
            var cursor = new WordCursor(Document.Application);
            return cursor.InMainStory();
        }

        /// <summary>
        /// Entry point for building a table. It refuses to run on stale analysis data, then makes
        /// all document edits in one callback: categories, insertion point, TA/TC marking, heading,
        /// fields and, for the combined form, merging of entries. Afterwards it re-analyses so the
        /// dashboard sees the new fields. It returns early without editing if the document changed,
        /// analysis is running, or any source lacks text; in those cases a refresh only happens if
        /// the user picks the refresh button.
        /// </summary>
        public async System.Threading.Tasks.Task CreateTableOfAuthorities(IEnumerable<ItemViewModel> items, AuthoritiesService.InsertLocation insertLocation, TileSettingsTableOfAuthoritiesViewModel settings)
        {
            // Materialised once because the items are enumerated several times: the validation
            // loop, MarkAuthorities and GetLongForms.
            var itemViewModels = items.ToList();
            // If the doc has changed, we have to assume that they've removed or added sources that we didn't know about.
            if (Data.IsDocumentChanged || Data.IsAnalysing)
            {
                Mouse.OverrideCursor = Cursors.Hand;
                if (BaseViewModel.ShowDialogWithRefreshButton(Properties.Resources.WarningMessageAuthoritiesNeedsRefreshDocChange))
                    Data?.Analyze(AnalysisInitiatingAction.Refresh);
                return;
            }
            // A null SourceText on any source means the items no longer match the document; the
            // first one found aborts the whole build before anything is changed.
            foreach (ItemViewModel item in itemViewModels)
            {
                foreach (SourceViewModel child in item.ChildrenFromCurrentDocument)
                {
                    if (child.SourceText == null)
                    {
                        Mouse.OverrideCursor = Cursors.Hand;
                        if (BaseViewModel.ShowDialogWithRefreshButton(Properties.Resources.WarningMessageAuthoritiesNeedsRefresh))
                            Data?.Analyze(AnalysisInitiatingAction.Refresh);
                        return;
                    }
                }
            }
            // Stays true unless the no-authorities branch clears it. Once the callback returns, a
            // true value triggers a full re-analysis so the new TA, TC and TOA fields are picked
            // up.
            bool needRefresh = true;
            // All edits run inside the callback given to ScreenUpdating.Stop. A return inside the
            // lambda only leaves the callback, so the refresh check below still runs.
            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Document,
                () =>
                {
                    Range insertedTable = null;
                    Microsoft.Office.Interop.Word.Pane pane = Document.ActiveWindow.ActivePane;
                    // ShowAll is saved and restored in the finally block, so the user's display of
                    // non-printing marks is unchanged even if building fails.
                    bool originalShowAll = pane.View.ShowAll;
                    try
                    {
                        pane.View.ShowAll = false; // remove the paragraph marks & other non-printable marks

                        // The setting decides between a combined points-and-authorities table (one
                        // TOC field) and a classic table (TOA fields per category).
                        var tableType = settings.CombineTocToa
                           ? AuthoritiesTableType.TableOfPointsAndAuthorities
                           : AuthoritiesTableType.TableOfAuthorities;

                        // Categories must exist before MarkAuthorities writes \c indexes into TA
                        // fields. This throws if the document has no free category left to rename.
                        CreateCategories(settings.DivideFederalState);

                        Range insertRange;
                        // Each phase has its own CustomUndoRecord with its own resource title:
                        // preparing, marking, and inserting.
                        using (new CustomUndoRecord(Document, Properties.Resources.UndoPrepareForToaInsert))
                        {
                            // Must run before MarkAuthorities, because it deletes existing TA
                            // codes and this service's TC codes, which would otherwise also remove
                            // the codes about to be written.
                            insertRange = PrepareInsertionPoint(insertLocation, tableType);
                        }

                        HashSet<int> categoriesFound;
                        using (new CustomUndoRecord(Document, Properties.Resources.UndoMarkAuthorities))
                        {
                            // Returns the Word category indexes that received at least one TA
                            // field; CreateTable only emits TOA fields for these.
                            categoriesFound = MarkAuthorities(itemViewModels, tableType, settings);
                        }

                        using (new CustomUndoRecord(Document, Properties.Resources.UndoInsertTableAuthorities))
                        {
                            // show a message and do nothing if table of authorities is set to generate
                            // but there are no authorities
                            if (tableType == AuthoritiesTableType.TableOfAuthorities && categoriesFound.Count == 0)
                            {
                                // Only the classic table is abandoned when nothing was marked; a
                                // combined table is still built because it also lists points.
                                // needRefresh is cleared so no re-analysis follows.
                                Mouse.OverrideCursor = Cursors.Hand;
                                var warningError2 = new WarningDialogViewModel(Properties.Resources.WarningMessageNoAuthorities);
                                DialogService.Instance.ShowDialog(warningError2);
                                needRefresh = false;
                                return;
                            }

                            // clear existing table
                            if (insertRange.Start != insertRange.End)
                            {
                                // Delete collapses the range, so the start is kept to rebuild an
                                // empty insertion point at the same place afterwards.
                                var insertStart = insertRange.Start;
                                try
                                {
                                    insertRange.Delete();
                                }
                                catch (Exception ex)
                                {
                                    // If Word rejects the delete, the range is widened by one
                                    // character and deleted again; a second failure propagates out
                                    // of the callback.
                                    insertRange.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
                                    insertRange.Delete();
                                }
                                insertRange = Document.Range(insertStart, insertStart);
                            }

                            // insert the TOA section title and adjust the range's paragraph formatting
                            if (!insertRange.IsInEmptyParagraph())
                            {
                                // Ensures the heading sits in a paragraph of its own. For example,
                                // with the insertion point at "abc|def", a paragraph break is
                                // added before it and another after it, so the heading lands in an
                                // empty paragraph between "abc" and "def".
                                if (!insertRange.StartsAtParagraphBoundary())
                                {
                                    // Paragraphs.Add with a range adds the new paragraph mark
                                    // before that range; collapsing to the end leaves the
                                    // insertion point just after the new mark.
                                    insertRange.Paragraphs.Add(insertRange);
                                    insertRange.Collapse(WdCollapseDirection.wdCollapseEnd);
                                }

                                if (!insertRange.EndsAtParagraphBoundary())
                                {
                                    // With no range argument, the new paragraph mark goes after
                                    // the range; collapsing to the start keeps the insertion point
                                    // in front of it.
                                    insertRange.Paragraphs.Add(Type.Missing);
                                    insertRange.Collapse(WdCollapseDirection.wdCollapseStart);
                                }
                            }

                            // Removes formatting carried over from the surrounding text so the
                            // built-in heading style applies on its own.
                            insertRange.ClearAllFormatting();

                            // Decides whether a new heading is written. It always is for Cursor
                            // and DocumentTop. For ReplaceExisting it is skipped when the kind of
                            // table matches what was there. Replacing a combined table with a
                            // combined one only overwrites the TOC field, and replacing a TOA with
                            // a TOA keeps the old title paragraph. Switching between the two kinds
                            // overwrites the whole old area, so a new heading is needed.
                            var scrollFirst = insertLocation != InsertLocation.ReplaceExisting || HaveTocToa != (tableType == AuthoritiesTableType.TableOfPointsAndAuthorities);
                            if (scrollFirst)
                            {
                                // Heading text and built-in style follow the table type: the TOA
                                // heading style for a classic table, the TOC heading style for a
                                // combined one. It is then centred, given automatic colour, and
                                // the range moves into a fresh paragraph after it.
                                insertRange.Text = (tableType == AuthoritiesTableType.TableOfAuthorities
                                                    ? Properties.Resources.TableOfAuthoritiesSectionTitle
                                                    : Properties.Resources.PointsAndAuthoritiesSectionTitle);
                                insertRange.set_Style(tableType == AuthoritiesTableType.TableOfAuthorities
                                              ? WdBuiltinStyle.wdStyleTOAHeading
                                              : WdBuiltinStyle.wdStyleTOCHeading);
                                insertRange.Font.Color = WdColor.wdColorAutomatic;
                                insertRange.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                                insertRange.InsertParagraphAfter();
                                insertRange.Collapse(WdCollapseDirection.wdCollapseEnd);
                            }

                            // add the TA TOC field
                            if ((categoriesFound?.Any() ?? false) || tableType == AuthoritiesTableType.TableOfPointsAndAuthorities)
                            {
                                // CreateTable returns a range covering all inserted fields; the
                                // finally block scrolls to it and selects it.
                                insertedTable = CreateTable(insertRange, categoriesFound, settings);
                                if (tableType == AuthoritiesTableType.TableOfPointsAndAuthorities)
                                {
                                    // Only the combined table needs merging, because its TOC lists
                                    // one line per TC code. The long forms of the items tell
                                    // authority lines apart from point headings.
                                    var longForms = GetLongForms(itemViewModels);
                                    MergeAdjacentEntriesForSameAuthority(insertedTable, longForms);
                                }
                                // delete TA codes if requested
                                if (settings.RemoveTaFieldCodes)
                                {
                                    Document.DeleteFieldCodes(WdFieldType.wdFieldTOAEntry);
                                    Document.DeleteFieldCodes(WdFieldType.wdFieldTOCEntry, 'Q');
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Runs on success and on early return alike; selection and scrolling only
                        // happen when a table was actually inserted.
                        pane.View.ShowAll = originalShowAll;
                        if (insertedTable != null)
                        {
                            Document.ScrollIntoView(insertedTable);
                            insertedTable.Select();
                        }
                    }
                });
            if (needRefresh)
            {
                // Awaited so the analysis data reflects the document after the fields were added
                // and the entries merged.
                await Data.Analyze(AnalysisInitiatingAction.Refresh);
            }
        }

        /// <summary>
        /// Long forms of the authority items, stored case-insensitively; items that are not
        /// AuthorityItemViewModel add nothing.
        /// </summary>
        private static HashSet<string> GetLongForms(List<ItemViewModel> itemViewModels)
        {
            var longForms = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var item in itemViewModels)
            {
                if (item is AuthorityItemViewModel avm)
                {
                    longForms.Add(avm.TaCodeLongForm);
                }
            }
            return longForms;
        }

        /// <summary>
        /// Collects the \l value of every TA field in the document. UpdateTableOfAuthorities uses
        /// this set when it judges the TOC to hold authorities, so merging can recognise authority
        /// lines without view models.
        /// </summary>
        private static HashSet<string> GetLongFormsFromTaCodes(Document document)
        {
            var longFormMap = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (Field field in document.Fields)
            {
                if (field.Type == WdFieldType.wdFieldTOAEntry)
                {
                    var fieldCodes = field.Code.Text.GetCodesFromFieldString();
                    var entryId = fieldCodes.TryGetValue(TaCodeLongFormIndicator, out string temp) ? temp : null;
                    if (entryId != null)
                    {
                        longFormMap.Add(entryId);
                    }
                }
            }
            return longFormMap;
        }

        /// <summary>
        /// Collects, from each TC field, the value GetCodesFromFieldString returns under the '\0'
        /// key; UpdateTableOfAuthorities uses this set as the long forms when the table is not
        /// judged to contain authorities.
        /// </summary>
        private static HashSet<string> GetLongFormsFromTcCodes(Document document)
        {
            var longFormMap = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (Field field in document.Fields)
            {
                if (field.Type == WdFieldType.wdFieldTOCEntry)
                {
                    var fieldCodes = field.Code.Text.GetCodesFromFieldString();
                    var entryId = fieldCodes.TryGetValue('\0', out string temp) ? temp : null;
                    if (entryId != null)
                    {
                        longFormMap.Add(entryId);
                    }
                }
            }
            return longFormMap;
        }

        /// <summary>
        /// Collapses repeated lines for the same authority inside each point of a combined TOC
        /// result. Each result paragraph is split on tabs. A two-part paragraph whose text is a
        /// known long form is gathered, with its page numbers deduplicated per long form. Any other
        /// paragraph ends the current point, and the gathered run is handed to
        /// MergeAdjacentTopaEntries. Example: "Smith\t3", "Doe\t4", "Smith\t5", then "II.
        /// Argument\t6" gives {Smith:{3,5}, Doe:{4}}, so the first Smith line becomes "3,5" and the
        /// second Smith line is deleted.
        /// </summary>
        private static void MergeAdjacentEntriesForSameAuthority(Range tableRange, HashSet<string> longForms)
        {
            // Find the table
            var toaTocFieldRange = tableRange.GetField(WdFieldType.wdFieldTOC).Result;
            // Starts at the first paragraph of the field's result and stops once a paragraph
            // begins at or after the result's end.
            Paragraph paragraph = toaTocFieldRange.Paragraphs.First;
            var longFormToPagesForCurrentPoint = new Dictionary<string, HashSet<string>>(StringComparer.CurrentCultureIgnoreCase);
            Paragraph firstAuthorityEntryInPoint = null;
            
            // Walk through the entries being careful not to go past the end of the table of authorities
            while (paragraph.Range.Start < toaTocFieldRange.End)
            {
                //A point & authorities is in the form "(longForm)tab(pages, pages)" so if this isn't, treat it like an end of point
                string[] entryParts = paragraph.Range.Text.Split('\t');
                if (entryParts.Length == 2)
                {
                    var longForm = entryParts[0];
                    var pageNumbers = entryParts[1].Trim();
                    // A repeated long form within the same point only adds its page string;
                    // identical page strings are kept once.
                    if (longFormToPagesForCurrentPoint.ContainsKey(longForm))
                    {
                        var pageNumbersForForm = longFormToPagesForCurrentPoint[longForm];
                        if (!pageNumbersForForm.Contains(pageNumbers))
                        {
                            pageNumbersForForm.Add(pageNumbers);
                        }
                    }
                    else if (longForms.Contains(longForm)) // and the most we can do is rewrite and dedupe the original entry.
                    {
                        //An entry that has a long form
                        if (firstAuthorityEntryInPoint == null)
                        {
                            // Remembers where the run starts, because MergeAdjacentTopaEntries
                            // walks forward from this paragraph.
                            firstAuthorityEntryInPoint = paragraph;
                        }
                        longFormToPagesForCurrentPoint.Add(longForm, new HashSet<string>{ pageNumbers });
                    }
                    else // authorities that don't have a long form are left untouched - need some indicator we're done for this section.
                    {
                        if (longFormToPagesForCurrentPoint.Any())
                        {
                            MergeAdjacentTopaEntries(firstAuthorityEntryInPoint, paragraph, longFormToPagesForCurrentPoint);
                        }
                        longFormToPagesForCurrentPoint.Clear();
                        firstAuthorityEntryInPoint = null; // move to the next section, don't try to merge this entry
                    }
                }
                else // an end of point - we need to clean up to account for moving authoriteis so they work in order. Any others left are now considered done.
                {
                    if (longFormToPagesForCurrentPoint.Any())
                    {
                        MergeAdjacentTopaEntries(firstAuthorityEntryInPoint, paragraph, longFormToPagesForCurrentPoint);
                    }
                    longFormToPagesForCurrentPoint.Clear();
                    firstAuthorityEntryInPoint = null; // move to the next section, don't try to merge this entry
                }
                paragraph = paragraph.Next();
            }
            // tidy the last batch
            if (longFormToPagesForCurrentPoint.Any())
            {
                MergeAdjacentTopaEntries(firstAuthorityEntryInPoint, paragraph, longFormToPagesForCurrentPoint);
            }
        }

        /// <summary>
        /// Walks from the run's first entry up to, but not including, the paragraph that ended the
        /// run. The first line for each long form gets all its collected page numbers; the
        /// dictionary key is then removed, so any later line with the same long form falls into the
        /// else branch and is deleted.
        /// </summary>
        private static void MergeAdjacentTopaEntries(Paragraph firstAuthorityEntryInPoint, Paragraph lastAuthorityEntryInPoint, Dictionary<string, HashSet<string>> longFormToPagesForCurrentPoint)
        {
            Paragraph currentParagraph = firstAuthorityEntryInPoint;
            
            while (currentParagraph != null && currentParagraph.Range.Start != lastAuthorityEntryInPoint.Range.Start) // stop when we get to the paragraph marking the state of these things
            {
                //A point & authorities is in the form "(longForm)tab(pages, pages)" so we're only looking at those paragraphs
                string[] entryParts = currentParagraph.Range.Text.Split('\t');
                if (entryParts.Length == 2)
                {
                    //If this isn't a 'processible' form, don't try to touch it. Just skip it and leave it untouched at the end of this point.
                    var longForm = entryParts[0];
                    if (longFormToPagesForCurrentPoint.TryGetValue(longForm, out var currentPageNumbers))
                    {
                        // A single page string means nothing was merged, so the paragraph text is
                        // left as it is.
                        if (currentPageNumbers.Count > 1) // don't bother is we didn't change anything
                        {
                            // replace text of current para with multiple page numbers
                            ReplaceTocEntryPageNumbers(currentParagraph, currentPageNumbers);
                        }
                        longFormToPagesForCurrentPoint.Remove(longForm); // don't reuse the ID
                        currentParagraph = currentParagraph.Next() as Paragraph;
                    }
                    else // This means we've previously processed the appropriate paragraph, get rid of this one
                    {
                        var nextParagraph = currentParagraph.Next() as Paragraph;
                        // The following paragraph is fetched before deleting, since the deleted
                        // paragraph can no longer lead to it.
                        currentParagraph.Range.Delete();
                        currentParagraph = nextParagraph;
                    }
                }
            }
        }
        
        /// <summary>
        /// Rewrites only the page-number part of a TOC line, keeping its text, tab, hyperlink-free
        /// prefix and paragraph mark. Pages are joined with ',' and no space, in the set's
        /// enumeration order. Example: "Smith v. Jones\t3\r" with {"3","5"} becomes "Smith v.
        /// Jones\t3,5\r". Null arguments leave the paragraph untouched.
        /// </summary>
        private static void ReplaceTocEntryPageNumbers(Paragraph tocEntryParagraph, HashSet<string> newPageNumbers)
        {
            if (tocEntryParagraph == null || newPageNumbers == null)
            {
                return;
            }

            var bldr = new StringBuilder(newPageNumbers.ToArray()[0]);
            for (var i = 1; i < newPageNumbers.Count; i++)
            {
                bldr.Append(',');
                bldr.Append(newPageNumbers.ToArray()[i]);
            }
            // Works on a duplicate so the paragraph's own range is not moved; the duplicate starts
            // as the paragraph's last character.
            var workingStoryRange = tocEntryParagraph.Range.Duplicate;
            workingStoryRange.Collapse(WdCollapseDirection.wdCollapseEnd);
            workingStoryRange.MoveStart(Unit: WdUnits.wdCharacter, Count: -1); // select the tab
            
            // When that last character is the paragraph mark, the range shifts back so the mark is
            // never part of the text being replaced.
            if (workingStoryRange.Text == Core.Common.Characters.ParagraphEnd.ToString())
            {
                workingStoryRange.Move(Unit: WdUnits.wdCharacter, Count: -1);
                workingStoryRange.MoveStart(Unit: WdUnits.wdCharacter, Count: -1); // select the actual tab char
            }
            // Widens backwards until the range starts with the last tab on the line, which
            // separates the entry text from the page numbers.
            while (!workingStoryRange.Text.StartsWith('\t'.ToString()))
            {
                workingStoryRange.MoveStart(Unit: WdUnits.wdCharacter, Count: -1); // keep going back till the range starts at the tab before the page numbers
            }

            workingStoryRange.MoveStart(Unit: WdUnits.wdCharacter, Count: 1); // step past the tab
            workingStoryRange.Text = bldr.ToString();
        }

        /// <summary>
        /// Turns every table of authorities into static text and removes every marker field. TA
        /// codes and this service's TC codes are deleted, TOA fields are unlinked, and so are TOC
        /// fields that IsFieldATableOfPointsAndAuthorities accepts. Returns true when any field was
        /// removed or unlinked.
        /// </summary>
        public static bool FlattenToaAndRemoveTaCodes(Document document)
        {
            // deletes TA code fields and replaces TOA fields with static content

            // delete TA codes
            var otherDocumentsModified = CleanoutTcCodes(document);
            otherDocumentsModified |= document.DeleteFieldCodes(WdFieldType.wdFieldTOAEntry);

            // replace TA fields with plain text
            for (var i = document.Fields.Count; i >= 1; i--)
            {
                Field field = document.Fields[i];
                var delete = false;
                if (field.Type == WdFieldType.wdFieldTOA)
                {
                    delete = true;
                }
                else if (field.Type == WdFieldType.wdFieldTOC)
                {
                    // Ordinary tables of contents are kept live; only a TOC recognised as points
                    // and authorities is flattened.
                    delete = IsFieldATableOfPointsAndAuthorities(field);
                }

                if (delete)
                {
                    otherDocumentsModified = true;
                    field.Unlink();
                }
            }

            return otherDocumentsModified;
        }

        /// <summary>
        /// A TOC field counts as points and authorities if it has the \Q switch, or if it has an \f
        /// switch and a recognised heading within the three paragraphs above it. Any other field
        /// type returns false.
        /// </summary>
        private static bool IsFieldATableOfPointsAndAuthorities(Field field)
        {
            var isInfactTopa = false;
            if (field.Type == WdFieldType.wdFieldTOC)
            {
                //Verify TC Code Id family
                var fieldCodes = field.Code.Text.GetCodesFromFieldString();
                isInfactTopa = fieldCodes.ContainsKey(BelrorixTcCodeIndicator);
                if (!isInfactTopa)
                {
                    var fieldHasToaHeader = IsFieldPrecededByTocToaHeader(field, out Paragraph headerParagraph);
                    isInfactTopa = fieldHasToaHeader && fieldCodes.ContainsKey(TocCodeEntryIdIndicator);
                }
            }
            return isInfactTopa;
        }

        /// <summary>
        /// Puts focus on the document and selects the combined table if there is one, otherwise the
        /// classic one. Callers need HaveTocToa or HaveToa to be true first, because
        /// CurrentToaRange is null when neither table was found.
        /// </summary>
        public void SelectToaInDocument()
        {
            Document.ActiveWindow?.SetFocus();
            if (HaveTocToa)
            {
                CurrentTocToaRange.Select();
            }
            else
            {
                CurrentToaRange.Select();
            }
        }

        /// <summary>
        /// Removes the cached tables, and optionally every TA code and this service's TC codes,
        /// under one undo record. Codes are cleaned first because CleanoutTcCodes finds the
        /// combined table's \f id through its TOC field, which must still exist. Returns true if
        /// anything changed.
        /// </summary>
        public bool RemoveTableOfAuthorities(bool includeTaCodes)
        {
            var documentWasModified = false;
            using (new CustomUndoRecord(Document, Properties.Resources.UndoRemoveTableOfAuthorities))
            {
                // TA codes?
                if (includeTaCodes)
                {
                    documentWasModified |= CleanoutTcCodes(Document);
                    documentWasModified |= Document.DeleteFieldCodes(WdFieldType.wdFieldTOAEntry);
                }

                // Points and authorities?
                if (HaveTocToa)
                {
                    documentWasModified |= DeleteTableOfAuthorities(AuthoritiesTableType.TableOfPointsAndAuthorities);
                }

                // Table of authorities?
                if (HaveToa)
                {
                    documentWasModified |= DeleteTableOfAuthorities(AuthoritiesTableType.TableOfAuthorities);
                }
            }

            return documentWasModified;
        }

        /// <summary>
        /// Removes TC codes in two passes: those whose \f id matches the current combined table's
        /// id, then every TC field with the \Q switch. Fields inside excludeRange are passed
        /// through to DeleteFieldCodes so they can be kept. Returns true if either pass changed the
        /// document.
        /// </summary>
        private static bool CleanoutTcCodes(Document document, Range excludeRange = null)
        {
            // clean out TC codes

            bool modified = false;

            // clean up fields so that items in the toPOA don't appear elsewhere, also
            // they can mess up page numbering of the doc
            string id = CurrentTocToaEntryId(document);
            if (id != null)
            {
                modified = RemoveTcFieldsByEntryId(document, id, excludeRange);
            }

            // clean up everything else
            modified |= document.DeleteFieldCodes(WdFieldType.wdFieldTOCEntry, BelrorixTcCodeIndicator, excludeRange: excludeRange);

            return modified;
        }

        /// <summary>
        /// Deletes the cached range for the given table type and nulls it, so HaveToa or HaveTocToa
        /// turns false. Returns false when that table was not present.
        /// </summary>
        private bool DeleteTableOfAuthorities(AuthoritiesTableType tableType)
        {
            bool t = false;
            switch (tableType)
            {
                case AuthoritiesTableType.TableOfAuthorities:
                    if (HaveToa)
                    {
                        CurrentToaRange.Delete();
                        CurrentToaRange = null;
                        t = true;
                    }
                    break;

                case AuthoritiesTableType.TableOfPointsAndAuthorities:
                    if (HaveTocToa)
                    {
                        CurrentTocToaRange.Delete();
                        CurrentTocToaRange = null;
                        t = true;
                    }
                    break;
            }
            return t;
        }

        /// <summary>
        /// Clears old markers and returns the range the new table will be written into. When
        /// replacing, CurrentToaRange is passed as excludeRange so fields inside the existing table
        /// area are not targeted by the deletions. The returned range may be collapsed, or may span
        /// content that CreateTableOfAuthorities deletes first. It stays null for ReplaceExisting
        /// when no table is known.
        /// </summary>
        private Range PrepareInsertionPoint(AuthoritiesService.InsertLocation insertLocation, AuthoritiesTableType tableType)
        {
            Range insertionPoint = null;
            var excludeRange = insertLocation == InsertLocation.ReplaceExisting ? CurrentToaRange : null;

            // delete existing fields for the table being updated
            Document.DeleteFieldCodes(WdFieldType.wdFieldTOAEntry, excludeRange: excludeRange);
            CleanoutTcCodes(Document, excludeRange);

            switch (insertLocation)
            {
                case InsertLocation.Cursor:
                    var cursor = new WordCursor(Document.Application);
                    // Reuses an empty paragraph at the cursor; otherwise a new paragraph is
                    // inserted after the current one and the cursor moves into it.
                    if (!cursor.InAnEmptyParagraph())
                    {
                        cursor.InsertParagraphAndMoveToParagraph(insertAfter: true);
                    }
                    insertionPoint = Document.Application.Selection.Range;
                    // temp refers to the same Range object, so collapsing it also collapses
                    // insertionPoint to the cursor position.
                    Range temp = insertionPoint;
                    temp.Collapse(WdCollapseDirection.wdCollapseStart);
                    insertionPoint.Paragraphs[1].set_Style(WdBuiltinStyle.wdStyleNormal);
                    break;

                case InsertLocation.DocumentTop:
                    // A new first paragraph is used so the table goes above any existing content;
                    // as above, collapsing temp collapses insertionPoint too.
                    var firstParagraph = WordUtilities.ParagraphHelper.InsertParagraphAtTopOfDocument(Document);
                    firstParagraph.set_Style(WdBuiltinStyle.wdStyleNormal);
                    insertionPoint = firstParagraph.Range.Duplicate;
                    temp = insertionPoint;
                    temp.Collapse(WdCollapseDirection.wdCollapseStart);
                    break;

                case InsertLocation.ReplaceExisting:
                    if (HaveTocToa)
                    {
                        if (tableType == AuthoritiesTableType.TableOfPointsAndAuthorities)
                        {
                            // A combined table replacing a combined table overwrites only the TOC
                            // field, from its field start to its field end, so the heading above
                            // it stays.
                            foreach (Field field in CurrentTocToaRange.Fields)
                            {
                                if (field.Type == WdFieldType.wdFieldTOC)
                                {
                                    insertionPoint = Document.Range(field.GetRangeStart(), field.GetRangeEnd());
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A classic table replacing a combined one overwrites the whole
                            // combined area, heading included, and CreateTableOfAuthorities writes
                            // a new heading.
                            insertionPoint = CurrentTocToaRange.Duplicate;
                        }
                    }
                    else if (HaveToa)
                    {
                        // delete the TOA section title paragraph if it exists - topa doesn't need it, but header will create one
                        var includeTitle = false;
                        // Decides whether the first paragraph of the old TOA area is a title to
                        // keep. Only a classic table does this. If the area's start point lies
                        // inside a TOA field there is no title paragraph before the fields, so
                        // includeTitle drops to false.
                        if (tableType == AuthoritiesTableType.TableOfAuthorities)
                        {
                            includeTitle = true;
                            // check fields for TOA later in the doc
                            var newRange = CurrentToaRange.Duplicate; // duplicate because we need to modify this range for the loop
                            try
                            {
                                // this is so that we can correctly position the sentinel in the loop below - inside the range
                                newRange.Collapse(WdCollapseDirection.wdCollapseStart);

                                var documentFields = Document.Fields;
                                foreach (Field field in documentFields)
                                {
                                    if (field.Type == WdFieldType.wdFieldTOA && newRange.InRange(field.GetRange()))
                                    {
                                        includeTitle = false;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                // newRange is a temporary duplicate; it is released even if
                                // scanning the fields throws.
                                Marshal.ReleaseComObject(newRange);
                            }
                        }

                        insertionPoint = CurrentToaRange.Duplicate;
                        if (includeTitle)
                        {
                            // Moves the start one paragraph forward so the existing title
                            // survives; CreateTableOfAuthorities then skips writing a new heading
                            // for this case.
                            insertionPoint.MoveStart(Unit: WdUnits.wdParagraph, Count: 1);
                        }
                    }
                    break;
            }
            return insertionPoint;
        }

        /// <summary>
        /// Inserts the table fields at insertRange and returns a range over them. The combined form
        /// is one TOC field. The classic form is one TOA field per category in _toaSectionSortOrder
        /// that has marked entries, each built from \h, an optional \p, \f when formatting is not
        /// preserved, and \c "n". The fields are laid end to end.
        /// </summary>
        private Range CreateTable(Range insertRange, HashSet<int> categoriesFound, TileSettingsTableOfAuthoritiesViewModel settings)
        {
            int tocToaInd = settings.CombineTocToa ? 1 : 0;
            var range = insertRange;
            int rangeStart = range.Start;
            int rangeEnd = rangeStart;

            if (tocToaInd == (int)AuthoritiesTableType.TableOfPointsAndAuthorities) // Table of Points and Authorities
            {
                // \o "1-9" takes outline headings of levels 1 to 9 as points, and "\f l" pulls in
                // the TC codes written with the 'l' entry id; \Q is the service's own marker
                // switch.
                var combinedTocToaField = "\\o \"1-9\" \\x \\f l \\Q";
                if (settings.PreserveFormatting)
                {
                    combinedTocToaField += $"\"{TocCodeEntryIdIndicator}\"";
                }
                range = range.Fields.Add(range, WdFieldType.wdFieldTOC, combinedTocToaField, Type.Missing).GetRange();
            }
            else
            {
                var fieldCodesBase = "\\h"; // required for hyperlinks
                if (settings.UsePassim)
                {
                    fieldCodesBase += " \\p"; // replace with passim values
                }
                if (!settings.PreserveFormatting)
                {
                    fieldCodesBase += " \\f"; // flatten everything
                }
                foreach (var type in _toaSectionSortOrder)
                {
                    // Runs before the categoriesFound check, so each type in the sort order gets a
                    // Word category (claiming a free one if needed) even when it has no entries;
                    // this throws if none is free.
                    var ind = AuthorityTypeToCategoryIndex(type);
                    if (!categoriesFound.Contains(ind))
                    {
                        continue; // skip section if there's no data
                    }
                    // Example: with \p and no preserved formatting and category 1, the codes are
                    // "\h \p \f \c "1"".
                    var fieldCodes = string.Format(fieldCodesBase + " \\c \"{0}\"", ind);
                    var toaField = range.Fields.Add(range, WdFieldType.wdFieldTOA, fieldCodes, Type.Missing);
                    // The range moves to just after the new field so the next category's field is
                    // appended after it rather than before.
                    rangeEnd = toaField.GetRangeEnd();
                    range.End = rangeEnd;
                    range.Collapse(WdCollapseDirection.wdCollapseEnd);
                    //If the user has selected clean up, remove the TA fields.
                    if (settings.RemoveTaFieldCodes)
                    {
                        // With cleanup requested, each TOA field becomes static text right away,
                        // so deleting the TA codes later does not empty it.
                        toaField.Unlink();
                    }
                }
                // Updates every TOA field in the document, not only the ones just inserted.
                foreach (Field field in Document.Fields)
                {
                    if (field.Type == WdFieldType.wdFieldTOA)
                    {
                        field.Update();
                    }
                }
                // Widens the range back from the first field's start to the last field's end for
                // the caller to scroll to and select.
                range.Start = rangeStart;
                range.End = rangeEnd;
            }
            return range;
        }
        
        private int ComparisonForCategorySort(int first, int second)
        {
            var indexToAuthorityMap = _authorityTypeToCategoryIndex.ToDictionary(x => x.Value, x => x.Key);
            EAuthorityType? firstType = null;
            EAuthorityType? secondType = null;
            if (indexToAuthorityMap.ContainsKey(first))
            {
                firstType = indexToAuthorityMap[first];
            }
            if (indexToAuthorityMap.ContainsKey(second))
            {
                secondType = indexToAuthorityMap[second];
            }
            if (!firstType.HasValue && !secondType.HasValue)
            {
                //both are standard sections - wins based on index number
                return first.CompareTo(second);
            }
            if (firstType.HasValue && !secondType.HasValue)
            {
                //first is a standard section (and wins order), second is custom - first wins with lower index
                return -1;
            }
            if (!firstType.HasValue)
            {
                //first is custom, second is standard value - second wins with lower index
                return 1;
            }

            //both are standard sections - wins based on order in our list
            return ((int)firstType.Value).CompareTo((int)secondType.Value);
        }

        /// <summary>
        /// Writes TA entry fields next to every usable source of each item and, for a combined
        /// table, a TC code as well. Returns the set of category indexes that received a TA field.
        /// Each item's category comes from its explicit TableOfAuthoritiesCategory (remapped for
        /// federal/state), or else from its GroupNameId through the chosen map, with Other
        /// Authorities as the fallback.
        /// </summary>
        private HashSet<int> MarkAuthorities(IEnumerable<ItemViewModel> items, AuthoritiesTableType tableType, TileSettingsTableOfAuthoritiesViewModel settings)
        {
            bool divideFedState = settings.DivideFederalState;
            var mainAuthCategoryHash = divideFedState ? _serverCategoryToAuthorityTypeFedState : _serverCategoryToAuthorityType;
            var categoriesFound = new HashSet<int>();
            
            // One FixService for the whole pass; it is asked to secure each source's paragraph
            // ranges before a field is inserted near them.
            var fixService = new FixService(Document, Dashboard);

            foreach (ItemViewModel item in items)
            {
                int ind;
                if (item is AuthorityItemViewModel itemAsAuth && itemAsAuth.TableOfAuthoritiesCategory != 0)
                {
                    ind = itemAsAuth.TableOfAuthoritiesCategory;

                    // adjust section types if federal/state is selected
                    if (divideFedState)
                    {
                        // courts
                        if (ind == WordCategoryCasesIndex || ind == WordCategoryRulesIndex || ind == WordCategoryStatutesIndex)
                        {
                            if (mainAuthCategoryHash.TryGetValue(item.GroupNameId, out EAuthorityType tempType))
                            {
                                if (tempType == EAuthorityType.FedCases || tempType == EAuthorityType.StateCases
                                    || tempType == EAuthorityType.FedStatutes || tempType == EAuthorityType.StateStatutes
                                    || tempType == EAuthorityType.FedRules || tempType == EAuthorityType.StateRules)
                                {
                                    ind = AuthorityTypeToCategoryIndex(tempType);
                                }
                            }
                        }
                    }
                    else // map fedcases back into cases, etc.
                    {
                        // Without the split, items stored under a federal or state category fall
                        // back to Word's generic index for the same kind. ContainsKey is checked
                        // first so that no new category is created just to compare against it.
                        if ((_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.StateCases) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.StateCases))
                            || (_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.FedCases) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.FedCases)))
                        {
                            ind = WordCategoryCasesIndex;
                        }
                        else if ((_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.StateStatutes) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.StateStatutes))
                            || (_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.FedStatutes) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.FedStatutes)))
                        {
                            ind = WordCategoryStatutesIndex;
                        }
                        else if ((_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.StateRules) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.StateRules))
                            || (_authorityTypeToCategoryIndex.ContainsKey(EAuthorityType.FedRules) && ind == AuthorityTypeToCategoryIndex(EAuthorityType.FedRules)))
                        {
                            ind = WordCategoryRulesIndex;
                        }
                    }
                }
                else // Statutes autonumber from main categories, but citation references fall into 'other authorities'
                {
                    // Example: without the split, group "LegislationReferencesUk" maps to Statutes
                    // and then to Statutes' category index, while an unknown group id lands in
                    // Other Authorities (index 3).
                    if (mainAuthCategoryHash.ContainsKey(item.GroupNameId))
                    {
                        EAuthorityType tempType = mainAuthCategoryHash[item.GroupNameId];
                        ind = AuthorityTypeToCategoryIndex(tempType);
                    }
                    else
                    {
                        ind = WordCategoryOtherAuthoritiesIndex;
                    }
                }
                // The same long and short form are used for every source of the item; only the
                // first marked source carries the long form.
                var longForm = (item as AuthorityItemViewModel).TaCodeLongForm.Trim();
                var shortForm = ShortFormToUse(item, longForm);
                var firstMarked = true;

                foreach (SourceViewModel source in item.ChildrenFromCurrentDocument)
                {
                    if (source == null)
                    {
                        continue;
                    }
                    // insertRange is a duplicate of the source range and is released in the
                    // finally block, which also runs for each continue below.
                    var sourceRange = source.LazyRange.Range;
                    var insertRange = sourceRange.Duplicate;
                    try
                    {
                        // need to guard against putting TA codes INSIDE other TA or TC codes - it bolloxes up the TOA
                        if (CurrentToaRange != null && sourceRange.InRange(CurrentToaRange))
                        {
                            continue;
                        }
                        if (CurrentTocToaRange != null && sourceRange.InRange(CurrentTocToaRange))
                        {
                            continue;
                        }

                        // no TA codes inside hyperlinks, notes, anything that's not main text
                        if (IsInATableOfContents(sourceRange))
                        {
                            continue;
                        }

                        if (!sourceRange.SupportsTaCodes()) // toa codes cross over floats and endnote/footnotes/reference marks
                        {
                            continue;
                        }

                        fixService.EnsureRangesForParagraphsAffectedByFix(source, FixType.InsertTableOfAuthoritiesCode);

                        // Looks at the single character just after the source; if a TA entry field
                        // starts there from an earlier run, it is deleted so the new code does not
                        // sit next to an old one.
                        insertRange.Collapse(WdCollapseDirection.wdCollapseEnd);
                        insertRange.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
                        if (insertRange.Fields.Count > 0)
                        {
                            Field field = insertRange.Fields[1];
                            if (field.Type == WdFieldType.wdFieldTOAEntry)
                            {
                                field.Delete();
                            }
                        }

                        Field toaField = null;

                        // Sources whose trimmed text is empty get no TA field and do not count
                        // toward categoriesFound, but can still receive a TC code below.
                        var sourceText = source.SourceText.Trim();
                        if (!string.IsNullOrEmpty(sourceText))
                        {
                            string fieldCodes;
                            if (firstMarked)
                            {
                                // Example: long "Smith v. Jones", short "Smith", category 1 gives
                                // \l "Smith v. Jones" \s "Smith" \c "1". Later sources only carry
                                // \s, which Word links to the entry with the matching short
                                // citation.
                                fieldCodes = string.Format("\\l \"{0}\" \\s \"{1}\" \\c \"{2}\"", longForm, shortForm, ind);
                                insertRange.Collapse(WdCollapseDirection.wdCollapseStart);
                                toaField = insertRange.Fields.Add(insertRange, WdFieldType.wdFieldTOAEntry, fieldCodes, Type.Missing);
                                if (toaField != null)
                                {
                                    // Clears inherited character formatting from the field, then
                                    // copies the source's bold, italic, caps and similar
                                    // attributes onto the long-form text inside the code.
                                    toaField.GetRange().Font.Reset();
                                    CopyFormattingToTaOrTcCode(source.LazyRange.Range, toaField);
                                }
                                firstMarked = false;
                            }
                            else
                            {
                                if (string.Compare(sourceText, shortForm, StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    fieldCodes = string.Format("\\s \"{0}\"", shortForm);
                                }
                                else
                                {
                                    fieldCodes = string.Format("\\s \"{0}\"", shortForm);
                                }
                                insertRange.Collapse(WdCollapseDirection.wdCollapseStart);
                                toaField = insertRange.Fields.Add(insertRange, WdFieldType.wdFieldTOAEntry, fieldCodes, Type.Missing);
                            }
                        }

                        if (toaField != null)
                        {
                            // Removes field shading from the inserted code; the category is only
                            // counted once a TA field actually exists.
                            toaField.GetRange().Shading.BackgroundPatternColor = WdColor.wdColorAutomatic;
                            categoriesFound.Add(ind); // track what membership we should show on the TOA
                        }

                        // if the current TOPOA is the combined TOC/TOA, do second step for it
                        if (tableType == AuthoritiesTableType.TableOfPointsAndAuthorities
                            && insertRange.StoryType == WdStoryType.wdMainTextStory
                            )
                        {
                            // put all the TC codes at the beginning of the paragraph - in reverse order
                            insertRange.Collapse(WdCollapseDirection.wdCollapseStart);
                            // If not preserving formatting, all TOC entries will use the same character format.  Just put a TCQ field at the beginning of the paragraph.
                            Range preferredIsPassimRange = null;
                            if (settings.PreserveFormatting)
                            {
                                preferredIsPassimRange = item.ChildrenFromCurrentDocument.First(s =>
                                {
                                    var src = s.LazyRange.Range;
                                    return (!HaveToa || !src.InRange(CurrentToaRange)) && (!HaveTocToa || (!src.InRange(CurrentTocToaRange) && !IsInATableOfContents(sourceRange)));
                                }).LazyRange.Range;
                            }
                            // Each TC code uses the 'l' entry id, which the combined TOC field's
                            // "\f l" collects.
                            InsertAuthorityTcCode(insertRange, longForm, preferredIsPassimRange, BelrorixTocEntryId.ToString());
                        }
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(insertRange);
                    }
                }
            }
            return categoriesFound;
        }

        /// <summary>
        /// Inserts a level-2 TC entry carrying the long form, the \Q marker and, when tocId is
        /// given, "\f tocId". Example: long "Smith v. Jones" with id "l" gives "Smith v. Jones" \l
        /// 2 \Q \f l (the long form in quotes). Formatting is copied from copyFormattingFromRange
        /// when it is provided, and the field's shading is cleared.
        /// </summary>
        private static void InsertAuthorityTcCode(Range insertRange, string longForm, Range copyFormattingFromRange, string tocId)
        {
            using (new WaitCursor())
            {
                int entryLevel = 2;
                string fieldCodes = $"\"{longForm}\" \\l {entryLevel} \\{BelrorixTcCodeIndicator}";
                if (!string.IsNullOrEmpty(tocId))
                {
                    var fieldTocCode = $" \\{TocCodeEntryIdIndicator} {tocId}";
                    fieldCodes += fieldTocCode;
                }

                Field tocEntryField = insertRange.Fields.Add(insertRange, WdFieldType.wdFieldTOCEntry, fieldCodes, Type.Missing);
                if (tocEntryField != null)
                {
                    tocEntryField.GetRange().Font.Reset();
                    if (copyFormattingFromRange != null)
                    {
                        CopyFormattingToTaOrTcCode(copyFormattingFromRange, tocEntryField);
                    }

                    tocEntryField.GetRange().Shading.BackgroundPatternColor = WdColor.wdColorAutomatic;
                }
            }
        }

        /// <summary>
        /// True when the range lies inside any TOC field collected by the AnalysisContext setter;
        /// every TOC range is checked even after a match.
        /// </summary>
        private bool IsInATableOfContents(Range sourceRange)
        {
            var isInATocRange = false;
            foreach (var toc in AllTocRanges)
            {
                if (sourceRange.InRange(toc))
                {
                    isInATocRange = true;
                }
            }
            return isInATocRange;
        }

        /// <summary>
        /// Picks the \s text for an item's TA codes. An explicit TaCodeShortForm wins. Otherwise it
        /// takes the shortest distinct trimmed source text that differs from the long form and does
        /// not start with "Id." or "Ibid.". Example: sources "Smith, 1 U.S. at 3", "Id. at 4" and
        /// "Smith" give "Smith". The long form is used when nothing qualifies.
        /// </summary>
        private string ShortFormToUse(ItemViewModel item, string longForm)
        {
            var id = (item as AuthorityItemViewModel)?.TaCodeShortForm;
            if (id == null)
            {
                //we want the shortest cite that ISN'T "Id." or "Ibid."
                List<string> texts = new List<string>();
                foreach (SourceViewModel source in item.ChildrenFromCurrentDocument)
                {
                    var range = source.LazyRange.Range;
                    // Sources inside the existing table or in stories that cannot hold TA codes
                    // are ignored, matching the sources MarkAuthorities would skip.
                    if (CurrentToaRange != null && range.InRange(CurrentToaRange))
                    {
                        continue; // because we don't want another TA item inside of the TOA!
                    }
                    if (!range.SupportsTaCodes()) // toa codes cross over floats and endnote/footnotes/reference marks
                    {
                        continue;
                    }
                        
                    var textItem = source.SourceText.Trim();
                    if (String.Compare(source.SourceText, longForm, StringComparison.CurrentCultureIgnoreCase) != 0 && !texts.Contains(textItem))
                    {
                        texts.Add(textItem);
                    }
                }

                // List.Sort is not stable, so among texts of equal length which one is chosen is
                // unspecified.
                texts.Sort((s1, s2) => s1.Length.CompareTo(s2.Length));

                if (texts.Count == 0)
                {
                    //No other texts, just use this long form source as the short form
                    id = longForm;
                }
                else
                {
                    //Try to find a usable short form
                    foreach (var source in texts)
                    {
                        if (!source.StartsWith("Id.", StringComparison.CurrentCultureIgnoreCase) 
                            && !source.StartsWith("Ibid.", StringComparison.CurrentCultureIgnoreCase))
                        {
                            id = source;
                            break;
                        }
                    }
                    //All the sources are Id. Ibid. This is bad.
                    if (id == null)
                    {
                        id = longForm;
                    }
                }
            }
            return id;
        }
        
        /// <summary>
        /// Copies character formatting from a source range onto the long-form text inside a TA or
        /// TC field code. The first double quote in the code is taken as the start of that text;
        /// the label then becomes the one character after it. Returns false when no quote is found
        /// before the code's end, or when CopyFormatting reports a mismatch.
        /// </summary>
        private static bool CopyFormattingToTaOrTcCode(Range range, Field taField)
        {
            // need to strip the long form and short form text out of the TOA entry field code
            // attempt to make their character roughly the same

            var origRange = range.Duplicate;

            Range codeRange = taField.Code;
            Range labelRange = codeRange.Duplicate;
            var codeEnd = codeRange.End;
            try
            {
                labelRange.Collapse(WdCollapseDirection.wdCollapseStart);
                labelRange.MoveEnd(WdUnits.wdCharacter, 1);
                // Slides a one-character window right until it covers a quote or reaches the
                // code's end; MoveStart or MoveEnd returning 0 means the window could not move,
                // which also stops the loop.
                while (labelRange.Text != "\"" && labelRange.Start < codeEnd)
                {
                    if (labelRange.MoveStart(WdUnits.wdCharacter, 1) == 0)
                    {
                        break;
                    }
                    if (labelRange.MoveEnd(WdUnits.wdCharacter, 1) == 0)
                    {
                        break;
                    }
                }

                if (labelRange.Text == "\"")
                {
                    labelRange.MoveStart(WdUnits.wdCharacter, 1);
                    labelRange.MoveEnd(WdUnits.wdCharacter, 1);

                    return CopyFormatting(origRange, labelRange);
                }

                return false;
            }
            finally
            {
                // Both duplicates are released whether or not formatting was copied.
                Marshal.ReleaseComObject(origRange);
                Marshal.ReleaseComObject(labelRange);
            }
        }

        private static bool CopyFormatting(Range templateRange, Range targetRange)
        {
            var wrappedCorrectly = true;

            // The length is taken before templateRange is collapsed to its first character; for
            // example, a 14-character source means 14 steps.
            int chars = (templateRange.End - templateRange.Start);
            templateRange.Collapse(WdCollapseDirection.wdCollapseStart);
            templateRange.MoveEnd(WdUnits.wdCharacter, 1);
            if (DocumentExtensions.EscapeChars.Contains(templateRange.Text))
            {
                templateRange.MoveStart(WdUnits.wdCharacter, 1);
                templateRange.MoveEnd(WdUnits.wdCharacter, 1);
                chars--;
            }


            // Both ranges stay one character wide; they advance together at the end of each pass.
            for (int i = 0; i < chars; i++)
            {
                if (templateRange.Text != targetRange.Text) // mismatch of targeted replacements - do not do any checks/assigs
                {
                    if (targetRange.Text != '\u000B'.ToString() || templateRange.Text != Core.Common.Characters.Space.ToString()) // crossing over the 'wrap text' text
                    {
                        wrappedCorrectly = false; // non-textual word item - image, table
                        break;
                    }
                }
                if (targetRange.Font.Bold != templateRange.Font.Bold)
                {
                    targetRange.Font.Bold = templateRange.Font.Bold;
                }
                if (targetRange.Font.Italic != templateRange.Font.Italic)
                {
                    targetRange.Font.Italic = templateRange.Font.Italic;
                }
                if (targetRange.Font.SmallCaps != templateRange.Font.SmallCaps)
                {
                    targetRange.Font.SmallCaps = templateRange.Font.SmallCaps;
                }
                if (targetRange.Font.AllCaps != templateRange.Font.AllCaps)
                {
                    targetRange.Font.AllCaps = templateRange.Font.AllCaps;
                }
                if (targetRange.Font.Underline != templateRange.Font.Underline)
                {
                    targetRange.Font.Underline = templateRange.Font.Underline;
                }
                if (targetRange.Font.Subscript != templateRange.Font.Subscript)
                {
                    targetRange.Font.Subscript = templateRange.Font.Subscript;
                }
                if (targetRange.Font.Superscript != templateRange.Font.Superscript)
                {
                    targetRange.Font.Superscript = templateRange.Font.Superscript;
                }

                /* moving to next character*/
                targetRange.MoveStart(WdUnits.wdCharacter, 1);
                targetRange.MoveEnd(WdUnits.wdCharacter, 1);
                templateRange.MoveStart(WdUnits.wdCharacter, 1);
                templateRange.MoveEnd(WdUnits.wdCharacter, 1);
            }
            return wrappedCorrectly;
        }

        /// <summary>
        /// Returns the cached category index for the type, claiming a free Word category on first
        /// use. Throws if none is free, which aborts whatever edit called it.
        /// </summary>
        private int AuthorityTypeToCategoryIndex(EAuthorityType authorityType)
        {
            if (!_authorityTypeToCategoryIndex.ContainsKey(authorityType))
            {
                var index = CreateCategory(authorityType);
                if (index != -1)
                {
                    _authorityTypeToCategoryIndex[authorityType] = index;
                }
                else
                {
                    throw new Exception("Unable to create TOA category.");
                }
            }
            return _authorityTypeToCategoryIndex[authorityType];
        }

        /// <summary>
        /// Maps each authority type to the document's TOA category that already carries its
        /// default name (Word's own Cases, Statutes, Other Authorities and Rules, or one named by
        /// an earlier CreateCategory), so CreateCategories only names the missing ones.
        /// </summary>
        private void LoadCategories()
        {
            foreach (TableOfAuthoritiesCategory category in Document.TablesOfAuthoritiesCategories)
            {
                foreach (var pair in _authorityTypeToDefaultCategoryName)
                {
                    if (string.Equals(category.Name, pair.Value, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _authorityTypeToCategoryIndex[pair.Key] = category.Index;
                    }
                }
            }
        }

        /// <summary>
        /// Claims categories up front for the sections the chosen split can produce, so running out
        /// of categories throws before any TA code is written. Types already mapped by
        /// LoadCategories, such as Word's own Cases or Statutes, are not touched.
        /// </summary>
        private void CreateCategories(bool divideFederalState)
        {
            List<EAuthorityType> sections;
            if (!divideFederalState)
            {
                sections = new List<EAuthorityType>
                {
                    EAuthorityType.Cases,
                    EAuthorityType.Statutes,
                    EAuthorityType.Generic,
                    EAuthorityType.GenericRules
                };
            }
            else
            {
                sections = new List<EAuthorityType>
                {
                    EAuthorityType.FedCases,
                    EAuthorityType.StateCases,
                    EAuthorityType.FedStatutes,
                    EAuthorityType.StateStatutes,
                    EAuthorityType.GenericRules,
                    EAuthorityType.FedRules,
                    EAuthorityType.StateRules
                };
            }
            
            foreach (EAuthorityType type in sections)
            {
                if (!_authorityTypeToCategoryIndex.ContainsKey(type))
                {
                    var index = CreateCategory(type);
                    if (index != -1)
                    {
                        _authorityTypeToCategoryIndex[type] = index;
                    }
                    else
                    {
                        throw new Exception("Unable to create TOA category.");
                    }
                }
            }
        }

        /// <summary>
        /// A category is treated as free when its name is just its own index as text. For example,
        /// category 8 named "8" is renamed to the type's default name, such as "Federal Cases", and
        /// 8 is returned. Returns -1 when every category already has another name. The rename is
        /// itself a document change.
        /// </summary>
        private int CreateCategory(EAuthorityType categoryType)
        {
            var ind = -1;
            foreach (TableOfAuthoritiesCategory category in Document.TablesOfAuthoritiesCategories)
            {
                if (category.Name == category.Index.ToString())
                {
                    category.Name = _authorityTypeToDefaultCategoryName[categoryType];
                    ind = category.Index;
                    break;
                }
            }
            return ind;
        }

        /// <summary>
        /// Locates the classic table from the first source of the analysis response's "ToaTyped"
        /// list. The range is then widened so that no field straddles either end. Example: a range
        /// of 120–400 with a field spanning 100–300 becomes 100–400. Returns null for a null
        /// context or when no such source exists.
        /// </summary>
        private Range GetToaRange(Symenex.DocumentAnalysis.AddIn.UI.Api.IAnalysisContextWordUi context)
        {
            Range retVal = null;
            if (context != null)
            {
                var toaResult = context.Response.Lists.FirstOrDefault(result => result.GroupNameId == "ToaTyped");
                var source = toaResult?.Sources.FirstOrDefault();
                if (source != null)
                {
                    retVal = context.Navigation.GetNavigationRange(source, context.AllDocumentTokens);
                    // make sure we aren't modifying/overwriting a field while we're replacing
                    foreach (Field field in Document.Fields)
                    {
                        var fStart = field.GetRangeStart();
                        var fEnd = field.GetRangeEnd();
                        if (fStart <= retVal.Start && fEnd > retVal.Start) // the field contains our start point
                        {
                            retVal.Start = fStart;
                        }
                        if (fStart <= retVal.End && fEnd > retVal.End) // the field contains our end point
                        {
                            retVal.End = fEnd;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first TOC field in document order that is a combined table. With a heading
        /// it includes the heading paragraph; with only the \Q switch it covers just the field.
        /// Returns null when no TOC field qualifies.
        /// </summary>
        private Range GetTocToaRange(Symenex.DocumentAnalysis.AddIn.UI.Api.IAnalysisContextWordUi context)
        {
            Range retVal = null;
            foreach (Field field in Document.Fields)
            {
                if (field.Type == WdFieldType.wdFieldTOC)
                {
                    //Find any TOC field preceded by a paragraph with an allowed header text
                    var fieldHasHeader = IsFieldPrecededByTocToaHeader(field, out Paragraph headerParagraph);
                    if (fieldHasHeader)
                    {
                        retVal = field.GetRange().Duplicate;
                        retVal.Start = headerParagraph.Range.Start;
                        break;
                    }
                    //Find a TOC field that has a "\Q" code in it, this means TOPOA
                    var fieldCodes = field.Code.Text.GetCodesFromFieldString();
                    if (fieldCodes.TryGetValue(BelrorixTcCodeIndicator, out string temp))
                    {
                        retVal = field.GetRange().Duplicate;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Checks up to three paragraphs above the field's first paragraph for a recognised
        /// heading. Empty paragraphs are skipped but still count toward the three. On success
        /// headerParagraph is the heading; on failure it is whatever paragraph the loop stopped at,
        /// possibly null.
        /// </summary>
        private static bool IsFieldPrecededByTocToaHeader(Field field, out Paragraph headerParagraph)
        {
            bool retVal = false;
            Paragraph fieldStartParagraph = field.GetRange().Paragraphs.First;
            headerParagraph = fieldStartParagraph.Previous() as Paragraph;
            
            // back up preceding paragraphs to find possible header text base - headers are usually 2-3 graphs up all by themselves
            // otherwise we check the complete contents of every TOC field (to look for TC codes, which is prety expensive overall)
            for (var i = 0; headerParagraph != null && i < 3; i++)
            {
                if (!WordUtilities.ParagraphHelper.IsParagraphEmpty(headerParagraph)) // skip blank paragraphs - short-circuit the check
                {
                    if (IsPointAndAuthoritiesHeader(headerParagraph))
                    {
                        retVal = true;
                        break;
                    }
                }
                headerParagraph = headerParagraph.Previous() as Paragraph;
            }
            return retVal;
        }

        private static bool IsPointAndAuthoritiesHeader(Paragraph paragraph)
        {
            // Trim also removes the trailing paragraph mark, so "Table of Authorities\r" matches.
            var paragraphString = paragraph.Range.Text?.Trim();
            return PointAndAuthoritiesHeader.Contains(paragraphString);
        }

        /// <summary>
        /// Refreshes every table in a document without needing analysis data. TOA fields are simply
        /// updated. A TOC that is a points-and-authorities table gets its TC codes rebuilt from the
        /// TA codes, the TOC updated, and repeated authority lines merged. Returns true if any
        /// field was updated.
        /// </summary>
        public static bool UpdateTableOfAuthorities(Document document)
        {
            var wasFieldUpdated = false;
            using (new WaitCursor())
            {
                AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(document,
                    () =>
                    {
                        // Must turn off Show Field Codes and reset after or the fields will display the field codes instead of results.
                        // Must be after ScreenUpdating.Stop() because it sets ShowFieldCodes = false for some reason.
                        using (new CustomUndoRecord(document, Properties.Resources.UndoUpdateTableAuthorities))
                        {
                            Microsoft.Office.Interop.Word.Pane pane = document.ActiveWindow.ActivePane;
                            bool originalShowFieldCodes = pane.View.ShowFieldCodes;
                            try
                            {
                                pane.View.ShowFieldCodes = false;
                                foreach (Field field in document.Fields)
                                {
                                    if (field.Type == WdFieldType.wdFieldTOA)
                                    {
                                        // Update TOA tables
                                        field.Update();
                                        wasFieldUpdated = true;
                                    }
                                    else if (field.Type == WdFieldType.wdFieldTOC)
                                    {
                                        // See what kind of TOC/TOA table we have
                                        var fieldCodes = field.Code.Text.GetCodesFromFieldString();
                                        string id = null;
                                        
                                        var isPointsAndAuthorities = false;

                                        bool fieldIsTopa;
                                        // A \Q switch marks a combined table built by this
                                        // service: its TC codes use the 'l' id and are all removed
                                        // and rebuilt, and the switch's value becomes
                                        // tableParameters.
                                        if (fieldCodes.TryGetValue(BelrorixTcCodeIndicator, out string tableParameters))
                                        {
                                            isPointsAndAuthorities = true; // characteristic of TOC but there for a different section - code is "\Q"
                                            id = BelrorixTocEntryId.ToString(); // for TOPOAs this will ID all the TC codes associated with TA codes (and TA plus TC codes together).
                                            fieldIsTopa = true; // we have a table of authorities that also includes a TOPOA we have to help manage, so we still need to get the TOC parameters and fix them.
                                        }
                                        else
                                        {
                                            //If the field has a TOPOA header, It might still be the results of a TOPOA, it might have been edited by the user or, maybe even 3rd party software
                                            fieldIsTopa = IsFieldPrecededByTocToaHeader(field, out Paragraph headerParagraph);
                                            if (fieldIsTopa)
                                            {
                                                // A heading alone is not enough; the TOC also needs
                                                // an \f id to tie it to TC codes, and that id is
                                                // used for the rebuild.
                                                fieldIsTopa = fieldCodes.TryGetValue(TocCodeEntryIdIndicator, out id);
                                                if (fieldIsTopa) // i.e., there is a tcid to look for now with the preceding header- but it might be broken by mismatched codes
                                                {
                                                    var toaCodeCount = document.FieldsOfType(WdFieldType.wdFieldTOAEntry).Count;
                                                    var tocCodeCount = document.FieldsOfType(WdFieldType.wdFieldTOCEntry).Count;
                                                    // Judges whether the TOC is mainly driven by
                                                    // authorities. Example: 6 TA and 10 TC codes give
                                                    // 0.6 ≥ 0.5, so true; 4 TA and 10 TC give 0.4, so
                                                    // false; no TA codes give false; TA codes with no TC
                                                    // codes give true. The counts cover the whole
                                                    // document.
                                                    isPointsAndAuthorities = toaCodeCount > 0 && (tocCodeCount == 0 || (double)toaCodeCount / (double)tocCodeCount >= 0.5);
                                                    var needsNoFormating = DoesAutomatedTocUseFormatting(field, document);
                                                    // "f" in tableParameters later makes
                                                    // UpdateTcCodesForAuthorities copy long-form
                                                    // formatting onto each new TC code.
                                                    tableParameters = needsNoFormating ? TocCodeEntryIdIndicator.ToString() : string.Empty;
                                                }
                                            }
                                        }

                                        if (fieldIsTopa)
                                        {
                                            UpdateTcCodesForAuthorities(document, tableParameters, id, isPointsAndAuthorities);

                                            // also update the TOC field itself
                                            UpdateTocField(field, document);
                                            wasFieldUpdated = true;

                                            // Authority lines are recognised by TA long forms when
                                            // the table was judged authority-driven, otherwise by
                                            // values taken from the TC codes.
                                            HashSet<string> longForms = isPointsAndAuthorities ? GetLongFormsFromTaCodes(document) : GetLongFormsFromTcCodes(document);
                                            MergeAdjacentEntriesForSameAuthority(field.GetRange(), longForms);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                pane.View.ShowFieldCodes = originalShowFieldCodes;
                            }
                        }
                    });
            }
            return wasFieldUpdated;
        }

        /// <summary>
        /// Updates every TableOfContents whose range contains the field's code, which rebuilds the
        /// TOC's result.
        /// </summary>
        private static void UpdateTocField(Field field, Document document)
        {
            foreach (TableOfContents toc in document.TablesOfContents)
            {
                if (field.Code.InRange(toc.Range))
                {
                    toc.Update();
                }
            }
        }

        /// <summary>
        /// True when some TC field with the same \f id as the TOC has bold, italic or underline
        /// anywhere in its code. Word reports mixed formatting as a non-zero value, so mixed counts
        /// as formatted. When the TOC has no \f id, TC fields without one also match, since both
        /// values are null.
        /// </summary>
        private static bool DoesAutomatedTocUseFormatting(Field field, Document document)
        {
            var isNormal = false;

            var fieldCodes = field.Code.Text.GetCodesFromFieldString();
            fieldCodes.TryGetValue(TocCodeEntryIdIndicator, out var id);
            
            foreach (Field tcField in document.Fields)
            {
                if (tcField.Type == WdFieldType.wdFieldTOCEntry)
                {
                    var tcFieldCodes = tcField.Code.Text.GetCodesFromFieldString();
                    tcFieldCodes.TryGetValue(TocCodeEntryIdIndicator, out var bookmark);
                    if (id == bookmark)
                    {
                        var code = tcField.Code;
                        if (code.Bold != 0 || code.Italic != 0 || code.Underline != WdUnderline.wdUnderlineNone)
                        {
                            isNormal = true;
                            break;
                        }
                    }
                }
            }
            return isNormal;
        }

        /// <summary>
        /// Regenerates TC codes from the document's main-story TA fields. The long form comes from
        /// the field's own \l value, or, for a \s-only field, from the \l of the field found for
        /// that \s value in document.TaCodes(). TA fields whose long form cannot be resolved get no
        /// TC code. When removeAllExistingTcCodes is set, every TC with this id is deleted up
        /// front; otherwise only same-id TC fields adjacent to each TA field are replaced.
        /// </summary>
        private static void UpdateTcCodesForAuthorities(Document document, string tableParameters, string tocId, bool removeAllExistingTcCodes)
        {
            // In case the TOPOA is not at the _beginning_ of the document, delete jumbled TOPOA fields
            if (removeAllExistingTcCodes) // TC Items while prresent didn't come from this update. Remove and repopulated.
            {
                RemoveTcFieldsByEntryId(document, tocId);
            }

            IDictionary<string, Field> tcFieldsByLongForm = document.TaCodes();
            foreach (Field toaField in document.Fields)
            {
                if (toaField.Type == WdFieldType.wdFieldTOAEntry && toaField.Code.StoryType == WdStoryType.wdMainTextStory)
                {
                    Field fieldWithTaLongForm = null;
                    var fieldCodes = toaField.Code.Text.GetCodesFromFieldString();
                    if (fieldCodes.TryGetValue(TaCodeLongFormIndicator, out string temp)) // its a long form
                    {
                        fieldWithTaLongForm = toaField;
                    }
                    else
                    {
                        // A \s-only TA field borrows the long form, and later the formatting
                        // source, from the matching long-form field.
                        if (fieldCodes.TryGetValue('s', out string taLookupOriginatingLongFormCode) && tcFieldsByLongForm.TryGetValue(taLookupOriginatingLongFormCode, out fieldWithTaLongForm))
                        {
                            fieldCodes = fieldWithTaLongForm.Code.Text.GetCodesFromFieldString();
                            fieldCodes.TryGetValue(TaCodeLongFormIndicator, out temp);
                        }
                    }

                    // it appears we have to set the TOC entry with the correct formatting - NB: we are going to REMOVE TOC/TOA relationship later
                    if (temp != null)
                    {
                        var insertCodesRange = toaField.GetRange();
                        if (!removeAllExistingTcCodes)
                        {
                            // Looks for TC fields in the same paragraph that touch the TA field
                            // and carry this id, so repeated updates do not pile up TC codes next
                            // to one entry.
                            foreach (Field field in insertCodesRange.Paragraphs[1].Range.Fields)
                            {
                                // look for adjacent fields
                                if (field.GetRange().IsAdjacent(insertCodesRange))
                                {
                                    var fcodes = field.Code.Text.GetCodesFromFieldString();
                                    if (fcodes.TryGetValue(TocCodeEntryIdIndicator, out string fcids) && fcids == tocId)
                                    {
                                        field.Delete();
                                    }
                                }
                            }
                        }
                        insertCodesRange.Collapse(WdCollapseDirection.wdCollapseStart);
                        Range copyFormattingFrom = null;
                        // Formatting is copied only when tableParameters contains "f", compared
                        // case-insensitively.
                        if (tableParameters.IndexOf(TocCodeEntryIdIndicator.ToString(), StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            copyFormattingFrom = ExtractLongFormRangeFromTaField(fieldWithTaLongForm);
                        }
                        InsertAuthorityTcCode(insertCodesRange, temp, copyFormattingFrom, tocId);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes TC fields by their \f entry id. An id of "c", empty or null is handled with two
        /// DeleteFieldCodes passes: one called with a null value and the extra flag, one with the
        /// value "c". Any other id gets a single pass for that exact value. Returns true if any
        /// pass changed the document.
        /// </summary>
        private static bool RemoveTcFieldsByEntryId(Document document, string tocId, Range excludeRange = null)
        {
            bool modified = false;
            if (string.Equals(tocId, "c", StringComparison.CurrentCultureIgnoreCase) || string.IsNullOrEmpty(tocId))
            {
                modified |= document.DeleteFieldCodes(WdFieldType.wdFieldTOCEntry, TocCodeEntryIdIndicator, null, true, excludeRange);
                modified |= document.DeleteFieldCodes(WdFieldType.wdFieldTOCEntry, TocCodeEntryIdIndicator, "c", excludeRange: excludeRange);
            }
            else
            {
                modified |= document.DeleteFieldCodes(WdFieldType.wdFieldTOCEntry, TocCodeEntryIdIndicator, tocId, excludeRange: excludeRange);
            }

            return modified;
        }

        /// <summary>
        /// Returns a range over the long-form text inside a TA field code, without its quotes.
        /// Example: for the code TA \l "Smith v. Jones" \s "Smith" it covers Smith v. Jones. A
        /// two-character window first finds "\l", a one-character window then finds the opening
        /// quote, and the end is grown until the next character is the closing quote.
        /// </summary>
        private static Range ExtractLongFormRangeFromTaField(Field longFormField)
        {
            var preferredIsPassimFieldCode = longFormField.Code.Duplicate;
            preferredIsPassimFieldCode.Collapse(WdCollapseDirection.wdCollapseStart);
            preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 2);
           
            while (preferredIsPassimFieldCode.End < longFormField.Code.End
                   && preferredIsPassimFieldCode.Text != "\\l")
            {
                preferredIsPassimFieldCode.MoveStart(Unit: WdUnits.wdCharacter, Count: 1);
                preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            }

            // The range now sits right after "\l"; a one-character window then slides forward to
            // the opening quote.
            preferredIsPassimFieldCode.Collapse(WdCollapseDirection.wdCollapseEnd); // about to move the start up 1, again - but we've verified this part is "\l "
            preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            while (preferredIsPassimFieldCode.End < longFormField.Code.End
                   && preferredIsPassimFieldCode.Text != "\"")
            {
                preferredIsPassimFieldCode.MoveStart(Unit: WdUnits.wdCharacter, Count: 1);
                preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            }

            preferredIsPassimFieldCode.MoveStart(Unit: WdUnits.wdCharacter, Count: 1);
            preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            // preferredIsPassimRange serves as a one-character look-ahead; the result's end grows
            // until that look-ahead reaches the closing quote or the code's end.
            Range preferredIsPassimRange = preferredIsPassimFieldCode.Duplicate;
            preferredIsPassimRange.MoveStart(Unit: WdUnits.wdCharacter, Count: 1);
            preferredIsPassimRange.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            while (preferredIsPassimFieldCode.End < longFormField.Code.End
                   && preferredIsPassimRange.Text != "\"")
            {
                preferredIsPassimFieldCode.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
                preferredIsPassimRange.MoveStart(Unit: WdUnits.wdCharacter, Count: 1);
                preferredIsPassimRange.MoveEnd(Unit: WdUnits.wdCharacter, Count: 1);
            }
            return preferredIsPassimFieldCode;
        }

        /// <summary>
        /// The \f id of the current combined table; null when no TOC qualifies or the qualifying
        /// field has no \f switch. CreateTable's combined field yields "l".
        /// </summary>
        protected static string CurrentTocToaEntryId(Document document)
        {
            string currentTocToaEntryId = null;
            Field currentToaTocField = CurrentTocToaField(document);
            if (currentToaTocField != null)
            {

                var currentTocToaFieldCodes = currentToaTocField.Code.Text.GetCodesFromFieldString();
                currentTocToaFieldCodes.TryGetValue(TocCodeEntryIdIndicator, out currentTocToaEntryId);
            }

            return currentTocToaEntryId;
        }
    
        /// <summary>
        /// First TOC field in document order that IsFieldATableOfPointsAndAuthorities accepts, or
        /// null if none does.
        /// </summary>
        protected static Field CurrentTocToaField(Document document)
        {
            foreach (Field field in document.Fields)
            {
                if (field.Type == WdFieldType.wdFieldTOC && IsFieldATableOfPointsAndAuthorities(field))
                {
                    return field;
                }
            }

            return null;
        }
    }
}
