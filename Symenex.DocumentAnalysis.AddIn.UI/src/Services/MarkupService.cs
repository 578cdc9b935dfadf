/*
 * Applies and removes temporary highlight or underline markup on source ranges in a Word document,
 * grouped by category and colour. Before each range is marked, its formatting is captured through
 * an IRangeTransform and stored for that category. The colour written into the document is the
 * category colour with a small offset in its blue channel (well-known formatting) or red channel
 * (other formatting), so the colour itself records what to restore. UndoMarkup and RefreshMarkup
 * restore from the stored ranges and then search stories for the session's colours, while
 * RemoveAllResidualMarkup searches for every probe colour built in the constructor. MarkUpSources,
 * RefreshMarkup and UndoMarkup each run as one custom undo record and put back the document's
 * saved flag, except for the table-of-authorities feature.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;

#endregion

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    /// <summary>
    /// State belongs to each instance and is tied to the Document, feature and markup type given to
    /// the constructor; the probe colour table is built for MarkupType once, at construction, and
    /// is not rebuilt if the public MarkupType field changes later.
    /// </summary>
    internal class MarkupService
    {
        /// <summary>
        /// Base colour for every highlight probe built in the constructor, whatever colours the
        /// categories use; underline probes use the drafting colours instead.
        /// </summary>
        public static readonly Color ToaColor = Color.Yellow;
        /// <summary>
        /// The custom probe loops run i from 0 to this value inclusive and embed i + 1, so ids 1
        /// through 11 get probes for each base colour.
        /// </summary>
        private const int MaxCustomColors = 10;

        /// <summary>
        /// Ids embedded in a colour's blue channel to say which standard formatting a marked range
        /// had; none is zero because IsStandardSetting uses 0 to mean no standard match.
        /// </summary>
        private enum CommonlyUsedFormatting
        {
            NoUnderline = 1,
            NoHighlight = 2,
            UnderlineSingle = 3,
            Highlight = 4,
            UnderlineDouble = 5,
            BackgroundHighlight = 6
        }

        /// <summary>
        /// Common puts the id into blue and Custom into red, and each leaves the other channel
        /// unchanged, so the two id spaces cannot produce the same colour from one base colour.
        /// </summary>
        private enum EmbedType
        {
            Common,
            Custom
        }

        /// <summary>
        /// Per category: colour, enabled flag, and a map from each marked Range (a Duplicate) to
        /// the formatting it had before markup.
        /// </summary>
        private readonly Dictionary<MarkupCategory, MarkupCategoryInfo> _markupCategoryData =
            new Dictionary<MarkupCategory, MarkupCategoryInfo>();

        /// <summary>
        /// Session map of markup colour to (prior formatting to written WdColor).
        /// DetermineMarkupColorForSettings fills it lazily, RemoveSessionResidualMarkup reads it
        /// inverted, and only UndoMarkup clears it.
        /// </summary>
        private readonly Dictionary<Color, Dictionary<StyleSettings, WdColor>> _styleToColorDictionaryByMarkupColor =
            new Dictionary<Color, Dictionary<StyleSettings, WdColor>>();

        /// <summary>
        /// Probe WdColor to formatting to restore, built once by the constructor;
        /// RemoveResidualMarkup searches for every key here.
        /// </summary>
        private readonly Dictionary<WdColor, StyleSettings> _colorToSettingsDictionary = new Dictionary<WdColor, StyleSettings>();

        /// <summary>
        /// A category added with white starts disabled, and GetCategoryColor returns white for an
        /// unknown category.
        /// </summary>
        private readonly Color _disabledColor = Color.White;

        /// <summary>
        /// Base colours for underline probes; each gets the three common and eleven custom probe
        /// entries.
        /// </summary>
        private readonly HashSet<Color> _possibleActiveDraftingColors = new HashSet<Color>
        {
            Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Turquoise, Color.Blue, Color.Purple, Color.Violet
        };

        public Document Document;
        public MarkupFeature Feature;
        public DocumentMarkupType MarkupType;
        /// <summary>
        /// Set by MarkUpSources and cleared by UndoMarkup; while it is true MarkUpSources returns
        /// without doing anything. RefreshMarkup neither checks nor changes it.
        /// </summary>
        public bool MarkedUp;


        /// <summary>
        /// Colours are compared by ARGB value because Color equality also compares the colour name,
        /// so Color.White and a white built with FromArgb would not be equal.
        /// </summary>
        private int DisabledColorArgb => _disabledColor.ToArgb();

        public MarkupService(Document document, MarkupFeature feature, DocumentMarkupType markupType)
        {
            Document = document;
            Feature = feature;
            MarkupType = markupType;

            // Has to run after Document and MarkupType are set, since it switches on MarkupType
            // and reads the default highlight colour through Document.Application.
            CreateResidualColorToSettingsDictionary();
        }

        public void AddCategory(MarkupCategory category, Color color)
        {
            // Dictionary.Add throws if the category was already added. The category starts enabled
            // unless its colour is white by ARGB value.
            _markupCategoryData.Add(category, new MarkupCategoryInfo(color, color.ToArgb() != DisabledColorArgb));
        }

        public void SetCategoryColor(MarkupCategory category, Color color)
        {
            // Unknown categories are ignored. The enabled flag is left as it is, and ranges
            // already marked keep their old colour until they are marked again.
            if (_markupCategoryData.TryGetValue(category, out var data))
            {
                data.MarkupColor = color;
            }
        }

        public Color GetCategoryColor(MarkupCategory category)
        {
            // An unknown category reports white, the same colour that marks a category as
            // disabled.
            return _markupCategoryData.TryGetValue(category, out var data) ? data.MarkupColor : _disabledColor;
        }

        public void SetCategoryEnabled(MarkupCategory category, bool enabled)
        {
            if (_markupCategoryData.TryGetValue(category, out var data))
            {
                data.IsEnabled = enabled;
            }
        }

        public bool IsCategoryEnabled(MarkupCategory category)
        {
            // False for categories that were never added as well as for disabled ones.
            return _markupCategoryData.TryGetValue(category, out var data) && data.IsEnabled;
        }

        public void UndoMarkup()
        {
            // Captured before any edit so the saved flag can be restored after the undo pass.
            var docSaved = Document.Saved;

            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Document, () =>
            {
                using (new CustomUndoRecord(Document, Resources.UndoMarkupCustomUndoMessage))
                using (new DisableTrackRevisions(Document))
                {
                    foreach (var data in _markupCategoryData.Values)
                    {
                        var styles = data.MarkupStyles;

                        // Keys are copied to a list because entries are removed from the same
                        // dictionary inside the loop, which would otherwise break its enumeration.
                        var keys = styles.Keys.ToList();
                        var firstOrDefault = styles.Values.FirstOrDefault();

                        if (firstOrDefault != null)
                        {
                            // The transform is chosen from the stored settings' own markup type
                            // rather than the MarkupType field, and one transform serves every
                            // range in the category.
                            var markupTransform = CreateRangeTransform(firstOrDefault.MarkupType);

                            foreach (var range in keys)
                            {
                                markupTransform.UndoTransform(range, styles[range]);
                                styles.Remove(range);
                                // Each key is a Duplicate made when it was recorded and owned by
                                // this map, so it is released once removed.
                                Marshal.ReleaseComObject(range);
                            }
                        }

                        styles.Clear();
                    }

                    // Footnote and endnote ranges are never recorded in MarkupStyles, so they, and
                    // any other text still carrying a session colour, are restored here by a
                    // colour search. This must come before the Clear below, which empties the map
                    // the search is built from.
                    RemoveSessionResidualMarkup(WdStoryType.wdMainTextStory);
                    RemoveSessionResidualMarkup(WdStoryType.wdFootnotesStory);
                    RemoveSessionResidualMarkup(WdStoryType.wdEndnotesStory);
                }
            }, true);

            _styleToColorDictionaryByMarkupColor.Clear();

            // Outside the table-of-authorities feature, a document that was saved before the undo
            // is marked saved again, so removing markup alone does not leave it dirty.
            if (Feature != MarkupFeature.TableOfAuthorities)
            {
                if (docSaved && !Document.Saved)
                {
                    Document.Saved = true;
                }
            }

            MarkedUp = false;
        }

        /// <summary>
        /// Probe colours use the same encodings as DetermineMarkupColorForSettings, so marked text
        /// can be found by colour without the session maps and given a formatting back.
        /// </summary>
        private void CreateResidualColorToSettingsDictionary()
        {
            switch (MarkupType)
            {
                case DocumentMarkupType.Highlight:

                    // The restore value for the Highlight id is Word's default highlight colour,
                    // with yellow used when that default is no highlight.
                    var wdHighlight = Document.Application.Options.DefaultHighlightColorIndex;

                    if (wdHighlight == WdColorIndex.wdNoHighlight)
                    {
                        wdHighlight = WdColorIndex.wdYellow;
                    }

                    var highlightStyle =
                        new HighlightStyle(wdHighlight, WdColor.wdColorAutomatic, WdColor.wdColorAutomatic,
                            WdTextureIndex.wdTextureNone);
                    // Example: Yellow is (255,255,0); its blue of 0 is below 127, so id 4 is
                    // added, giving (255,255,4).
                    var highlightProbeColor = EmbedValueInColor(ToaColor, (int) CommonlyUsedFormatting.Highlight,
                        EmbedType.Common);

                    _colorToSettingsDictionary.Add(
                        (WdColor) ColorsHelper.WdColorIntFromColor(highlightProbeColor), highlightStyle);

                    // BackgroundHighlight restores a fixed HighlightStyle that carries red,
                    // because the probe colour encodes only the id, not the shading the text
                    // really had.
                    highlightStyle = new HighlightStyle(WdColorIndex.wdAuto, WdColor.wdColorAutomatic, WdColor.wdColorRed,
                        WdTextureIndex.wdTextureNone);

                    highlightProbeColor = EmbedValueInColor(ToaColor,
                        (int) CommonlyUsedFormatting.BackgroundHighlight, EmbedType.Common);

                    _colorToSettingsDictionary.Add(
                        (WdColor) ColorsHelper.WdColorIntFromColor(highlightProbeColor), highlightStyle);

                    highlightStyle = new HighlightStyle(WdColorIndex.wdAuto, WdColor.wdColorAutomatic,
                        WdColor.wdColorAutomatic, WdTextureIndex.wdTextureNone);

                    highlightProbeColor = EmbedValueInColor(ToaColor,
                        (int) CommonlyUsedFormatting.NoHighlight, EmbedType.Common);

                    _colorToSettingsDictionary.Add(
                        (WdColor) ColorsHelper.WdColorIntFromColor(highlightProbeColor), highlightStyle);

                    // Custom ids restore to automatic formatting because they do not encode the
                    // prior formatting. Example: custom id 1 on Yellow finds red 255, which is not
                    // below 127, so 1 is subtracted, giving (254,255,0).
                    for (var i = 0; i <= MaxCustomColors; i++)
                    {
                        highlightStyle = new HighlightStyle(WdColorIndex.wdAuto, WdColor.wdColorAutomatic,
                            WdColor.wdColorAutomatic, WdTextureIndex.wdTextureNone);

                        highlightProbeColor = EmbedValueInColor(ToaColor, i + 1, EmbedType.Custom);

                        _colorToSettingsDictionary.Add(
                            (WdColor) ColorsHelper.WdColorIntFromColor(highlightProbeColor), highlightStyle);
                    }

                    break;

                case DocumentMarkupType.Underline:

                    // Unlike highlight probes, underline probes are built for every drafting
                    // colour: 3 common plus 11 custom each, so the 8 colours give 112 entries.
                    foreach (var color in _possibleActiveDraftingColors)
                    {
                        var underlineStyle = new UnderlineStyle(WdUnderline.wdUnderlineSingle, WdColor.wdColorAutomatic);
                        // Example with Color.Red (255,0,0): UnderlineSingle id 3 makes blue 0 + 3,
                        // giving (255,0,3).
                        var probeColor = EmbedValueInColor(color, (int) CommonlyUsedFormatting.UnderlineSingle,
                            EmbedType.Common);

                        _colorToSettingsDictionary.Add(
                            (WdColor) ColorsHelper.WdColorIntFromColor(probeColor), underlineStyle);

                        underlineStyle = new UnderlineStyle(WdUnderline.wdUnderlineDouble, WdColor.wdColorAutomatic);
                        probeColor = EmbedValueInColor(color, (int) CommonlyUsedFormatting.UnderlineDouble,
                            EmbedType.Common);

                        _colorToSettingsDictionary.Add(
                            (WdColor) ColorsHelper.WdColorIntFromColor(probeColor), underlineStyle);

                        underlineStyle = new UnderlineStyle(WdUnderline.wdUnderlineNone, WdColor.wdColorAutomatic);
                        probeColor = EmbedValueInColor(color, (int) CommonlyUsedFormatting.NoUnderline,
                            EmbedType.Common);

                        _colorToSettingsDictionary.Add(
                            (WdColor) ColorsHelper.WdColorIntFromColor(probeColor), underlineStyle);

                        for (var i = 0; i <= MaxCustomColors; i++)
                        {
                            // Custom ids restore to no underline.
                            underlineStyle = new UnderlineStyle(WdUnderline.wdUnderlineNone, WdColor.wdColorAutomatic);
                            probeColor = EmbedValueInColor(color, i + 1, EmbedType.Custom);

                            _colorToSettingsDictionary.Add(
                                (WdColor) ColorsHelper.WdColorIntFromColor(probeColor), underlineStyle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores only colours this session wrote, using the inverted session map, so it has to
        /// run while that map is still filled.
        /// </summary>
        private void RemoveSessionResidualMarkup(WdStoryType storyType)
        {
            Microsoft.Office.Interop.Word.Range range;
            // Indexing StoryRanges throws for a story the document cannot supply; that failure is
            // treated as having no story, and nothing is done.
            try
            {
                range = Document.StoryRanges[storyType];
            }
            catch
            {
                range = null;
            }

            if (range == null)
            {
                return;
            }

            var colorToSettings = new Dictionary<WdColor, StyleSettings>();

            // Indexer assignment means a later pair wins over an earlier one for the same WdColor
            // instead of throwing.
            foreach (var dict in _styleToColorDictionaryByMarkupColor.Values)
            {
                foreach (var item in dict)
                {
                    colorToSettings[item.Value] = item.Key;
                }
            }

            RemoveResidualMarkupForColors(range, colorToSettings);
        }

        private void RemoveResidualMarkup(WdStoryType storyType)
        {
            Microsoft.Office.Interop.Word.Range range;
            try
            {
                range = Document.StoryRanges[storyType];
            }
            catch
            {
                range = null;
            }

            if (range == null)
            {
                return;
            }

            // Uses the full probe table, so it finds markup written by any session, not only this
            // one.
            RemoveResidualMarkupForColors(range, _colorToSettingsDictionary);
        }

        private void RemoveResidualMarkupForColors(Microsoft.Office.Interop.Word.Range range,
            Dictionary<WdColor, StyleSettings> colorToSettings)
        {
            // The shared Find object is reset so that no text or formatting condition from an
            // earlier search remains; empty text with Format true matches on formatting alone.
            range.Find.ClearFormatting();
            range.Find.Replacement.ClearFormatting();
            range.Find.Text = string.Empty;
            range.Find.Format = true;
            range.Find.Forward = true;
            // Wrapping lets a search reach text before the current position; the loops detect a
            // wrap when the match start stops moving forward.
            range.Find.Wrap = WdFindWrap.wdFindContinue;

            switch (MarkupType)
            {
                case DocumentMarkupType.Highlight:
                    var highlightTransform = CreateRangeTransform(DocumentMarkupType.Highlight);
                    foreach (var probeColor in colorToSettings)
                    {
                        // Each probe colour is searched separately as a background shading colour,
                        // and each successful Execute moves range onto the match.
                        range.Find.Font.Shading.BackgroundPatternColor = probeColor.Key;
                        range.Find.Execute();

                        while (range.Find.Found)
                        {
                            var lastStart = range.Start;
                            // After the undo the match no longer carries the probe colour, so the
                            // next Execute moves on to another match.
                            highlightTransform.UndoTransform(range, probeColor.Value);
                            range.Find.Execute();

                            // A start at or before the previous one means the search wrapped or
                            // stuck; without this check, wrap-continue would repeat matches
                            // forever.
                            if (range.Start <= lastStart)
                            {
                                // no advancements... probably a corner case
                                break;
                            }
                        }
                    }
                    break;

                case DocumentMarkupType.Underline:
                    var transform = CreateRangeTransform(DocumentMarkupType.Underline);

                    // this should find anything that may have our custom formatting
                    range.Find.Font.Underline = WdUnderline.wdUnderlineThick;
                    // One search covers all underline probes; which probe a match carries is
                    // decided afterwards from its UnderlineColor.
                    range.Find.Execute();

                    while (range.Find.Found)
                    {
                        // the find found something... determine whether it is homogeneous or not
                        var lastStart = range.Start;

                        // A match may span pieces with different underline colours or styles, so
                        // each homogeneous piece is looked up by its own UnderlineColor.
                        if (!transform.IsHomogeneous(range))
                        {
                            var heteroRanges = GetHomogeneousRanges(range, transform);

                            foreach (var heteroRange in heteroRanges)
                            {
                                // Pieces whose colour is not a known probe are left untouched.
                                if (colorToSettings.TryGetValue(heteroRange.Font.UnderlineColor, out var settings))
                                {
                                    transform.UndoTransform(heteroRange, settings);
                                }

                                // Pieces are Duplicates from GetHomogeneousRanges and are released
                                // whether or not they were restored.
                                Marshal.ReleaseComObject(heteroRange);
                            }
                        }
                        else
                        {
                            if (colorToSettings.TryGetValue(range.Font.UnderlineColor, out var settings))
                            {
                                transform.UndoTransform(range, settings);
                            }
                        }

                        range.Find.Execute();

                        // The same wrap check as in the highlight loop ends the search once the
                        // matches stop advancing.
                        if (range.Start <= lastStart)
                        {
                            // no advancements... probably a corner case
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets up no undo record and no saved-flag handling of its own; MarkUpSources calls it
        /// inside its own scopes.
        /// </summary>
        public void RemoveAllResidualMarkup()
        {
            RemoveResidualMarkup(WdStoryType.wdMainTextStory);
            RemoveResidualMarkup(WdStoryType.wdFootnotesStory);
            RemoveResidualMarkup(WdStoryType.wdEndnotesStory);
        }

        public void MarkUpSources(Dictionary<MarkupCategory, HashSet<SourceViewModel>> sourceSets,
            bool removeResidualMarkup = true)
        {
            // A second call while MarkedUp is true does nothing until UndoMarkup has run.
            if (MarkedUp)
            {
                return;
            }

            var bDocSaved = Document.Saved;

            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Document, () =>
            {
                using (new CustomUndoRecord(Document, Resources.MarkupCustomUndoMessage))
                using (new DisableTrackRevisions(Document))
                {
                    // With the default true, every probe colour is removed from all three stories
                    // before new markup is applied.
                    if (removeResidualMarkup)
                    {
                        RemoveAllResidualMarkup();
                    }

                    foreach (var kvp in sourceSets)
                    {
                        var sources = kvp.Value;
                        var category = kvp.Key;

                        // Categories that were never added or are disabled are skipped.
                        if (!_markupCategoryData.TryGetValue(category, out var data) || !data.IsEnabled)
                        {
                            continue;
                        }

                        var transform = CreateRangeTransform(MarkupType);

                        foreach (var sourceVm in sources)
                        {
                            using (new WaitCursor())
                            {
                                // A fresh Range is built for each source and released after
                                // marking; MarkupHomogeneousRange records a Duplicate, a separate
                                // COM object that survives this release.
                                var range = sourceVm.LazyRange.CreateOneOffRange();
                                MarkupRange(category, transform, range, data.MarkupColor);
                                Marshal.ReleaseComObject(range);
                            }
                        }
                    }
                }
            }, false);

            if (Feature != MarkupFeature.TableOfAuthorities)
            {
                if (bDocSaved && !Document.Saved)
                {
                    Document.Saved = true;
                }
            }

            // Set even when every category was skipped, so a later call still returns early until
            // UndoMarkup runs.
            MarkedUp = true;
        }

        private void MarkupRange(MarkupCategory category, IRangeTransform transform, Microsoft.Office.Interop.Word.Range range,
            Color color)
        {
            // The transform decides what counts as homogeneous; split pieces are each marked in
            // the same category colour.
            if (transform.IsHomogeneous(range))
            {
                // easy case
                MarkupHomogeneousRange(category, transform, range, color);
                return;
            }

            // problem case... the range contains mixed formatting
            var homogeneousRanges = GetHomogeneousRanges(range, transform);

            foreach (var homogeneousRange in homogeneousRanges)
            {
                MarkupHomogeneousRange(category, transform, homogeneousRange, color);
            }
        }

        /// <summary>
        /// Splits a range into adjacent pieces that the transform considers homogeneous and returns
        /// them as Duplicates. Example: for four characters aaBB, where a and B differ, the piece
        /// grows 0–1 and 0–2, fails at 0–3, saves 0–2, restarts at 2–3, grows to 2–4, then the loop
        /// ends at the range end and 2–4 is saved.
        /// </summary>
        private List<Microsoft.Office.Interop.Word.Range> GetHomogeneousRanges(Microsoft.Office.Interop.Word.Range heterogeneousRange, IRangeTransform transform)
        {
            // problem case... range contains mixed formatting
            var homos = new List<Microsoft.Office.Interop.Word.Range>();
            var currentRange = heterogeneousRange.Characters.First;

            while (currentRange.End < heterogeneousRange.End)
            {
                currentRange.MoveEnd(WdUnits.wdCharacter);

                // When adding a character makes the piece mixed, that character is dropped, the
                // piece is saved, and a new one-character piece starts where it ended.
                if (!transform.IsHomogeneous(currentRange))
                {
                    currentRange.MoveEnd(WdUnits.wdCharacter, -1);
                    homos.Add(currentRange.Duplicate);
                    currentRange.Collapse(WdCollapseDirection.wdCollapseEnd);
                    currentRange.MoveEnd(WdUnits.wdCharacter);
                }
            }

            // get the last one
            homos.Add(currentRange.Duplicate);
            return homos;
        }

        private void MarkupHomogeneousRange(MarkupCategory category, IRangeTransform transform, Microsoft.Office.Interop.Word.Range currentRange, Color color)
        {
            // save the settings of the current range
            var currentSettings = transform.SaveState(currentRange);

            // Only ranges whose story type is known and is neither footnotes nor endnotes are
            // recorded for exact undo; footnote and endnote markup is removed later only by the
            // session colour search.
            if (currentRange.StoryTypeSafe() is WdStoryType storyType &&
                storyType != WdStoryType.wdFootnotesStory && storyType != WdStoryType.wdEndnotesStory &&
                _markupCategoryData.TryGetValue(category, out var data))
            {
                data.MarkupStyles[currentRange.Duplicate] = currentSettings;
            }
            
            // The colour is chosen from the state captured before the transform, so it encodes
            // what to restore.
            var customMarkupColor = DetermineMarkupColorForSettings(currentSettings, color);

            transform.Transform(currentRange, customMarkupColor);
        }

        /// <summary>
        /// Within a session, the same markup colour and prior settings always get the same WdColor,
        /// with StyleSettings' own equality deciding what counts as the same settings.
        /// </summary>
        private WdColor DetermineMarkupColorForSettings(StyleSettings settings, Color color)
        {
            if (!_styleToColorDictionaryByMarkupColor.TryGetValue(color, out var innerDict))
            {
                innerDict = new Dictionary<StyleSettings, WdColor>();
                // The outer entry is added before the custom index is computed, so the count below
                // includes this colour.
                _styleToColorDictionaryByMarkupColor[color] = innerDict;
            }

            if (!innerDict.TryGetValue(settings, out var wdColor))
            {
                Color customColor;

                if (IsStandardSetting(settings, out var commonSettingsId))
                {
                    customColor = EmbedValueInColor(color, commonSettingsId, EmbedType.Common);
                }
                else
                {
                    // The index comes from how many markup colours are in the session map, not
                    // from how many settings one colour has. Example: with only Red in the map the
                    // count is 1, so index 2 is taken from red 255, giving (253,0,0).
                    var customIndex = _styleToColorDictionaryByMarkupColor.Count + 1;
                    customColor = EmbedValueInColor(color, customIndex, EmbedType.Custom);
                }

                wdColor = (WdColor) ColorsHelper.WdColorIntFromColor(customColor);
                innerDict[settings] = wdColor;
            }

            return wdColor;
        }

        /// <summary>
        /// Brings existing markup in line with a new source set without a full undo: ranges already
        /// marked are kept, recorded ranges no longer wanted are restored, and new sources are
        /// marked.
        /// </summary>
        public void RefreshMarkup(Dictionary<MarkupCategory, HashSet<SourceViewModel>> sourceSets)
        {
            var bDocSaved = Document.Saved;

            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Document, () =>
            {
                using (new CustomUndoRecord(Document, Resources.MarkupCustomUndoMessage))
                using (new DisableTrackRevisions(Document))
                {
                    // Footnote and endnote markup is never recorded, so it is removed here by
                    // colour; those sources then never match a recorded range and are marked again
                    // below.
                    RemoveSessionResidualMarkup(WdStoryType.wdFootnotesStory);
                    RemoveSessionResidualMarkup(WdStoryType.wdEndnotesStory);

                    try
                    {
                        foreach (var kvp in sourceSets)
                        {
                            var category = kvp.Key;
                            var sources = kvp.Value;

                            if (!_markupCategoryData.TryGetValue(category, out var data) || !data.IsEnabled)
                            {
                                continue;
                            }

                            var existingRangeLookup = new HashSet<LightweightRange>();
                            var rangesToKeep = new HashSet<LightweightRange>();

                            // Recorded ranges are turned into LightweightRange values so they can
                            // be compared by value with the incoming sources.
                            foreach (var range in data.MarkupStyles.Keys)
                            {
                                var lwRange = LightweightRange.FromRange(range);
                                existingRangeLookup.Add(lwRange);
                            }

                            var newRangesToMarkup = new List<Microsoft.Office.Interop.Word.Range>();

                            // walk through the incoming sources
                            foreach (var sourceVm in sources)
                            {
                                // sets destroy the identity of a reference type...
                                // so we need to reconstitute an identical "equal" set from the incoming source vms
                                var lwRange = sourceVm.LazyRange.CreateLightweightRange();

                                if (existingRangeLookup.Contains(lwRange))
                                {
                                    // already marked up, therefore retain
                                    rangesToKeep.Add(lwRange);
                                }
                                else
                                {
                                    // Only new sources get a COM Range; UpdateMarkups releases it
                                    // after marking.
                                    var newRange = sourceVm.LazyRange.CreateOneOffRange();
                                    newRangesToMarkup.Add(newRange);
                                }
                            }
                            UpdateMarkups(category, rangesToKeep, newRangesToMarkup);
                        }
                    }
                    finally
                    {
                        // This is in a finally block so the saved flag is restored even when
                        // marking a category throws.
                        if (Feature != MarkupFeature.TableOfAuthorities)
                        {
                            if (bDocSaved && !Document.Saved)
                            {
                                Document.Saved = true;
                            }
                        }
                    }
                }
            }, false);
        }

        /// <summary>
        /// Any recorded range whose LightweightRange is not in rangesToKeep is restored and dropped
        /// from the category's map.
        /// </summary>
        private void UpdateMarkups(MarkupCategory category, HashSet<LightweightRange> rangesToKeep,
            List<Microsoft.Office.Interop.Word.Range> newRangesToMarkup)
        {
            if (!_markupCategoryData.TryGetValue(category, out var data))
            {
                return;
            }

            var transform = CreateRangeTransform(MarkupType);
            var existingStyles = data.MarkupStyles;

            // 1. undo transforms on any ranges that are not in the rangesToKeep hashset
            foreach (var range in existingStyles.Keys.ToList())
            {
                var lwRange = LightweightRange.FromRange(range);

                if (rangesToKeep.Contains(lwRange))
                {
                    continue;
                }

                // Entries are removed while iterating, which is why the keys were copied with
                // ToList first.
                var settings = existingStyles[range];
                transform.UndoTransform(range, settings);
                Marshal.ReleaseComObject(range);
                existingStyles.Remove(range);
            }

            // 2. mark up the ones in the list to be marked up
            foreach (var range in newRangesToMarkup)
            {
                // New ranges take the category's current colour and are recorded by
                // MarkupHomogeneousRange before the one-off range is released.
                MarkupRange(category, transform, range, data.MarkupColor);
                Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Returns null for any DocumentMarkupType other than Highlight and Underline.
        /// </summary>
        private IRangeTransform CreateRangeTransform(DocumentMarkupType markupType)
        {
            IRangeTransform transform = null;

            switch (markupType)
            {
                case DocumentMarkupType.Highlight:
                    transform = new RangeHighlighter();
                    break;
                case DocumentMarkupType.Underline:
                    transform = new RangeUnderliner();
                    break;
            }

            return transform;
        }

        /// <summary>
        /// Moves one channel by valueToEmbed: up when it is below 127 and down otherwise, so small
        /// ids keep the channel within 0–255. The input's alpha is not kept, and the result is
        /// opaque.
        /// </summary>
        private Color EmbedValueInColor(Color color, int valueToEmbed, EmbedType embedType)
        {
            int blue = color.B;
            int red = color.R;
            int green = color.G;

            // Example: Turquoise (64,224,208) with common id 3 has a blue of 208, which is not
            // below 127, so it becomes 205, giving (64,224,205).
            if (embedType == EmbedType.Common)
            {
                // common formatting choses blue as the discriminant
                blue = blue < 127 ? blue + valueToEmbed : blue - valueToEmbed;
            }
            else
            {
                // custom formatting uses red as the discriminant
                red = red < 127 ? red + valueToEmbed : red - valueToEmbed;
            }

            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Maps settings to a CommonlyUsedFormatting id; false sends the caller to a custom index.
        /// Every HighlightStyle gets an id from the branches below, so only underline types other
        /// than single, double and none, or other StyleSettings types, end up custom.
        /// </summary>
        private bool IsStandardSetting(StyleSettings settings, out int commonSettingsId)
        {
            commonSettingsId = 0;

            if (settings is UnderlineStyle underlineStyle)
            {
                if (underlineStyle.UnderlineType == WdUnderline.wdUnderlineDouble)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.UnderlineDouble;
                }
                else if (underlineStyle.UnderlineType == WdUnderline.wdUnderlineSingle)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.UnderlineSingle;
                }
                else if (underlineStyle.UnderlineType == WdUnderline.wdUnderlineNone)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.NoUnderline;
                }
            }
            else if (settings is HighlightStyle highlightStyle)
            {
                // A background colour equal to automatic or to the document's background fill
                // counts as no shading.
                var wdBgColor = Document.Background.Fill.ForeColor.RGB;
                var isBackgroundSetting = highlightStyle.BackgroundColor == WdColor.wdColorAutomatic || highlightStyle.BackgroundColor == (WdColor) wdBgColor;

                // Automatic highlight with no shading gives NoHighlight; any set highlight colour
                // gives Highlight, even with shading; automatic highlight with shading gives
                // BackgroundHighlight.
                if (highlightStyle.HighlightType == WdColorIndex.wdAuto && isBackgroundSetting)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.NoHighlight;
                }
                else if (highlightStyle.HighlightType != WdColorIndex.wdAuto)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.Highlight;
                }
                else if (!isBackgroundSetting)
                {
                    commonSettingsId = (int) CommonlyUsedFormatting.BackgroundHighlight;
                }
            }

            return commonSettingsId != 0;
        }
    }
}
