using System;
using System.Collections.Generic;
using Telbeno.Zalsatia.Logger;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// This Class instruments the sign in events of the Preferences.
    /// </summary>
    public static class InstrumentationEventSink
    {
        /// <summary>
        /// The list is returned by reference, so callers add to and clear this one shared instance.
        /// </summary>
        private static List<InstrumentationData> preferencesEvents = new List<InstrumentationData>();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<InstrumentationData> PreferencesEvents
        {
            get
            {
                return preferencesEvents;
            }
        }

        /// <summary>
        /// This propert will indicate the Caller Type. The operations preformed are different for 
        /// Word and Excel.
        /// </summary>
        public static PreferenceCallerType CallerType { get; set; }

        /// <summary>
        /// Method to instrument Preferences Successful Sign In
        /// </summary>
        public static void InstrumentSuccessfulSignIn()
        {
            try
            {
                // The path is formed by plain concatenation, so TelbenoUserFolderPath must end
                // with a separator.
                XDocument doc = XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "CommonClientData.xml");

                XElement firstSignInElement = doc.Root.Element("IsFirstSignIn");
                // A missing element or attribute, or text other than "true"/"false", throws. It is
                // logged below and no event is sent.
                if (Convert.ToBoolean(firstSignInElement.Attribute("Value").Value))
                {
                    //First Sign is true, we are sending Custom event, update the client data file to set IsFirstSignIn to false
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SuccessfulSignIn.ToString(), InstrumentationCategory.Custom.ToString(),
                        CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || CallerType.ToString().Equals(OfficeAppType.EXCEL.ToString()) ? CallerType.ToString() : OfficeAppType.WORD.ToString()));

                    // The flag is cleared only after the Custom event is logged. If logging
                    // throws, the flag stays true and the next sign-in sends Custom again. Any
                    // caller type other than WORD or EXCEL is reported as WORD.
                    firstSignInElement.Attribute("Value").Value = "false";
                    doc.Save(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "CommonClientData.xml");
                }
                else
                {
                    //First Sign is false, send Auto event 
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SuccessfulSignIn.ToString(), InstrumentationCategory.Auto.ToString(),
                        CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || CallerType.ToString().Equals(OfficeAppType.EXCEL.ToString()) ? CallerType.ToString() : OfficeAppType.WORD.ToString()));
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
