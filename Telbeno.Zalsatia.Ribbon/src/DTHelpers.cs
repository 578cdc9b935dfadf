/*
 * Sets up document tools for an Office window once: after checking the user's DocTools entitlement
 * and that the window is not null, it builds a CitrusFeatures object for the document and calls
 * HandleDocumentOpen, then runs VBAMacros.DoStartupInit with the Word application and the shared
 * ZalsatiaAPI instance. The window's IsDocumentToolsInitialized flag is set only after all of
 * these succeed, so a failure is traced and a later call tries again, while an already initialized
 * window is skipped.
 */
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Minerex.ClientFunctionality;
using Telbeno.Zalsatia.Manager;
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace Telbeno.Zalsatia.Ribbon
{
	//load the Document Tools
	public class DTHelpers
	{
		#region public methods
		/// <summary>
		/// Validate and initialize the document tools in client DLL so that DTLoaded get set to true in client shared memory
		/// </summary>
		/// <param name="officeWindow">office window whose document gets the document tools</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void ValidateAndInitializeDocumentTools(IOfficeWindow officeWindow)
		{
			// Users without the entitlement get neither logging nor setup.
			if (!Preferences.Current.TelbenoUserEntitlement.DocTools)
				return;
			
			if (officeWindow != null)
			{
				AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Document name - " + officeWindow.Document.Name);
				if (!officeWindow.IsDocumentToolsInitialized)
				{
					try
					{
						//load the DocumentTools
						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Initializing CitrusFeatures object");
						CitrusFeatures citrusFeature =  new CitrusFeatures(officeWindow.Document);
						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - End Initializing CitrusFeatures object");

						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Calling HandleDocumentOpen on CitrusFeatures object");
						citrusFeature.HandleDocumentOpen(officeWindow.Document);
						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - End Calling HandleDocumentOpen on CitrusFeatures object");

						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Initializing Document Tools");

						IZalsatiaAPI zalsatiaDacotaApi = ZalsatiaAPI.Instance;
						VBAMacros vBaMacros = new VBAMacros(officeWindow.Document.Application, zalsatiaDacotaApi);
						vBaMacros.DoStartupInit();

						// Set last so that an exception in any step above leaves the flag false
						// and allows a retry.
						officeWindow.IsDocumentToolsInitialized = true;
						AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - End Initializing Document Tools");
					
					}
					catch (Exception ex)
					{
						AddInTrace.WriteException(ex);
					}
				}
				else
				{
					AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Document Tools already initialized");
				}
			}
			else
			{
				AddInTrace.WriteInfo("Client.Facade::ValidateAndInitializeDocumentTools - Unable to initialize Document Tools since office window is null.");
			}
		}		
		#endregion
	}
}
