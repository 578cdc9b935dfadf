using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.WordRake.Integration
{
    /// <summary>
    /// The rake's pass over a Word document: each needless word or phrase it finds is deleted as a tracked
    /// revision by the author "WordRake", which the user then accepts or rejects.
    /// </summary>
    public static class WordRakeIntegration
    {
        public const string RakeAuthor = "WordRake";

        // What is looked for (lower case, whole words) and the part of it taken out.
        private static readonly KeyValuePair<string, string>[] NeedlessWords =
        {
            new KeyValuePair<string, string>("in order to ", "in order "),
            new KeyValuePair<string, string>("the fact that ", "the fact "),
            new KeyValuePair<string, string>("each and every ", "each and "),
            new KeyValuePair<string, string>("any and all ", "any and "),
            new KeyValuePair<string, string>("first and foremost", " and foremost"),
            new KeyValuePair<string, string>("very ", "very "),
            new KeyValuePair<string, string>("really ", "really "),
            new KeyValuePair<string, string>("basically ", "basically ")
        };

        /// <summary>Marks the needless words of the document deleted (tracked, by the rake); returns how many.</summary>
        public static int PerformRake(Document document)
        {
            Application app = document.Application;
            string userName = app.UserName;
            bool trackRevisions = document.TrackRevisions;
            int count = 0;
            try
            {
                app.UserName = RakeAuthor;
                document.TrackRevisions = true;
                int end = document.Content.End;
                foreach (var words in NeedlessWords)
                {
                    Range found = document.Range(0, end);
                    while (found.Find.Execute(FindText: words.Key, MatchCase: true, Forward: true, Wrap: WdFindWrap.wdFindStop))
                    {
                        int next = found.End;
                        if (IsWholeWords(document, found) && found.Revisions.Count == 0)
                        {
                            int at = found.Start + words.Key.IndexOf(words.Value, StringComparison.Ordinal);
                            document.Range(at, at + words.Value.Length).Delete();
                            count++;
                        }
                        if (next >= end) break;
                        found = document.Range(next, end);
                    }
                }
            }
            finally
            {
                document.TrackRevisions = trackRevisions;
                app.UserName = userName;
            }
            return count;
        }

        /// <summary>The rake's deletions still pending in the document, in document order.</summary>
        public static List<Revision> Suggestions(Document document)
        {
            return document.Revisions.Cast<Revision>().Where(r => r.Author == RakeAuthor).OrderBy(r => r.Range.Start).ToList();
        }

        private static bool IsWholeWords(Document document, Range found)
        {
            return !IsLetterAt(document, found.Start - 1) && !(char.IsLetter(found.Text.LastOrDefault()) && IsLetterAt(document, found.End));
        }

        private static bool IsLetterAt(Document document, int position)
        {
            if (position < 0 || position >= document.Content.End) return false;
            string text = document.Range(position, position + 1).Text;
            return !string.IsNullOrEmpty(text) && char.IsLetterOrDigit(text[0]);
        }
    }
}
