/*
 * Splits the user's Word selection into a short term and the longer text that goes with it. The
 * result is a two-element array: index 0 holds the term and index 1 the other text, each as
 * concatenated run XML strings, and an element left null means that part was not found. Extract
 * marks the selection with a temporary bookmark and reads the WordprocessingML of the selection's
 * first paragraph; GetRuns then splits that paragraph into child-element strings and notes which
 * of them lie between the bookmark's start and end. GetSelectedAbbreviation picks a case from how
 * many left and right delimiters the selected runs hold and from what lies just before or after
 * the selection, and backward-scanning helpers cut runs at the last delimiter by rewriting a run's
 * first w:t. A term is kept only if its trimmed text is no longer than MaxLengthOfAbbreviation;
 * otherwise the whole selection goes to index 1. ExtractFromRuns makes the same choice over a
 * given list, treating every run as selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
    public partial class AbbreviationExtractor
    {
        /// <summary>
        /// Name of the temporary bookmark Extract puts on the selection; GetRuns finds the
        /// selection in the paragraph XML by a w:bookmarkStart with this name and the w:bookmarkEnd
        /// carrying the same w:id.
        /// </summary>
        private const string Bookmark = "Symenex_AbbreviationMarker";
        /// <summary>
        /// WordprocessingML main namespace; every element and attribute name below is qualified
        /// with it, because both elements and attributes in Word's XML carry the w prefix.
        /// </summary>
        private static readonly XNamespace WordOpenXmlNamespace =
            "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XName Body = WordOpenXmlNamespace + "body";
        private static readonly XName P = WordOpenXmlNamespace + "p";
        /// <summary>
        /// The w:t text element; only the first one in each run is read or rewritten by this class.
        /// </summary>
        private static readonly XName T = WordOpenXmlNamespace + "t";
        /// <summary>
        /// The w:sym symbol element, counted as one character when a run inside the delimiters has
        /// no text.
        /// </summary>
        private static readonly XName Sym = WordOpenXmlNamespace + "sym";
        /// <summary>
        /// Attribute names w:name and w:id, read from the bookmark marker elements.
        /// </summary>
        private static readonly XName Name = WordOpenXmlNamespace + "name";
        private static readonly XName BookmarkStart = WordOpenXmlNamespace + "bookmarkStart";
        private static readonly XName BookmarkEnd = WordOpenXmlNamespace + "bookmarkEnd";
        private static readonly XName ID = WordOpenXmlNamespace + "id";

        /// <summary>
        /// Characters that open and close the short form, such as '(' and ')'; counts, scans and
        /// cuts all compare single chars against these values.
        /// </summary>
        public char LeftDelimeter { get; set; }
        public char RightDelimeter { get; set; }
        /// <summary>
        /// Inclusive upper bound in characters: a delimited term longer than this is rejected, and
        /// a delimiter-free selection whose Word text is longer is treated as plain description.
        /// </summary>
        public int MaxLengthOfAbbreviation { get; set; }
        /// <summary>
        /// Needed by Extract, and also by ExtractFromRuns whenever the runs hold no delimiter,
        /// because ItIsADescription reads the live selection's length.
        /// </summary>
        public Application WordApplication { get; set; }

        /// <summary>
        /// Leaves both delimiters as '\0', MaxLengthOfAbbreviation at 0 and WordApplication null,
        /// so the properties must be set before extracting.
        /// </summary>
        public AbbreviationExtractor()
        {
        }

        public AbbreviationExtractor(Application wordApplication, char leftDelimeter, char rightDelimeter, int maxLengthOfAbbreviation)
        {
            WordApplication =  wordApplication;
            LeftDelimeter = leftDelimeter;
            RightDelimeter = rightDelimeter;
            MaxLengthOfAbbreviation = maxLengthOfAbbreviation;
        }

        /// <summary>
        /// A collapsed selection returns two nulls without touching the document; otherwise the
        /// document is bookmarked, read, analysed and then unbookmarked.
        /// </summary>
        public string[] Extract()
        {
            var abbreviation = new string[2];

            if (ASingleSelection())
            {
                return abbreviation;
            }

            // The bookmark must exist before GetXmlOfSelectedParagraph runs, so that its start and
            // end markers appear in the XML that GetRuns scans.
            AddBookMarkToSelection();
            var xmlOfParagraph = GetXmlOfSelectedParagraph();
            var runsInParagraph = new List<string>();
            var runsWithinSelection = new List<string>();
            var startingIndexOfSelectedRun = 0;
            var endingIndexOfSelectedRun = 0;
            GetRuns(xmlOfParagraph, ref runsInParagraph, ref runsWithinSelection, ref startingIndexOfSelectedRun, ref endingIndexOfSelectedRun);
            abbreviation = GetSelectedAbbreviation(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun);
            // Removes the marker again so the document does not keep it; this step is reached only
            // when the calls above return.
            DeleteBookMarkFromSelection();
            return abbreviation;
        }

        /// <summary>
        /// Passes the list as both paragraph and selection with indices 0 to Count-1, so nothing
        /// lies outside the selection and the checks for a delimiter just before or after it find
        /// none. An empty list gives start 0 and end -1, so no run is examined.
        /// </summary>
        public string[] ExtractFromRuns(List<string> runs)
        {
            return GetSelectedAbbreviation(runs, runs,0,runs.Count-1);
        }

        /// <summary>
        /// Every child element of each w:p under w:body becomes its own XML string. Bookmark start
        /// and end elements are dropped; every other element goes into runsInParagraph, and those
        /// between our bookmark's start and its matching end also go into runsWithinSelection.
        /// </summary>
        private static void GetRuns(string xmlOfParagraph, ref List<string> runsInParagraph, ref List<string> runsWithinSelection, ref int startingIndexOfSelectedRun, ref int endingIndexOfSelectedRun)
        {
            var runs = XElement.Parse(xmlOfParagraph).Descendants(Body).Descendants(P).Elements().Select(x => x.ToString()).ToList();
            var selectionFound = false;
            var findStartingIndex = true;
            var guidOfStartRange = string.Empty;
            // Example: [r0, start, r1, r2, end, r3] gives paragraph [r0, r1, r2, r3], selection
            // [r1, r2], starting index 1 and ending index 2.
            foreach (var run in runs)
            {
                var xmlElem = XElement.Parse(run);
                if (xmlElem.Name == BookmarkStart)
                {
                    // A start marker of any other bookmark is consumed by this branch too, so it
                    // never lands in either list.
                    var name = xmlElem.Attributes(Name).Select(attr => attr.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();
                    var guid = xmlElem.Attributes(ID).Select(attr => attr.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();
                    if (name == Bookmark)
                    {
                        selectionFound = true;
                        guidOfStartRange = guid;
                    }
                }
                else if (xmlElem.Name == BookmarkEnd)
                {
                    var guid = xmlElem.Attributes(ID).Select(attr => attr.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();
                    // Only the end marker whose w:id matches our start closes the selection; Count
                    // - 1 is then the paragraph index of the last element added so far.
                    if (guid == guidOfStartRange)
                    {
                        selectionFound = false;
                        endingIndexOfSelectedRun = (runsInParagraph.Count - 1);
                    }
                }
                else if (selectionFound)
                {
                    if (findStartingIndex)
                    {
                        // Recorded once, at the first selected element, as its index in
                        // runsInParagraph.
                        startingIndexOfSelectedRun = runsInParagraph.Count;
                        findStartingIndex = false;
                    }
                    runsInParagraph.Add(run);
                    runsWithinSelection.Add(run);
                }
                else
                {
                    runsInParagraph.Add(run);
                }
            }
        }

        /// <summary>
        /// Example: selecting "World Health Organization (WHO)" with '(' and ')' gives counts 1 and
        /// 1 and the selection ends at ')', so index 0 gets the WHO run and index 1 the runs before
        /// '('. Right delimiters outnumbering left ones, or a term that fails the length check,
        /// send the whole selection to index 1.
        /// </summary>
        private string[] GetSelectedAbbreviation(List<string> runsInParagraph, List<string> runsWithinSelection, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun)
        {
            var abbreviation = new string[2];
            if (ThereIsAnyDelimeterInTheSelection(runsWithinSelection))
            {
                var countOfLeftDelimeter = GetCountOfDelimeter(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun, LeftDelimeter);
                var countOfRightDelimeter = GetCountOfDelimeter(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun, RightDelimeter);
                if (ThereIsOnlyOneLeftDelimeter(countOfLeftDelimeter) && 
                    ThereIsOnlyOneRightDelimeter(countOfRightDelimeter) && 
                    TheLastCharacterOfSelectionIsRightDelimeter(runsInParagraph, endingIndexOfSelectedRun))
                {
                    GetAbbreviationFromRunsWithBothDelimeters(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
                }
                else if (ThereIsOnlyOneLeftDelimeter(countOfLeftDelimeter) && ThereIsNoRightDelimeter(countOfRightDelimeter))
                {
                    GetAbbreviationWhenThereAreNoEndingRightDelimeter(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
                }
                else if (ThereIsMoreLeftDelimeterThanRightDelimeter(countOfLeftDelimeter,countOfRightDelimeter))
                {
                    if (TheLastCharacterOfSelectionIsRightDelimeter(runsInParagraph, endingIndexOfSelectedRun))
                    {
                        GetAbbreviationFromRunsWithBothDelimeters(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
                    }
                    else
                    {
                        GetAbbreviationWhenThereAreNoEndingRightDelimeter(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
                    }
                }
                else
                {
                    // Reached when right delimiters outnumber left ones, e.g. a selection "WHO)"
                    // with counts 0 and 1.
                    abbreviation[1] = AggregateRunsToString(runsWithinSelection);
                }
            }
            else
            {
                // No delimiter is inside the selection, so the decision rests on the selection's
                // length and on the characters around it.
                GetAbbreviationWhenThereAreNoDelimeters(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
            }
            return abbreviation;
        }
        

        /// <summary>
        /// Covers a selection that stops before its closing delimiter, e.g. "World Health
        /// Organization (WHO" followed by ")": the term is cut only if the next character after the
        /// selection, skipping spaces and tabs, is the right delimiter.
        /// </summary>
        private void GetAbbreviationWhenThereAreNoEndingRightDelimeter(List<string> runsInParagraph, IEnumerable<string> runsWithinSelection, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun, string[] abbreviation)
        {
            if (TheFirstCharacterAfterSelectionIsRightDelimeter(runsInParagraph, endingIndexOfSelectedRun))
            {
                GetAbbreviationFromRunWithNoEndingRightDelimeter(runsInParagraph, runsWithinSelection, startingIndexOfSelectedRun, endingIndexOfSelectedRun, abbreviation);
            }
            else
            {
                abbreviation[1] = AggregateRunsToString(runsWithinSelection);
            }
        }

        /// <summary>
        /// With no closing delimiter in the selection, the term is everything after the last left
        /// delimiter up to the selection's end.
        /// </summary>
        private void GetAbbreviationFromRunWithNoEndingRightDelimeter(List<string> runsInParagraph, IEnumerable<string> runsWithinSelection, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun, string[] abbreviation)
        {
            var runsWithinLastDelimeters = GetRunsAfterLastLeftDelimeter(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun);
            var runsBeforeLeftDelimeter = GetRunsBeforeLastLeftDelimeter(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun);

            GetAbbreviationFromRuns(runsWithinSelection, abbreviation, runsWithinLastDelimeters, runsBeforeLeftDelimeter);
        }

        /// <summary>
        /// The term is the text between the last pair of delimiters, and the other text is
        /// everything before the last left delimiter.
        /// </summary>
        private void GetAbbreviationFromRunsWithBothDelimeters(List<string> runsInParagraph, IEnumerable<string> runsWithinSelection, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun, string[] abbreviation)
        {
            var runsWithinLastDelimeters = GetRunsWithinLastDelimeters(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun);
            var runsBeforeLastLeftDelimeter = GetRunsBeforeLastLeftDelimeter(runsInParagraph, startingIndexOfSelectedRun, endingIndexOfSelectedRun);

            GetAbbreviationFromRuns(runsWithinSelection, abbreviation, runsWithinLastDelimeters, runsBeforeLastLeftDelimeter);
        }

        /// <summary>
        /// Returns true for equal counts as well.
        /// </summary>
        private static bool ThereIsMoreLeftDelimeterThanRightDelimeter(int countOfLeftDelimeter, int countOfRightDelimeter)
        {
            return countOfLeftDelimeter >= countOfRightDelimeter;
        }

        /// <summary>
        /// Index 0 is filled only with a term that passes the length check, and index 1 then gets
        /// the text before the delimiter; otherwise the whole selection goes to index 1.
        /// </summary>
        private void GetAbbreviationFromRuns(IEnumerable<string> runsWithinSelection, string[] abbreviation, List<string> runsWithinDelimeters, IEnumerable<string> runsBeforeLeftDelimeter)
        {
            if (AbbreviationWithinDelimeterIsValid(runsWithinDelimeters))
            {
                abbreviation[0] = AggregateRunsToString(runsWithinDelimeters);
                abbreviation[1] = AggregateRunsToString(runsBeforeLeftDelimeter);
            }
            else
            {
                abbreviation[1] = AggregateRunsToString(runsWithinSelection);
            }
        }

        /// <summary>
        /// Example with MaxLengthOfAbbreviation 10: in "... (WHO) ...", selecting WHO (3
        /// characters, with '(' before and ')' after, spaces allowed) puts it in index 0 and leaves
        /// index 1 null; selecting "World Health Organization" (25 characters) puts it in index 1.
        /// </summary>
        private void GetAbbreviationWhenThereAreNoDelimeters(List<string> runsInParagraph, IEnumerable<string> runsWithinSelection, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun, string[] abbreviation)
        {
            if (ItIsADescription())
            {
                abbreviation[1] = AggregateRunsToString(runsWithinSelection);
            }
            else if (FirstCharacterExcludingSpacesToLeftOfSelectionALeftDelimeter(runsInParagraph, startingIndexOfSelectedRun) && FirstCharacterExcludingSpacesToRightOfSelectionARightDelimeter(runsInParagraph, endingIndexOfSelectedRun))
            {
                abbreviation[0] = AggregateRunsToString(runsWithinSelection);
            }
            else
            {
                abbreviation[1] = AggregateRunsToString(runsWithinSelection);
            }
        }

        /// <summary>
        /// Walks backward from the last selected run, prepending runs until it meets the run
        /// holding a left delimiter, whose text is cut to what follows the last delimiter in it.
        /// Example: ["World Health ", "Organization (W", "HO"] gives ["W", "HO"]. If nothing
        /// follows the delimiter, that run is left out; runs without text are kept; with no left
        /// delimiter at all, every selected run is returned.
        /// </summary>
        private List<string> GetRunsAfterLastLeftDelimeter(List<string> runsInParagraph, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun)
        {
            var runsWithinLastDelimeters = new List<string>();
            for (int i = endingIndexOfSelectedRun; i >= startingIndexOfSelectedRun; i--)
            {
                var run = runsInParagraph[i];
                var text = GetTextFromRun(run);
                if (!string.IsNullOrEmpty(text))
                {
                    var indexOfLeftDelimeter = text.LastIndexOf(LeftDelimeter);
                    if (indexOfLeftDelimeter != -1)
                    {
                        text = GetTextAfterLeftDelimeter(text, indexOfLeftDelimeter);
                        var updatedRun = GetUpdatedRun(run, text);
                        if (updatedRun == null)
                        {
                            break;
                        }
                        runsWithinLastDelimeters.Insert(0, updatedRun.ToString());
                        break;
                    }
                    
                }
                runsWithinLastDelimeters.Insert(0, run);
            }
            return runsWithinLastDelimeters;
        }

        /// <summary>
        /// A new element is parsed from the run string, and the value of its first w:t is replaced.
        /// Returns null for empty text or for a run without w:t, which callers treat as nothing to
        /// add.
        /// </summary>
        private static XElement GetUpdatedRun(string run, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var updatedRun = XElement.Parse(run);
                var firstOrDefault = updatedRun.Elements(T).FirstOrDefault();
                if (firstOrDefault != null)
                {
                    firstOrDefault.Value = text;
                    return updatedRun;
                }
            }
            return null;
        }

        /// <summary>
        /// Example: "ab(cd" with index 2 gives "cd"; a delimiter as the last character gives "".
        /// </summary>
        private static string GetTextAfterLeftDelimeter(string text, int indexOfLeftDelimeter)
        {
            return text.Substring(indexOfLeftDelimeter + 1, text.Length - (indexOfLeftDelimeter + 1));
        }

        /// <summary>
        /// Walks backward from the last selected run. Runs after the last right delimiter are
        /// skipped; the run holding that delimiter gives its text before it; runs further left are
        /// prepended whole until a run with a left delimiter gives its text after it and ends the
        /// loop. A run holding both delimiters is handled by GetRunsWithinDelimeters and also ends
        /// the loop. Example: ["Org (", "WHO", ")"] gives ["WHO"], because the cut pieces of the
        /// outer runs are empty and therefore dropped.
        /// </summary>
        private List<string> GetRunsWithinLastDelimeters(List<string> runsInParagraph, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun)
        {
            var runsWithinLastDelimeters = new List<string>();
            var rightDelimeterFound = false;
            var firstOccurrenceOfRightDelimeter = true;
            for (int i = endingIndexOfSelectedRun; i >= startingIndexOfSelectedRun; i--)
            {
                var run = runsInParagraph[i];
                var text = GetTextFromRun(run);
                if (!string.IsNullOrEmpty(text))
                {
                    var indexOfRightDelimeter = text.LastIndexOf(RightDelimeter);
                    var indexOfLeftDelimeter = text.LastIndexOf(LeftDelimeter);
                    if (ThereIsALeftDelimeter(indexOfLeftDelimeter) && ThereIsARightDelimeter(indexOfRightDelimeter))
                    {
                        GetRunsWithinDelimeters(firstOccurrenceOfRightDelimeter, text, indexOfLeftDelimeter, indexOfRightDelimeter, run,
                            runsWithinLastDelimeters);
                        break;
                    }

                    if (ThereIsARightDelimeter(indexOfRightDelimeter))
                    {
                        // Only the right delimiter nearest the selection's end is cut on; a run
                        // further left holding another right delimiter and no left one adds
                        // nothing.
                        if (firstOccurrenceOfRightDelimeter)
                        {
                            text = GetTextBeforeRightDelimeter(text, indexOfRightDelimeter);
                            var updatedRun = GetUpdatedRun(run, text);
                            if (updatedRun != null)
                            {
                                runsWithinLastDelimeters.Insert(0, updatedRun.ToString());
                            }
                            firstOccurrenceOfRightDelimeter = false;
                        }
                        rightDelimeterFound = true;
                    }
                    else if (ThereIsALeftDelimeter(indexOfLeftDelimeter))
                    {
                        // A left delimiter after the last right delimiter does not open the term,
                        // so its run is skipped.
                        if (!rightDelimeterFound) continue;

                        text = GetTextAfterLeftDelimeter(text, indexOfLeftDelimeter);
                        var updatedRun = GetUpdatedRun(run, text);
                        if (updatedRun == null)
                        {
                            break;
                        }
                        runsWithinLastDelimeters.Insert(0, updatedRun.ToString());
                        break;
                    }
                    else
                    {
                        AddRunToRunsWithinLastDelimeter(rightDelimeterFound, runsWithinLastDelimeters, run);
                    }
                }
                else
                {
                    AddRunToRunsWithinLastDelimeter(rightDelimeterFound, runsWithinLastDelimeters, run);
                }
            }
            return runsWithinLastDelimeters;
        }

        /// <summary>
        /// Prepends the run only once the closing delimiter has been passed, so text after that
        /// delimiter stays out of the term.
        /// </summary>
        private static void AddRunToRunsWithinLastDelimeter(bool rightDelimeterFound, List<string> runsWithinLastDelimeters,
            string run)
        {
            if (rightDelimeterFound)
            {
                runsWithinLastDelimeters.Insert(0, run);
            }
        }

        /// <summary>
        /// If no right delimiter was seen in later runs, the term lies wholly in this run between
        /// its delimiters; otherwise this run only opens the term and gives the text after its last
        /// left delimiter.
        /// </summary>
        private static void GetRunsWithinDelimeters(bool firstOccurrenceOfRightDelimeter, string text, int indexOfLeftDelimeter,
            int indexOfRightDelimeter, string run, List<string> runsWithinLastDelimeters)
        {
            if (firstOccurrenceOfRightDelimeter)
            {
                text = GetTextBetweenDelimeters(text, indexOfLeftDelimeter, indexOfRightDelimeter);
                var updatedRun = GetUpdatedRun(run, text);
                if (updatedRun != null)
                {
                    // Add is enough here: before any right delimiter has been seen, nothing has
                    // been collected yet.
                    runsWithinLastDelimeters.Add(updatedRun.ToString());
                }
            }
            else
            {
                text = GetTextAfterLeftDelimeter(text, indexOfLeftDelimeter);
                var updatedRun = GetUpdatedRun(run, text);
                if (updatedRun != null)
                {
                    runsWithinLastDelimeters.Insert(0, updatedRun.ToString());
                }
            }
        }

        private static bool ThereIsARightDelimeter(int indexOfRightDelimeter)
        {
            return indexOfRightDelimeter != -1;
        }

        private static bool ThereIsALeftDelimeter(int indexOfLeftDelimeter)
        {
            return indexOfLeftDelimeter != -1;
        }

        /// <summary>
        /// Example: "WHO)." with index 3 gives "WHO".
        /// </summary>
        private static string GetTextBeforeRightDelimeter(string text, int indexOfRightDelimeter)
        {
            return text.Substring(0, indexOfRightDelimeter);
        }

        private static string GetTextBetweenDelimeters(string text, int indexOfLeftDelimeter, int indexOfRightDelimeter)
        {
            // Example: "x(AB)" with left at 1 and right at 4 gives "AB". If the right delimiter
            // comes before the left one in this run, the last left delimiter before it is used,
            // or the start of the run when there is none.
            if (indexOfRightDelimeter < indexOfLeftDelimeter)
            {
                indexOfLeftDelimeter = text.LastIndexOf(text[indexOfLeftDelimeter], indexOfRightDelimeter);
            }
            text = text.Substring(indexOfLeftDelimeter + 1, indexOfRightDelimeter - (indexOfLeftDelimeter + 1));
            return text;
        }

        /// <summary>
        /// Runs after the last left delimiter in the selection are skipped; the run holding it
        /// gives its text before the delimiter, and every run from there back to the selection
        /// start is prepended whole, even one holding another left delimiter. Example: ["World
        /// Health ", "Organization (W", "HO"] gives ["World Health ", "Organization "]. A delimiter
        /// at the very start of its run contributes nothing from that run.
        /// </summary>
        private IEnumerable<string> GetRunsBeforeLastLeftDelimeter(List<string> runsInParagraph, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun)
        {
            var runsBeforeLeftDelimeter = new List<string>();
            var leftDelimeterFound = false;
            var firstOccurrenceOfLeftDelimeter = true;
            for (int i = endingIndexOfSelectedRun; i >= startingIndexOfSelectedRun; i--)
            {
                var run = runsInParagraph[i];
                var text = GetTextFromRun(run);
                if (!string.IsNullOrEmpty(text))
                {
                    var indexOfLeftDelimeter = text.LastIndexOf(LeftDelimeter);

                    if (indexOfLeftDelimeter != -1)
                    {
                        if (firstOccurrenceOfLeftDelimeter)
                        {
                            text = GetTextBeforeLeftDelimeter(text, indexOfLeftDelimeter);
                            var updatedRun = GetUpdatedRun(run, text);
                            if (updatedRun != null)
                            {
                                // The list is still empty here, so this piece goes first and
                                // earlier runs are inserted in front of it.
                                runsBeforeLeftDelimeter.Add(updatedRun.ToString());
                            }
                            firstOccurrenceOfLeftDelimeter = false;
                        }
                        else
                        {
                            runsBeforeLeftDelimeter.Insert(0, run);
                        }
                        leftDelimeterFound = true;
                    }
                    else if (leftDelimeterFound)
                    {
                        runsBeforeLeftDelimeter.Insert(0, run);
                    }
                }
                else if (leftDelimeterFound)
                {
                    runsBeforeLeftDelimeter.Insert(0, run);
                }
            }
            return runsBeforeLeftDelimeter;
        }

        private static string GetTextBeforeLeftDelimeter(string text, int indexOfLeftDelimeter)
        {
            return text.Substring(0, indexOfLeftDelimeter);
        }

        /// <summary>
        /// Sums the trimmed length of each run's first w:t, counting a text-less run that has a
        /// w:sym as one character. Example with maximum 10: runs "W" and "HO" total 3, so the term
        /// is accepted. Spaces between words inside a run still count; only the ends of each run
        /// are trimmed.
        /// </summary>
        private bool AbbreviationWithinDelimeterIsValid(IEnumerable<string> runsWithinDelimeters)
        {
            var lengthOfText = 0;
            foreach (var run in runsWithinDelimeters)
            {
                var text = GetTextFromRun(run);
                text = text.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    if (ThereIsASymbol(run))
                    {
                        lengthOfText++;
                    }
                }
                else
                {
                    lengthOfText = lengthOfText + text.Length;
                }
            }
            return lengthOfText <= MaxLengthOfAbbreviation;
        }

        /// <summary>
        /// Looks only at direct w:sym children of the run.
        /// </summary>
        private bool ThereIsASymbol(string run)
        {
            return XElement.Parse(run).Elements(Sym).Any();
        }

        /// <summary>
        /// Scans forward from the run after the selection, skipping spaces and tabs; true only when
        /// the first other character is the right delimiter. Runs without text are passed over, and
        /// reaching the paragraph end gives false.
        /// </summary>
        private bool TheFirstCharacterAfterSelectionIsRightDelimeter(List<string> runsInParagraph, int endingIndexOfSelectedRun)
        {
            for (int i = endingIndexOfSelectedRun + 1; i < runsInParagraph.Count; i++)
            {
                var text = GetTextFromRun(runsInParagraph[i]);
                for (int j = 0; j < text.Length; j++)
                {
                    var character = System.Convert.ToChar(text[j]);
                    if (CharacterARightDelimeter(character))
                    {
                        return true;
                    }
                    else if (!CharacterASpaceOrATab(character))
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private static bool ThereIsNoRightDelimeter(int countOfRightDelimeter)
        {
            return countOfRightDelimeter == 0;
        }

        /// <summary>
        /// Scans backward from the last selected run, and if needed into earlier runs of the
        /// paragraph, skipping spaces, tabs and punctuation; true only if the right delimiter is
        /// met first. The delimiter test comes before the punctuation test, so ')' is found
        /// although it is punctuation. Example: "(WHO)." is true with '.' skipped; "(WHO) x" is
        /// false at 'x'.
        /// </summary>
        private bool TheLastCharacterOfSelectionIsRightDelimeter(List<string> runsInParagraph, int endingIndexOfSelectedRun)
        {
            for (int i = endingIndexOfSelectedRun; i >= 0; i--)
            {
                var text = GetTextFromRun(runsInParagraph[i]);
                for (int j = text.Length-1; j >= 0; j--)
                {
                    var character = System.Convert.ToChar(text[j]);
                    if (CharacterARightDelimeter(character))
                    {
                        return true;
                    }
                    if (!CharacterASpaceOrATab(character) && !char.IsPunctuation(character))
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private static bool ThereIsOnlyOneRightDelimeter(int countOfRightDelimeter)
        {
            return countOfRightDelimeter == 1;
        }

        private static bool ThereIsOnlyOneLeftDelimeter(int countOfLeftDelimeter)
        {
            return countOfLeftDelimeter == 1;
        }

        /// <summary>
        /// Counts every occurrence in the first w:t of each run from start to end inclusive; for
        /// "(A) (B)" it counts 2 left delimiters.
        /// </summary>
        private static int GetCountOfDelimeter(List<string> runsInParagraph, int startingIndexOfSelectedRun, int endingIndexOfSelectedRun,char delimeter)
        {
            var countOfStartDelimeter = 0;
            for (int i = startingIndexOfSelectedRun; i <= endingIndexOfSelectedRun; i++)
            {
                var text = GetTextFromRun(runsInParagraph[i]);
                for (var j = 0; j < text.Length; j++)
                {
                    var character = System.Convert.ToChar(text[j]);
                    if (delimeter == character)
                    {
                        countOfStartDelimeter++;
                    }
                }
            }
            return countOfStartDelimeter;
        }

        /// <summary>
        /// Reads only the first direct w:t child; elements without one, such as property elements,
        /// give "" rather than null, so callers can read Length without a null check.
        /// </summary>
        private static string GetTextFromRun(string runXml)
        {
            return XElement.Parse(runXml).Elements(T).Select(elem => elem.Value).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Concatenates the run XML strings themselves, not their text, so the results of Extract
        /// hold run markup; an empty sequence gives "".
        /// </summary>
        private string AggregateRunsToString(IEnumerable<string> runsWithinSelection)
        {
            var defaultValue = string.Empty;
            return runsWithinSelection.Aggregate(defaultValue, 
                (current, run) => current + run);
        }

        /// <summary>
        /// Word collections are 1-based, so this is the first paragraph the selection touches;
        /// WordOpenXML returns a whole package document, which is why GetRuns descends to w:body.
        /// </summary>
        private string GetXmlOfSelectedParagraph()
        {
            return WordApplication.Selection.Paragraphs[1].Range.WordOpenXML;
        }

        private void AddBookMarkToSelection()
        {
            // Its start and end markers, carrying the fixed name, are what GetRuns looks for.
            WordApplication.Selection.Bookmarks.Add(Bookmark);
        }

        private void DeleteBookMarkFromSelection()
        {
            // Looked up by name among the selection's bookmarks, so the selection must still cover
            // the bookmarked range.
            WordApplication.Selection.Bookmarks[Bookmark].Delete();
        }

        /// <summary>
        /// Mirror of the forward scan, working backward from the run before the first selected one:
        /// true only if the nearest character that is not a space or tab is the left delimiter; the
        /// paragraph start gives false.
        /// </summary>
        private bool FirstCharacterExcludingSpacesToLeftOfSelectionALeftDelimeter(List<string> runsInParagraph, int startingIndexOfSelectedRun)
        {
            for (int i = startingIndexOfSelectedRun - 1; i >= 0; i--)
            {
                var text = GetTextFromRun(runsInParagraph[i]);
                for (int j = text.Length - 1; j >= 0; j--)
                {
                    var character = System.Convert.ToChar(text[j]);
                    if (CharacterALeftDelimeter(character))
                    {
                        return true;
                    }
                    if (!CharacterASpaceOrATab(character))
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private bool CharacterALeftDelimeter(char delimeter)
        {
            return delimeter == LeftDelimeter;
        }

        private static bool CharacterASpaceOrATab(char text)
        {
            return text == ' ' || text == '\t';
        }

        private bool CharacterARightDelimeter(char delimeter)
        {
            return delimeter == RightDelimeter;
        }

        /// <summary>
        /// Same forward scan as TheFirstCharacterAfterSelectionIsRightDelimeter.
        /// </summary>
        private bool FirstCharacterExcludingSpacesToRightOfSelectionARightDelimeter(List<string> runsInParagraph, int endingIndexOfSelectedRun)
        {
            for (int i = endingIndexOfSelectedRun + 1; i < runsInParagraph.Count; i++)
            {
                var text = GetTextFromRun(runsInParagraph[i]);
                for (int j = 0; j < text.Length; j++)
                {
                    var character = System.Convert.ToChar(text[j]);
                    if (CharacterARightDelimeter(character))
                    {
                        return true;
                    }
                    if (!CharacterASpaceOrATab(character))
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the live Word selection's text length, not the runs, so it needs WordApplication
        /// even when reached from ExtractFromRuns.
        /// </summary>
        private bool ItIsADescription()
        {
            return LengthOfSelection > MaxLengthOfAbbreviation;
        }

        /// <summary>
        /// Checks the first w:t of each selected run only; either delimiter alone is enough to
        /// enter the delimiter cases.
        /// </summary>
        private bool ThereIsAnyDelimeterInTheSelection(IEnumerable<string> runsWithinSelection)
        {
            foreach (var run in runsWithinSelection)
            {
                var text = XElement.Parse(run).Elements(T).Select(elem => elem.Value).FirstOrDefault();

                if (!string.IsNullOrEmpty(text))
                {
                    if (text.Contains(LeftDelimeter) || text.Contains(RightDelimeter))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private int LengthOfSelection
        {
            get { return WordApplication.Selection.Text.Length; }
        }

        /// <summary>
        /// True when the selection's start and end coincide, i.e. an insertion point with nothing
        /// selected.
        /// </summary>
        private bool ASingleSelection()
        {
            if ((WordApplication.Selection.Range.Start - WordApplication.Selection.Range.End) == 0)
                return true;

            return false;
        }
    }
}
