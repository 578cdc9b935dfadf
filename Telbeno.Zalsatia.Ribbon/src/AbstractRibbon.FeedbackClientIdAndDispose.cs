/*
 * Ribbon callbacks for an Office add-in. The two feedback handlers take the selected text from the
 * active Office window and open a prefilled Outlook mail draft. The client ID toggle opens a form
 * after validation, guarding against re-entry through the window's IsProcessing flag. The
 * visibility callbacks read the current user's entitlements in Preferences.Current and the
 * configured adaptation, and GetImage turns resources into ribbon pictures. Handlers resolve
 * windows through Manager, gate actions on Facade.ValidateAndOpenForms, and log failures through
 * AddInTrace instead of letting them reach Office; Dispose releases the help form and drops
 * Manager.
 */
using System;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Xml.Serialization;

using System.Runtime.InteropServices;
#region Client
using Telbeno.Zalsatia.Client;
#endregion
#region Common
using Telbeno.Zalsatia.Common;
#endregion
#region Dialogs
using Telbeno.Zalsatia.Dialogs;
#endregion
#region ExceptionHandler
using Telbeno.Zalsatia.ExceptionHandler;
#endregion
#region Helper
using Telbeno.Zalsatia.Helper;
#endregion
#region Logger
using Telbeno.Zalsatia.Logger;
#endregion

#region Diagnostics
using Telbeno.Zalsatia.Diagnostics.Service;
#endregion

namespace Telbeno.Zalsatia.Ribbon
{
	/// <summary>
	/// Contains functionality for ZALSATIA Add-In Ribbon.
	/// </summary>
	public abstract partial class AbstractRibbon : IDisposable
	{
		#region Event Handlers

		#region OnMenuFeedbackClick
		/// <summary>
		/// This method will show outlook email window.
		/// </summary>
		/// <param name="activeWindow">Instance of active window</param>
		public void OnMenuFeedbackClick(object activeWindow)
		{
			// A null window gives nothing to resolve, so the method returns before any cursor
			// change.
			if (activeWindow == null)
			{
				return;
			}
			// Declared outside the try so the finally block can restore the cursor; it stays null
			// if Manager throws before assigning it.
			IOfficeWindow officeWindow = null;
			try
			{
				officeWindow = Manager.GetOfficeWindow(activeWindow);
				officeWindow.IsClosed = false;
				// Returning here still runs the finally block, which calls ShowNormalCursor even
				// though no wait cursor was shown.
				if (!Facade.ValidateAndOpenForms())
				{
					return;
				}

				AddInTrace.WriteLine("Feedback is clicked");

				// Feedback needs a selection; a null or empty selection shows a warning captioned
				// with the brand name and stops before Outlook is touched.
				if (string.IsNullOrEmpty(officeWindow.SelectedText))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("FeedbackTextMsg"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// The wait cursor stays until the outer finally block resets it, whether the mail
				// is built or fails.
				officeWindow.ShowWaitCursor();

				Outlook.Application outlook = null;
				// Any exception from GetActiveObject, not only the case where no instance is
				// running, leads to creating a new instance in the catch block.
				try
				{
					// is Outlook already open?
					outlook = (Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
				}
				catch (System.Exception)
				{
					// Outlook isn't open, start it
					outlook = (Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
				}
				finally
				{
					// The mail is built in the finally block so it runs after whichever branch
					// assigned outlook; if CreateInstance throws, this runs with outlook null and
					// that exception continues to the outer handlers, which catch only
					// TelbenoServiceException and NullReferenceException.
					if (outlook != null)
					{
						try
						{
							Outlook._MailItem email = (Outlook._MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);

							if (email != null)
							{
								// Recipient and subject come from configuration keys, so they
								// change without code changes.
								email.To = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackTo");
								email.Subject = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackSubject");

								// Layout: for a selection of "  good point ", the body is
								// Content1, a line break, "good point" in quotes with outer spaces
								// trimmed, a blank line, Content2, a blank line, then
								// Content3Draft.
								string emailBody = string.Empty;
								emailBody = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyContent1");
								emailBody += "\r\n";
								emailBody += "\"" + officeWindow.SelectedText.Trim() + "\"";
								emailBody += "\r\n";
								emailBody += "\r\n";
								emailBody += TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyContent2");
								emailBody += "\r\n";
								emailBody += "\r\n";
								emailBody += TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyContent3Draft");

								email.Body = emailBody;
								// Passing false displays the draft without waiting, so the handler
								// returns while the user edits or sends it.
								email.Display(false);
							}
						}
						catch (Exception taskException)
						{
							// Failures creating or filling the mail are logged and swallowed, so
							// the outer finally still resets the cursor.
							AddInTrace.WriteException(taskException);
						}
					}
				}
			}
			catch (TelbenoServiceException lexEx)
			{
				AddInTrace.WriteException(lexEx);
			}
			catch (NullReferenceException ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				// Null here means Manager.GetOfficeWindow threw before the assignment.
				if (officeWindow != null)
				{
					officeWindow.ShowNormalCursor();
				}
			}
		}
		#endregion

		#region OnWordRakeFeedbackClick
		/// <summary>
		/// This method will show outlook email window.
		/// </summary>
		/// <param name="activeWindow">Instance of active window</param>
		public void OnWordRakeFeedbackClick(object activeWindow)
		{
			// Same flow as OnMenuFeedbackClick; only the trace text and the body keys differ.
			if (activeWindow == null)
			{
				return;
			}
			IOfficeWindow officeWindow = null;
			try
			{
				officeWindow = Manager.GetOfficeWindow(activeWindow);
				officeWindow.IsClosed = false;
				if (!Facade.ValidateAndOpenForms())
				{
					return;
				}

				AddInTrace.WriteLine("Word Rake Feedback is clicked");

				if (String.IsNullOrEmpty(officeWindow.SelectedText))
				{
					MessageBox.Show(CommonFunctions.GetFromResource("FeedbackTextMsg"), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				officeWindow.ShowWaitCursor();

				Outlook.Application outlook = null;
				try
				{
					// is Outlook already open?
					outlook = (Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
				}
				catch (System.Exception)
				{
					// Outlook isn't open, start it
					outlook = (Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
				}
				finally
				{
					if (outlook != null)
					{
						try
						{
							Outlook._MailItem email = (Outlook._MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);

							if (email != null)
							{
								email.To = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackTo");
								email.Subject = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackSubject");

								string emailBody = string.Empty;
								// Uses FeedbackBodyWordRake and FeedbackBodyContentWordRake1 in
								// place of the first two body keys, keeping the same line layout
								// and closing draft key.
								emailBody = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyWordRake");
								emailBody += "\r\n";
								emailBody += "\"" + officeWindow.SelectedText.Trim() + "\"";
								emailBody += "\r\n";
								emailBody += "\r\n";
								emailBody += TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyContentWordRake1");
								emailBody += "\r\n";
								emailBody += "\r\n";
								emailBody += TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackBodyContent3Draft");

								email.Body = emailBody;
								email.Display(false);
							}
						}
						catch (Exception taskException)
						{
							AddInTrace.WriteException(taskException);
						}
					}
				}
			}
			catch (TelbenoServiceException lexEx)
			{
				AddInTrace.WriteException(lexEx);
			}
			catch (NullReferenceException ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				if (officeWindow != null)
				{
					officeWindow.ShowNormalCursor();
				}
			}
		}
		#endregion

		#endregion

		#region OnClientIdClick
		/// <summary>
		/// Invokes on client id button click
		/// </summary>
		/// <param name="ctrl">Instance of control</param>
		/// <param name="isPressed">Whether the control pressed or not</param>
		public void OnClientIdClick(Office.IRibbonControl ctrl, bool isPressed)
		{
			IOfficeWindow officeWindow = null;
			try
			{
				// Release of the toggle does nothing here; only the pressed state opens the form.
				if (!isPressed)
				{
					return;
				}

				if (ctrl == null)
					return;

				AddInTrace.WriteInfo("Client ID is clicked");

				// Passing true to ValidateAndOpenForms; a failed check falls to the else branch,
				// which resets the toggle.
				if (Facade.ValidateAndOpenForms(true))
				{
					officeWindow = Manager.GetOfficeWindow(ctrl.Context);

					// In Word the form is shown without the IsProcessing re-entry check used for
					// other applications.
					if (CurAppType == OfficeAppType.Word)
					{
						Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientIdButton.ToString(), InstrumentationCategory.ButtonClick.ToString(), CurAppType.ToString()));
						Facade.ShowClientIdForm();
					}
					else
					{
						// Proceeds for the btnClientId control with no context, or when the window
						// is not already showing the form; IsProcessing blocks a second click
						// while ShowClientIdForm runs.
						if ((ctrl.Context == null && ctrl.Id == "btnClientId") || !officeWindow.IsProcessing)
						{
							if (officeWindow != null)
							{
								// Set before the form and cleared after it; each catch block below
								// also clears it so a failure does not block later clicks.
								officeWindow.IsProcessing = true;
							}

							Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientIdButton.ToString(), InstrumentationCategory.ButtonClick.ToString(), CurAppType.ToString()));
							Facade.ShowClientIdForm();

							if (officeWindow != null)
							{
								officeWindow.IsProcessing = false;
							}
						}
					}
				}
				else
				{
					// The toggle field is reset to false and both the button and its group are
					// invalidated by id.
					m_toggleClientId = false;
					Invalidate("btnClientId");
					Invalidate("grpClient");
				}
			}
			catch (NullReferenceException ex)
			{
				// All three catch blocks act alike: clear IsProcessing, show the error box, log,
				// and send error instrumentation. The extra log field has the form
				// "wa_ErrorMessage:" + message + "|" + session id + "||", e.g.
				// "wa_ErrorMessage:Timed out|42||" for message "Timed out" and session 42.
				if (officeWindow != null)
				{
					officeWindow.IsProcessing = false;
				}

				MessageBox.Show(CommonFunctions.GetFromResource("ShowClientError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				AddInTrace.WriteException(ex);
				Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShowDialog.ToString(), ex.Message, ex.StackTrace, CurAppType.ToString()));
				Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientIdButton.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
			}
			catch (TimeoutException tex)
			{
				if (officeWindow != null)
				{
					officeWindow.IsProcessing = false;
				}

				MessageBox.Show(CommonFunctions.GetFromResource("ShowClientError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				AddInTrace.WriteException(tex);
				Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShowDialog.ToString(), tex.Message, tex.StackTrace, CurAppType.ToString()));
				Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientIdButton.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + tex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
			}
			catch (Exception ex)
			{
				if (officeWindow != null)
				{
					officeWindow.IsProcessing = false;
				}

				MessageBox.Show(CommonFunctions.GetFromResource("ShowClientError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				AddInTrace.WriteException(ex);
				Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ShowDialog.ToString(), ex.Message, ex.StackTrace, CurAppType.ToString()));
				Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ClientIdButton.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
			}
		}
		#endregion

		#region GetImage
		/// <summary>
		/// This method will get the license image.
		/// </summary>
		/// <param name="ribbonId">Resource Image name</param>
		/// <returns>Image as IPictureDisp</returns>
		public virtual stdole.IPictureDisp GetImage(string ribbonId)
		{
			// The three named ids are stored as icons and go through ToBitmap first; other ids are
			// cast straight to Image.
			try
			{
				System.Drawing.Image t = null;
				stdole.IPictureDisp m_ImageDisp = null;
				if (ribbonId == "knowledge_burst_3_sizes" || ribbonId == "BrowserLarge" || ribbonId == "PinRibbonImage")
				{
					// A missing or non-icon resource makes the as-cast null, so ToBitmap throws
					// NullReferenceException, which is logged below and the method returns null.
					m_ImageDisp = PictureConverter.ImageToPictureDisplay((Resources.ResourceManager.GetObject(ribbonId) as System.Drawing.Icon).ToBitmap());
				}
				else
				{
					t = (Resources.ResourceManager.GetObject(ribbonId) as System.Drawing.Image);
					// A missing resource or one that is not an Image yields null, which is
					// returned as no picture.
					if (t != null)
					{
						m_ImageDisp = PictureConverter.ImageToPictureDisplay(t);
					}
				}
				return m_ImageDisp;
			}
			catch (NullReferenceException ex)
			{
				AddInTrace.WriteException(ex);
			}
			// Reached only after the NullReferenceException has been logged.
			return null;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose the Add-In Ribbon.
		/// </summary>
		public void Dispose()
		{
			// SuppressFinalize stops the finalizer from calling Dispose(false) after cleanup has
			// already run.
			try
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		protected void Dispose(bool disposing)
		{
			try
			{
				// Managed cleanup runs only on the first call from Dispose(); m_disposed makes
				// later calls skip it.
				if (!m_disposed && disposing)
				{
					if (m_helpForm != null)
					{
						m_helpForm.Dispose();
					}

					if (Manager != null)
					{
						// The reference is dropped, not disposed, so any other holder of the
						// Manager instance keeps using it.
						Manager = null;
					}
				}
				// Set on the finalizer path as well, where nothing else is released.
				m_disposed = true;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		~AbstractRibbon()
		{
			// Passing false means the finalizer only sets the flag and never touches the help form
			// or Manager.
			Dispose(false);
		}
		#endregion IDisposable Members

		#region GetPdfImportVisible
		/// <summary>
		/// This method will set the visiblity for PDF import button..
		/// </summary>
		/// <param name="ctrl">Control for which the visiblity is to be set.</param>
		/// <returns>True to enable visiblity, false to disable visiblity.</returns>
		public bool GetPdfImportVisible(Office.IRibbonControl ctrl)
		{
			try
			{
				// Visible only when the control exists, the user has the PDFImport entitlement and
				// the converter is installed; any exception hides the button.
				if (ctrl == null)
				{
					return false;
				}

				if (!Preferences.Current.TelbenoUserEntitlement.PDFImport)
					return false;

				return PDFManager.IsPdfConverterInstalled();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}
		#endregion

		#region GetClientIDVisiblility
		/// <summary>
		/// This method will set the visiblity for Client ID button..
		/// </summary>
		/// <param name="ctrl">Control for which the visiblity is to be set.</param>
		/// <returns>True to enable visiblity, false to disable visiblity.</returns>
		public bool GetClientIDVisiblility(Office.IRibbonControl ctrl)
		{
			try
			{
				if (ctrl == null)
				{
					return false;
				}

				//Show/Display Client Id button in LPA 
				if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LN_TELBENO_FOR_PRACTICE_ADVANCE_MAX))
				{
					if (Preferences.Current.TelbenoUserEntitlement.LPAOnly)
						return false;
					bool displayClientidbutton = false;
					//Check the licence of the user and credential validity, also retrieve client id button visibility value 
					if (Preferences.Current.TelbenoUserEntitlement.Matters && !Preferences.Current.IsClientIdValid)
					{
						displayClientidbutton = ClientIdManager.RetrieveClientIdDisplayFlag();
					}
					return displayClientidbutton;
				}
				else
				{
					// Every other adaptation shows the button exactly when the user has the
					// Matters entitlement.
					return Preferences.Current.TelbenoUserEntitlement.Matters;
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}
		#endregion

		#region GetWordRakeVisibility
		/// <summary>
		/// This method will set the visiblity for GetWordRakeAcceptReject button.
		/// </summary>
		/// <param name="ctrl">Control for which the visiblity is to be set.</param>
		/// <returns>True to enable visiblity, false to disable visiblity.</returns>
		public bool GetWordRakeAcceptRejectVisibility(Office.IRibbonControl ctrl)
		{
			try
			{
				if (ctrl == null)
				{
					return false;
				}
				// No window for the control's context means the accept/reject button stays hidden.
				IOfficeWindow officeWindow = Manager.HaveOfficeWindow(ctrl.Context);
				if (officeWindow != null)
				{
					// The button shows only after the window's IsWordRakeClicked flag has been
					// set.
					if (officeWindow.IsWordRakeClicked)
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			// Reached on a null control, no window, the flag being unset, or a logged exception.
			return false;
		}
		#endregion

		#region GetCaseVisibility
		/// <summary>
		/// This method will set the visiblity for case button.
		/// </summary>
		/// <param name="ctrl">Control for which the visiblity is to be set.</param>
		/// <returns>True to enable visiblity, false to disable visiblity.</returns>
		public bool GetCaseVisibility(Office.IRibbonControl ctrl)
		{
			try
			{
				if (ctrl == null)
				{
					return false;
				}
				// The Cases entitlement alone decides; a failure reading preferences hides the
				// button.
				return Preferences.Current.TelbenoUserEntitlement.Cases;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}
		#endregion

		#region GetBmpVisibility
		/// <summary>
		/// This method will set the visiblity for BMP button.
		/// </summary>
		/// <param name="ctrl">Control for which the visiblity is to be set.</param>
		/// <returns>True to enable visiblity, false to disable visiblity.</returns>
		public bool GetBmpVisibility(Office.IRibbonControl ctrl)
		{
			try
			{
				if (ctrl == null)
				{
					return false;
				}
				// The Bpm entitlement alone decides; a failure reading preferences hides the
				// button.
				return Preferences.Current.TelbenoUserEntitlement.Bpm;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}
		#endregion
	}
}
