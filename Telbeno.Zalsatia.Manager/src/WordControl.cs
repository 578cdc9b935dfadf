using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Microsoft.Office.Interop.Word;
using Minerex.AbstractDocLibrary;

namespace Telbeno.Zalsatia.Manager
{
    public partial class WordControl
    {
        /// <summary>
        /// Both fields are set once by the constructor from the document passed in, so every member
        /// works on that one document and its own Word application.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document oDoc;
        private Microsoft.Office.Interop.Word.Application wdApp;
        public string documentJurisdiction
        {
            get
            {
                // Throws on a missing document instead of returning the default name, so a
                // WordControl built without a document fails loudly here.
                if (oDoc == null)
                {
                    throw new Exception("Minerex.ClientFunctionality.WordControl.documentJurisdiction :: no active document set.");
                }
                string s_jurisdiction = null;
                // Assigns and tests in one step: a stored _CITRUS_JURISDICTION variable wins, and
                // the fixed default is used only when the variable is absent.
                if ((s_jurisdiction = WordHelpers.WordVariableExists(oDoc, "_CITRUS_JURISDICTION")) != null)
                {
                    return s_jurisdiction;
                }
                return "The Bluebook®";
                
            }
        }

        public WordControl(Microsoft.Office.Interop.Word.Document document)
        {
            oDoc = document;
            wdApp = document.Application;
        }


        public bool ContainsDocToolsCites()
        {
            // True as soon as any bookmark name starts with CITRUS_BOOKMARK; Psych_Cite and the
            // temp or ignore bookmarks do not count.
            return oDoc.Bookmarks.Cast<Bookmark>().Any(WordHelpers.IsCitrusBookmark);
        }

        /// <summary>
        /// copies the entries into a serializable dictionary
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static SerializableDictionary<string, string> convertDictionaryToSerializable(Dictionary<string, string> input ) 
        {
            // Null in gives null out, not an empty dictionary, so callers must still check for
            // null.
            if (input == null) return null;
            SerializableDictionary<string, string> output = new SerializableDictionary<string, string>();
            foreach (string key in input.Keys)
            {
                output[key] = input[key];
            }
            return output;
        }

        // bookmark is a valid word bookmark object
        // returns name of the new bookmark
        internal string demoteBookmarkToNonManaged(Bookmark bookmark)
        {
            // The old name is captured before the new bookmark is added, because the old bookmark
            // is deleted below by this name.
            string outputName = bookmark.Name;
            // A duplicate of the range is taken so the span survives the deletion of the bookmark
            // that owns it.
            object range = bookmark.Range.Duplicate;
            // Keeps the numeric suffix, so CITRUS_BOOKMARK42 becomes Psych_Cite_42.
            var name = bookmark.Name.Replace("CITRUS_BOOKMARK", "Psych_Cite_");
            // Unmanaged citrus numbers are not reused; the cite takes the next free number
            // instead, so a maximum of 17 gives Psych_Cite_18.
            if (WordHelpers.IsCitrusUnmanagedBookmark(bookmark))
            {
                long largestNum = Utility.Instance.getMaxBMNum(oDoc);
                name = ("Psych_Cite_" + (++largestNum));
            }
            // The old mark must be gone before Add, so the same span does not hold two add-in
            // bookmarks.
            WordHelpers.DeleteMarkIfExists(oDoc, outputName);
            oDoc.Bookmarks.Add(name, ref range);
            return name;
        }
        public bool hasRunCCF()
        {
            // Only the presence of the variable matters; its value is never read.
            if (WordHelpers.WordVariableExists(oDoc, "CITRUS_HAS_RUN_CCF") == null)
                return false;
            return true;
        }

        /// <summary>
        /// Static, so it is shared by every WordControl and holds the start positions from the last
        /// call to GetCommentsInDocument.
        /// </summary>
        public static List<int> CommentStart = new List<int>();


        /// <summary>
        /// if comments were changed, the word instance references won't work anymore.
        /// </summary>
        /// <param name="oDoc"></param>
        public static void GetCommentsInDocument(Microsoft.Office.Interop.Word.Document oDoc)
        {
            // Cleared first, so the list holds only the current document's comments, in the order
            // the Comments collection gives them.
            WordControl.CommentStart.Clear();
            foreach (Comment comment in oDoc.Comments)
            {
                WordControl.CommentStart.Add(comment.Scope.Start);
            }
        }
        /// <summary>
        /// Creates a serialized xml string 
        /// </summary>
        /// <param name="cite"></param>
        /// <returns></returns>
        internal static string buildSerializedForUnmanaged(DocToolsCite cite)
        {
            // Field values are XML-escaped before being joined in, so a cite text containing < or
            // & keeps the markup well formed.
            string serializedStr = "<citation>";
            // Current and original strings fall back to fullText when blank, so all three elements
            // are always written.
            if (!string.IsNullOrWhiteSpace(cite.current_string))
                serializedStr += "<citation._current_string>" + System.Security.SecurityElement.Escape(cite.current_string) + "</citation._current_string>";
            else
                serializedStr += "<citation._current_string>" + System.Security.SecurityElement.Escape(cite.fullText) + "</citation._current_string>";


            if (!string.IsNullOrWhiteSpace(cite.original_string))
                serializedStr += "<citation._original_string>" + System.Security.SecurityElement.Escape(cite.original_string) + "</citation._original_string>";
            else
                serializedStr += "<citation._original_string>" + System.Security.SecurityElement.Escape(cite.fullText) + "</citation._original_string>";

            if (!string.IsNullOrWhiteSpace(cite.fullText))
                serializedStr += "<citation._full_string>" + System.Security.SecurityElement.Escape(cite.fullText) + "</citation._full_string>";
            else
                serializedStr += "<citation._full_string>" + System.Security.SecurityElement.Escape(cite.fullText) + "</citation._full_string>";

            serializedStr += "</citation>";
            return serializedStr;
        }

        /// <summary>
        /// takes the passed in string and removes any signal words and explanatory clauses
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static string MakeRefersToText(string p)
        {
            // Strips leading signal words, spaces and commas, plus any trailing parenthetical
            // groups; for example "see also Smith v. Jones (1990)" gives "Smith v. Jones ".
            Regex r = new Regex(@"^(?:(?:see|but|generally|also|contra|compare)\b|e\.g\.|c\.f\.| |,)*(.+?)(?:\(.+?\))*$", RegexOptions.IgnoreCase);

            Match m = r.Match(p);
            // With no match the input is returned unchanged.
            if (!m.Success)
                return p;
            return m.Result("$1");
        }
        public void SetCiteUnmanagedCitation(DocToolsCite cite)
        {
            if (cite == null)
                throw new ArgumentNullException("cite");
            // The selection handler is turned off while the bookmarks and variables are rebuilt,
            // and turned back on at the end; an exception before that point leaves it off.
            VBAMacros.DisableSelectionHandler();
            var oldVarName = cite.name + "[0]";
            WordHelpers.WordVariableExists(oDoc, oldVarName);

            // The old bookmark is removed first and its range reused, so the new CITRUS_BOOKMARK
            // covers the same text.
            var rng = WordHelpers.CopyAndDeleteMarkIfExists(oDoc, cite.name);
            Bookmark bookmark = WordHelpers.CreateCitrusBookmark(oDoc, "CITRUS_BOOKMARK", rng, buildSerializedForUnmanaged(cite), false);
            // The node data variable follows the bookmark's new name so the data stays linked to
            // the cite.
            renameVariable(cite.name + "_NODE_DATA", bookmark.Name + "_NODE_DATA");
            // cite.name is updated only after the rename, because the rename still needs the old
            // name.
            cite.name = bookmark.Name;
            cite.isUnmanaged = true;
            cite.isUnknown = true;
            VBAMacros.EnableSelectionHandler();
        }

        public bool TOAExists(Document document)
        {
            return WordHelpers.TOAExists(document);
        }

        /// <summary>Puts the cursor at the start of the document's table of authorities (its CITRUS_TOA mark) and scrolls it into view.</summary>
        public void ScrollToTOA(Document document)
        {
            Microsoft.Office.Interop.Word.Range toa = document.Bookmarks["CITRUS_TOA"].Range.Duplicate;
            toa.Collapse(WdCollapseDirection.wdCollapseStart);
            toa.Select();
            document.ActiveWindow.ScrollIntoView(toa, true);
        }
            /// <summary>Drops the user's saved TOA layout, so the default layout is used again.</summary>
        public void RemoveUserLayout()
        {
            foreach (Variable v in oDoc.Variables.Cast<Variable>().Where(v => v.Name == "CITRUS_USER_LAYOUT").ToList())
                v.Delete();
        }

        /// <summary>
        /// Keeps the cite kernel's node for the cite in the document: its serialized cite in
        /// name + "[0]" and, in name + "_NODE_DATA", the Node_Data (found by, pattern, tab name) the
        /// text extraction reads back for the mark; the cite takes its mark's reading order.
        /// A cite with no mark yet (typed by the user) is marked over its place in its story, under its name.
        /// </summary>
        public static void loadNodeData(Document doc, DocToolsCite cite, System.Xml.XmlNode node)
        {
            if (!doc.Bookmarks.Exists(cite.name))
            {
                object place = doc.StoryRanges[(WdStoryType)Enum.Parse(typeof(WdStoryType), cite.story)].Duplicate;
                ((Microsoft.Office.Interop.Word.Range)place).SetRange((int)cite.start, (int)cite.end);
                doc.Bookmarks.Add(cite.name, ref place);
            }
            if (node["serialized"] != null)
                SetVariable(doc, cite.name + "[0]", node["serialized"].InnerXml);
            SetVariable(doc, cite.name + "_NODE_DATA", new Node_Data(cite).ToString());
            if (doc.Bookmarks.Exists(cite.name))
            {
                Bookmark bm = doc.Bookmarks[cite.name];
                cite.start = bm.Start;
                cite.end = bm.End;
                cite.readOrderIndex = WordHelpers.getReadOrderIndex(bm);
            }
        }

        /// <summary>
        /// Marks a citation the service found: a Psych_Cite bookmark over its place (in its story),
        /// holding its text as the cite's original and current string. The range keeps the bookmark.
        /// </summary>
        public static void LoadCiteData(Document doc, StoryRange storyRange)
        {
            Microsoft.Office.Interop.Word.Range rng = doc.StoryRanges[storyRange.WordStoryType.WordStoryType].Duplicate;
            rng.SetRange(storyRange.Start, storyRange.End);
            string text = rng.Text;
            string serialized = "<citation><citation._original_string>" + text + "</citation._original_string><citation._current_string>" + text + "</citation._current_string></citation>";
            storyRange.bookmark = WordHelpers.CreateCitrusBookmark(doc, "Psych_Cite_", rng, serialized);
        }

        /// <summary>A cite for a mark that has none yet (e.g. text marked not a cite), of the given kind.</summary>
        public static DocToolsCite promoteBmToCite(Document doc, string bookmarkName, DTCiteType citeType)
        {
            Bookmark bm = doc.Bookmarks[bookmarkName];
            string text = bm.Range.Text;
            return new DocToolsCite(citeType)
            {
                name = bookmarkName,
                fullText = text,
                current_string = text,
                original_string = text,
                start = bm.Start,
                end = bm.End,
                readOrderIndex = WordHelpers.getReadOrderIndex(bm)
            };
        }

        /// <summary>Sets the document variable, adding it when the document has none of that name.</summary>
        public static void SetVariable(Document doc, string name, string value)
        {
            Variable existing = doc.Variables.Cast<Variable>().FirstOrDefault(v => v.Name == name);
            if (existing != null)
            {
                existing.Value = value;
                return;
            }
            object newValue = value;
            doc.Variables.Add(name, ref newValue);
        }

        /// <summary>Moves a document variable's value to a new name; nothing happens when the old one is absent.</summary>
        public void renameVariable(string oldName, string newName)
        {
            Variable old = oDoc.Variables.Cast<Variable>().FirstOrDefault(v => v.Name == oldName);
            if (old == null) return;
            object value = old.Value;
            oDoc.Variables.Add(newName, ref value);
            old.Delete();
        }
    }
}
