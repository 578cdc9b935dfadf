/*
 * Translates the titles, secondary titles, tooltips and group labels of every tile in a response
 * into the requested language. If no language is given, it uses the current thread's UI culture.
 * Think loads three lookup dictionaries for that language: plain names, names with suffix "2" and
 * tooltips with suffix "TT". It stores versioned sets built from each dictionary on the response,
 * then passes the dictionaries to ApplyLocalizedStrings, which rewrites each tile in place.
 * Lookups are keyed by a tile's current text, and text with no entry is left unchanged.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Localization
{
    internal class MicroEngineLocalizeTiles : AEngine
    {
        private const string ViewNameSuffix = "2";
        private const string TileTooltipSuffix = "TT";
        private const string versionNameSuffix = "V";

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // A null or empty language is replaced and written back to the response, so the
            // versioned sets below and any later reader of LanguageRequested use the same culture.
            if (string.IsNullOrEmpty(response.LanguageRequested))
            {
                response.LanguageRequested = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
            }
            System.Collections.Generic.Dictionary<string, string> localizedTileNamesDictionary = Common.Localization.GetLocalizedTileNames(response.LanguageRequested);
            System.Collections.Generic.Dictionary<string, string> localizedTileNames2Dictionary = Common.Localization.GetLocalizedTileNames(response.LanguageRequested, ViewNameSuffix);
            System.Collections.Generic.Dictionary<string, string> localizedTileTooltipDictionary = Common.Localization.GetLocalizedTileNames(response.LanguageRequested, TileTooltipSuffix);

            // Each versioned set appends "V" to its dictionary's own suffix, giving the suffixes
            // "V", "2V" and "TTV".
            response.TileNameVersions = Common.Localization.GetVersionedLocalizedTileNames(localizedTileNamesDictionary, response.LanguageRequested, versionNameSuffix);
            response.TileName2Versions = Common.Localization.GetVersionedLocalizedTileNames(localizedTileNames2Dictionary, response.LanguageRequested, ViewNameSuffix + versionNameSuffix);
            response.TooltipVersions = Common.Localization.GetVersionedLocalizedTileNames(localizedTileTooltipDictionary, response.LanguageRequested, TileTooltipSuffix + versionNameSuffix);

            ApplyLocalizedStrings(response, localizedTileNamesDictionary, localizedTileNames2Dictionary, localizedTileTooltipDictionary);
        }

        /// <summary>
        /// All three dictionaries and rawResponse.Tiles must be non-null, because TryGetValue and
        /// the foreach would throw on null; null tiles are skipped.
        /// </summary>
        public static void ApplyLocalizedStrings(SoftResponse rawResponse, 
            System.Collections.Generic.Dictionary<string, string> localizedTileNamesDictionary, 
            System.Collections.Generic.Dictionary<string, string> localizedTileNames2Dictionary, 
            System.Collections.Generic.Dictionary<string, string> localizedTileTooltipDictionary)
        {
            foreach (MicroEngineTile tile in rawResponse.Tiles)
            {
                if (tile != null)
                {
                    string localizedTooltip = null;
                    // A tile without a tooltip uses its title as the tooltip key. This lookup runs
                    // before Title is overwritten, so the key is still the untranslated title.
                    string tooltip = (tile.Tooltip ?? tile.Title);
                    if ((tooltip != null) && localizedTileTooltipDictionary.TryGetValue(tooltip, out localizedTooltip))
                    {
                        tile.Tooltip = localizedTooltip;
                    }
                    string localizedTitle = null;
                    // localizedTitle stays null when the title has no entry, which the Title2
                    // fallback below relies on.
                    if ((tile.Title != null) && localizedTileNamesDictionary.TryGetValue(tile.Title, out localizedTitle))
                    {
                        tile.Title = localizedTitle;
                    }
                    if (tile.Groups != null)
                    {
                        foreach (MicroEngineGroup tileGroup in tile.Groups)
                        {
                            string localizedGroupTitle = null;
                            // Group labels are translated with the plain name dictionary, not the
                            // "2" dictionary.
                            if (tileGroup.ReportGroup != null && localizedTileNamesDictionary.TryGetValue(tileGroup.ReportGroup, out localizedGroupTitle))
                            {
                                tileGroup.ReportGroup = localizedGroupTitle;
                            }
                        }
                    }
                    // Title2 prefers the "2" dictionary and otherwise falls back to the translated
                    // title. For example, with Title "Spelling" translated to "X": a null Title2
                    // becomes "X"; a Title2 with no "2" entry also becomes "X"; and if Title had
                    // no entry, Title2 stays as it was.
                    if (tile.Title2 == null)
                    {
                        if (!string.IsNullOrEmpty(localizedTitle))
                        {
                            tile.Title2 = localizedTitle;
                        }
                    }
                    else
                    {
                        string localizedTitle2;
                        if (localizedTileNames2Dictionary.TryGetValue(tile.Title2, out localizedTitle2))
                        {
                            tile.Title2 = localizedTitle2;
                        }
                        else if (!string.IsNullOrEmpty(localizedTitle))
                        {
                            tile.Title2 = localizedTitle;
                        }
                    }
                }
            }
        }
    }
}
