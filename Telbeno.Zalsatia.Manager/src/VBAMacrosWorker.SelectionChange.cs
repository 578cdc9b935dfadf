/*
 * Keeps track of which cite bookmark sits under the Word selection. processSelectionChange first
 * calls checkForDeletedCites. If any bookmark name remembered from the last call no longer exists,
 * that method regenerates the cites and raises citeListRefreshed with null args, then refills the
 * list from the current selection and its notes. Next, the first recognised bookmark under the
 * selection becomes current: its range, name, formatted text and bounds go into the caller's ref
 * variables. When no such bookmark is found, those variables are reset instead.
 */
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using BRALATRA.ZALSATIA.Shared.Contracts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Manager
{
	public partial class VBAMacrosWorker
	{

		public static VBAMacrosWorker Instance
		{
			get { return _instance.Value; }
		}
		public delegate void OnCiteListRefreshed(object sender, CiteEditedArgs e);
		public event OnCiteListRefreshed citeListRefreshed;


		/// <summary>The API of the first VBAMacros made; later ones reuse it.</summary>
		public IZalsatiaAPI ZalsatiaApi { get; set; }

		/// <summary>
		/// Lazy builds the single instance on first read of Instance, and the private constructor
		/// prevents any other instance.
		/// </summary>
		static readonly Lazy<VBAMacrosWorker> _instance = new Lazy<VBAMacrosWorker>(() => new VBAMacrosWorker());
		private VBAMacrosWorker()
		{ }

		private Bookmark FirstKnownCite(Selection sel)
		{
			// Keyboard temp bookmarks count as cites here, but checkForDeletedCites never records
			// them.
			return sel.Bookmarks.Cast<Bookmark>().FirstOrDefault(bm => WordHelpers.IsCitrusBookmark(bm.Name)
																|| WordHelpers.IsPsychBookmark(bm.Name) || WordHelpers.IsKeyboardTempBookmark(bm.Name));
		}

		private void ReapplyCurrentTextToDocument(Range lastRange, string currentBmName, Microsoft.Office.Interop.Word.Application wdApp, string currentText)
		{
			// The tags are stripped before writing the text. Start and end are saved and restored
			// around the formatting call, so the re-added bookmark spans the range as it was right
			// after the write.
			lastRange.Text = currentText.RemoveAllDLSFormattingTags();
			var st = lastRange.Start; var en = lastRange.End;
			WordHelpers.ApplyDLSFormattingToWordRange(currentText, lastRange, FontStyle.Regular);
			lastRange.Start = st; lastRange.End = en;
			wdApp.ActiveDocument.Bookmarks.Add(currentBmName, lastRange);
		}

		internal virtual void checkForDeletedCites(Microsoft.Office.Interop.Word.Application wdApp, List<string> selMarks)
		{
			var rge = wdApp.Selection.Range;

			// Returning here leaves selMarks uncleared, so the names are compared again on the
			// next call.
			if (rge.IsWrongStoryType()) return;

			// The names come from the previous call, so a deletion shows up one selection change
			// later.
			var deleted = selMarks.Any(s => !wdApp.ActiveDocument.Bookmarks.Exists(s));
			selMarks.Clear();
			if (deleted)
			{
				new VBAMacros(wdApp, ZalsatiaApi).ForceRegenerateCites();
				// The handler is copied to a local so a subscriber removed between the check and
				// the call cannot cause a null invoke.
				var handler = citeListRefreshed;
				if (handler != null)
					handler(this, null);
			}

			selMarks.AddRange(rge.Bookmarks.Cast<Bookmark>()
										.Where(bm => WordHelpers.IsCitrusBookmark(bm) || WordHelpers.IsPsychBookmark(bm))
										.Select(bm => bm.Name));
			// Bookmarks in notes are gathered only when the selection is in the main text story,
			// and only cite-type ones.
			if (wdApp.Selection.StoryType == WdStoryType.wdMainTextStory)
			{
				foreach (Footnote fn in wdApp.Selection.Footnotes)
				{
					selMarks.AddRange(fn.Range.Bookmarks.Cast<Bookmark>()
								.Where(bm => WordHelpers.IsCitrusBookmark(bm))
								.Select(bm => bm.Name));

				}
				foreach (Endnote en in wdApp.Selection.Endnotes)
				{
					selMarks.AddRange(en.Range.Bookmarks.Cast<Bookmark>()
								.Where(bm => WordHelpers.IsCitrusBookmark(bm))
								.Select(bm => bm.Name));
				}
			}
		}

		internal virtual void ResetStateOfSelectionHandlerVariablesAndClearAnyHighlighting(Microsoft.Office.Interop.Word.Range rangeToSetAsLastRange, ref long LastEnd, ref long LastStart, ref Range lastRange,
																ref string currentBMName, Microsoft.Office.Interop.Word.Application wdApp, ref string currentText, ref WdColor lastBackgroundColor)
		{

			lastRange = rangeToSetAsLastRange;
			currentBMName = String.Empty;

			// After a reset there is no current bookmark name, but the selection's text is still
			// recorded and both bounds are zero.
			currentText = rangeToSetAsLastRange.GetDLSTextFormattedStringFromWordRange();

			LastEnd = 0;
			LastStart = 0;
		}
		/// <summary>
		/// Runs on every selection change: regenerates the cites when a tracked one was deleted, and
		/// makes the cite under the selection the current one (its name, text and bounds), or resets
		/// the state when the selection holds no cite.
		/// </summary>
		internal virtual void processSelectionChange(Selection sel, ref long LastEnd, ref long LastStart, ref Range lastRange, ref string currentBMName,
													Microsoft.Office.Interop.Word.Application wdApp, ref string currentText, ref WdColor lastBackgroundColor, List<string> selMarks)
		{
			checkForDeletedCites(wdApp, selMarks);
			Bookmark bm = FirstKnownCite(sel);
			if (bm == null)
			{
				ResetStateOfSelectionHandlerVariablesAndClearAnyHighlighting(sel.Range, ref LastEnd, ref LastStart, ref lastRange, ref currentBMName, wdApp, ref currentText, ref lastBackgroundColor);
				return;
			}
			// When the same cite is still selected, nothing is updated, so the recorded text and
			// bounds from first entry are kept.
			if (bm.Name == currentBMName)
				return;
			lastRange = bm.Range.Duplicate;
			currentBMName = bm.Name;
			currentText = lastRange.GetDLSTextFormattedStringFromWordRange();
			LastStart = lastRange.Start;
			LastEnd = lastRange.End;
		}

		public class CiteEditedArgs : EventArgs
		{ //this arg object will contain the event content

			/// <summary>
			/// the bookmark of the cite
			/// </summary>
			public Bookmark bookmark;

			public CiteEditedArgs(Bookmark bm)
			{
				bookmark = bm;
			}
		}

	}
}
