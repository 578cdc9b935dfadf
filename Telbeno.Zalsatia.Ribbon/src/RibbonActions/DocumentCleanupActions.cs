/*
 * Strips citation-related content from the active Word document when its ribbon buttons are
 * clicked. Each click handler first calls SwitchPanes.SwitchPanesBetweenOldAndNew, passing the
 * caller's ref flags through, and continues only when that call returns true. It then looks up the
 * document's IOfficeWindow, asks the user to confirm, and uses the window's IsProcessing flag to
 * block overlapping runs. That flag is cleared on cancel, on completion and in the exception
 * handler. The metadata path strips fields through RemoveFieldCodes, runs UndoAnalysis and, in
 * Document Tools mode, clears bookmarks and metadata. The hyperlink path undoes each feature
 * through the window's Notifier, resets ribbon state and restores default button captions.
 */
using System;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
	/// <summary>
	/// DocumentCleanupActions class contains all customized functionality for button in ZALSATIA ribbon.
	/// </summary>
	public class DocumentCleanupActions
	{

		/// <summary>
		/// Ribbon passed to SwitchPanes, UndoAnalysis and InvalidateRibbonButtons so they can
		/// refresh the ribbon's controls.
		/// </summary>
		private IRibbonUI	m_ribbon;
		/// <summary>
		/// Taken from OfficeWindowManager.Current at construction, then used to map a control's
		/// Context to the IOfficeWindow holding that document's state.
		/// </summary>
		private Telbeno.Zalsatia.Client.OfficeWindowManager	Manager	{ get; set; }
		private static readonly string __TOA_PREFERENCE = "_TOA_PREFERENCE";
		/// <summary>
		/// May be null at construction; each handler fills it from the control context's
		/// Application before building SwitchPanes.
		/// </summary>
		private Microsoft.Office.Interop.Word.Application _application;
		protected IZalsatiaAPI _zalsatiaApi = Minerex.ClientFunctionality.ZalsatiaAPI.Instance;

		/// <summary>
		/// Constructor of DocumentCleanupActions
		/// </summary>
		/// <param name="ribbon"></param>
		public DocumentCleanupActions(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
		{
			m_ribbon = ribbon;
			this.Manager = Telbeno.Zalsatia.Client.OfficeWindowManager.Current;
			_application = Application;
		}
		/// <summary>
		/// Removes the cited links when Document Tools are on: the removal used without Document Tools,
		/// and the Document Tools marks and variables that hold the citation metadata as well.
		/// </summary>
		public void OnRemoveCitationMetadataClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen,
			ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
		{
			// Passes docTools as true, so Document Tools bookmarks and metadata are cleared after
			// the shared removal steps.
			OnRemoveCitationMetadataForNonDTClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged, true);
		}

		#region Remove All Citation Metadata_For_Non_DT
		/// <summary>
		/// This function removes the Cited links from existing documents when the non DT mode is on.
		/// </summary>
		/// <param name="ctrl">Object of IRibbonControl.</param>
		/// <param name="docTools">Document Tools are on: their marks and variables go too, once the user confirms.</param>
		public void OnRemoveCitationMetadataForNonDTClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen,
			ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged, bool docTools = false)
		{
			// Context is used dynamically here, only to read Application when no Word application
			// was supplied.
			dynamic exCtrl = ctrl.Context;
			IOfficeWindow zalsaTiaDoc = null;
			try
			{
				if (_application== null)
				{
				 	_application = exCtrl.Application;
				}
				SwitchPanes switchpanes = new SwitchPanes(m_ribbon, _application);
				 // The bool result gates all further work, and the ref flags are forwarded so any
				 // changes SwitchPanes makes reach the caller.
				 var doc = switchpanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen,
					 ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
				zalsaTiaDoc = (IOfficeWindow)this.Manager.GetOfficeWindow(ctrl.Context, false);
				// When the window is already processing, the click does nothing at all.
				if (doc && !zalsaTiaDoc.IsProcessing)
				{
					// Both labels are cleared before the prompt, so they stay cleared even when
					// the user cancels.
					zalsaTiaDoc.AnalyzeLabel = string.Empty;
					zalsaTiaDoc.LinktoCiteLabel = string.Empty;
					DialogResult dlgResult = MessageBox.Show(CommonFunctions.GetFromResource("RemoveCitationMetadataMessage"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
						MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					if (dlgResult == DialogResult.Cancel)
					{
						zalsaTiaDoc.IsProcessing = false;
						return;
					}
					// The busy flag is set only after OK, so a cancelled prompt never leaves the
					// window marked as processing.
					zalsaTiaDoc.IsProcessing = true;
					// zalsaTiaDoc has already been dereferenced above, so when it is null the exception
					// handler is reached before this check.
					if (zalsaTiaDoc != null)
					{
						// Fields are stripped from the document text first, then UndoAnalysis runs
						// on the same document.
						RemoveFieldCodes(zalsaTiaDoc.Document);
						UndoAnalysis.Execute(zalsaTiaDoc.Document, m_ribbon, true, true, true);
						if (docTools)
						{
							Telbeno.Zalsatia.Manager.WordHelpers.clear_doctools_bookmarks(zalsaTiaDoc.Document);
							Telbeno.Zalsatia.Manager.WordHelpers.clear_document_metadata(zalsaTiaDoc.Document);
						}
					}
					zalsaTiaDoc.IsProcessing = false;
				}
			}
			catch (Exception ex)
			{
				// Without this reset, an exception mid-run would leave IsProcessing true, and the
				// guard above would ignore every later click on this window.
				if (zalsaTiaDoc != null) zalsaTiaDoc.IsProcessing = false;
				AddInTrace.WriteException(ex);
			}
		}
		#endregion
		/// <summary>
		/// Removes hyperlinks after a Yes/No confirmation, then resets each feature's state and the
		/// ribbon captions for the window.
		/// </summary>
		public void OnRemoveHyperlinkClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen,
			ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
		{
			// Gives exCtrl a value when ctrl is null; that case then returns inside the try block.
			dynamic exCtrl = new object();
			if (ctrl != null)
			{
				 exCtrl = ctrl.Context;
			}
			
			IOfficeWindow zalsaTiaDoc = null;
			try
			{
				if (ctrl == null)
				{
					return;
				}
				if (_application == null)
				{
					_application = exCtrl.Application;
				}
				SwitchPanes switchpanes = new SwitchPanes(m_ribbon, _application);
				if (switchpanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen,
					ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
				{
					zalsaTiaDoc = (IOfficeWindow)this.Manager.GetOfficeWindow(ctrl.Context);
					#region 1.3.0.0 changes for remove hyperlinks
					// These labels are cleared before the busy check, so they are emptied even
					// when another run is in progress.
					zalsaTiaDoc.AnalyzeLabel = string.Empty;
					zalsaTiaDoc.LinktoCiteLabel = string.Empty;
					if (!zalsaTiaDoc.IsProcessing)
					{
						// The flag is set before logging and prompting, so both the Yes and No
						// branches below must clear it.
						zalsaTiaDoc.IsProcessing = true;
						Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
							InstrumentationFunctionality.RemoveHyperLink.ToString(),
						InstrumentationCategory.RibbonActions.ToString(), OfficeAppType.WOR.ToString(), null, null, null, null, null));
							if (MessageBox.Show("You have selected to remove all hyperlinks from the document. This includes hyperlinks you’ve added as well as those added by Telbeno® for Microsoft® Office. (Bookmark linking used in a Table of Authorities, however, will not be removed.)\n\nThis process cannot be undone.\n\nAre you sure you want to continue?", "Telbeno® for Microsoft® Office", MessageBoxButtons.YesNo)
								== System.Windows.Forms.DialogResult.Yes)
							{
								if (zalsaTiaDoc != null)
								{
									zalsaTiaDoc.ShowWaitCursor();
									// The Notifier undoes analysis, appended cited links, shown
									// cited cases and Shepardize, in that order. SetControlClicked
									// then resets control state and the ribbon is invalidated
									// before the hyperlinks are removed.
									zalsaTiaDoc.Notifier.UndoAnalyze();
									zalsaTiaDoc.Notifier.UndoAppendCitedLinks();
									zalsaTiaDoc.Notifier.UndoShowCitedCases();
									zalsaTiaDoc.Notifier.UndoShepardize();
									SetRibbonButtonClicked.SetControlClicked
									(
										false,
										DocumentOperation.NULL,
										zalsaTiaDoc,
										false,
										false,
										false
									);
									InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
									zalsaTiaDoc.Notifier.ExecuteRemoveHyperlink();
									// Restores the default button captions once every feature has
									// been undone.
									zalsaTiaDoc.AnalyzeButtonLabel = "Analyse";
									zalsaTiaDoc.CasesandLegislationButtonLabel = "Cases and Legislation";
									zalsaTiaDoc.PermaLinkButtonLabel = "Create Permalinks";
									zalsaTiaDoc.GetCitedDocButtonLabel = "Get Cited Docs";
									zalsaTiaDoc.LinktoCiteButtonLabel = "Link to Cites";
								}
								zalsaTiaDoc.IsProcessing = false;
							}
							else
							{
								zalsaTiaDoc.IsProcessing = false;
							}
					}
				#endregion
				}
			}
			catch (Exception ex)
			{
				if (zalsaTiaDoc != null) zalsaTiaDoc.IsProcessing = false;
				AddInTrace.WriteException(ex);
			}
		}

		///
		/// <summary>
		/// Removes ZALSATIA field codes and result text from a Word document.
		/// </summary>
		///
		/// <param name="document">
		/// The Document from which the fields are to be removed.
		/// </param>
		///
		/// <exception cref="System.ArgumentNullException">
		/// Thrown when <paramref name="document"/> is null.
		/// </exception>
		///
		public void RemoveFieldCodes(Microsoft.Office.Interop.Word.Document document)
		{

			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			Microsoft.Office.Interop.Word.Fields fields = document.Fields;
			document.ActiveWindow.View.ShowFieldCodes = false;
			// Walks from Count down to 1 because Delete and Unlink take a field out of the
			// collection. With three fields, deleting item 1 turns old item 2 into item 1, so a
			// forward loop would skip it.
			for (int i = fields.Count; i >= 1; i--)
			{
				Microsoft.Office.Interop.Word.Field field = fields.Item(i);
				switch (field.Type)
				{
					// TOA entry fields are deleted outright, while add-in fields are unlinked,
					// which leaves their current result text in place.
					case WdFieldType.wdFieldTOAEntry:
						field.Delete();
						break;
					case WdFieldType.wdFieldAddin:
						field.Unlink();
						break;
					// Only hyperlinks whose code contains either marker are unlinked, keeping
					// their displayed text; every other hyperlink and field type is left as it is.
					case WdFieldType.wdFieldHyperlink:
						if (field.Code.Text.Contains("BA_Cite") || field.Code.Text.Contains("CITRUS_BOOKMARK"))
							field.Unlink();
						break;

				}
			}

			// Document.Fields covers only the main text, so each footnote's range is walked
			// separately with the same rules and in reverse order.
			foreach (Footnote note in document.Footnotes)
			{
				Fields noteFields = note.Range.Fields;
				for (int i = noteFields.Count; i >= 1; i--)
				{
					Field field = noteFields.Item(i);
					switch (field.Type)
					{
						case WdFieldType.wdFieldTOAEntry:
							field.Delete();
							break;
						case WdFieldType.wdFieldAddin:
							field.Unlink();
							break;
						case WdFieldType.wdFieldHyperlink:
							if (field.Code.Text.Contains("BA_Cite") || field.Code.Text.Contains("CITRUS_BOOKMARK"))
								field.Unlink();
							break;

					}
				}
			}
			// Endnotes get the same per-note pass as footnotes.
			foreach (Endnote note in document.Endnotes)
			{
				Fields noteFields = note.Range.Fields;
				for (int i = noteFields.Count; i >= 1; i--)
				{
					Field field = noteFields.Item(i);
					switch (field.Type)
					{
						case WdFieldType.wdFieldTOAEntry:
							field.Delete();
							break;
						case WdFieldType.wdFieldAddin:
							field.Unlink();
							break;
						case WdFieldType.wdFieldHyperlink:
							if (field.Code.Text.Contains("BA_Cite") || field.Code.Text.Contains("CITRUS_BOOKMARK"))
								field.Unlink();
							break;

					}
				}
			}
		}
	}
}
