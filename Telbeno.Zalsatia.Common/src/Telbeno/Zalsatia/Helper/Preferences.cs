using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.CommunicationModel;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The user's preferences: the user XML (UserPreferences.xml in the user folder, as last
    /// saved) over the defaults (the "preferences" element of the configuration file, or the
    /// default XML the service sent), plus the signed-in user's session and entitlement. The
    /// entitlement is "not entitled" until sign-in sets it.
    /// </summary>
    public class Preferences
    {
        public const string UserPreferencesFileName = "UserPreferences.xml";

        private static readonly object SyncRoot = new object();
        private static Preferences current;

        private UserEntitlement userEntitlement = new UserEntitlement();

        public static Preferences Current
        {
            get
            {
                // The lock makes the lazy creation happen once across threads. Later reads and
                // writes of the instance are not guarded.
                lock (SyncRoot)
                {
                    // The first access reads the configuration and the user file, so
                    // TelbenoConfiguration must be ready before it.
                    return current ?? (current = new Preferences());
                }
            }
        }

        public event EventHandler OnUserIDChanged;
        public event Action<UserPreferenceDataResponse> OnPreferenceUpdated;
        public event Action<UserPreferenceDataResponse> OnPreferenceUpdatedSavetoDB;
        public event Action<UserEntitlement> OnEntitlementUpdated;

        private Preferences()
        {
            ConfigDocument = TelbenoConfiguration.TelbenoConfigurationInstance.ConfigDocument;
            XElement configPreferences = ConfigDocument.Root == null ? null : ConfigDocument.Root.Element("preferences");
            // A copy, so later changes to the defaults never alter ConfigDocument.
            DefaultPreferencesElement = configPreferences == null ? new XElement("preferences") : new XElement(configPreferences);
            // A copy again, so user edits do not change the defaults. A missing file or malformed
            // XML gives the defaults.
            UserPreferencesElement = Load() ?? new XElement(DefaultPreferencesElement);
            // No userid attribute gives "None", the same id used for a signed-out user.
            CurrentTelbenoUserId = (string)UserPreferencesElement.Attribute("userid") ?? "None";
            LNSessionId = string.Empty;
        }

        /// <summary>The configuration file (citation formats, default preferences).</summary>
        public XDocument ConfigDocument { get; private set; }

        public XElement UserPreferencesElement { get; set; }

        public XElement DefaultPreferencesElement { get; private set; }

        /// <summary>
        /// These three give null when the section is missing; callers must check.
        /// </summary>
        public XElement CitationFormatElement { get { return UserPreferencesElement.Element("citationformat"); } }
        public XElement LinkToCitesElement { get { return UserPreferencesElement.Element("linktocites"); } }
        public XElement GetCitedDocsElement { get { return UserPreferencesElement.Element("getciteddocs"); } }
        public XElement DefaultLinkToCites { get { return DefaultPreferencesElement.Element("linktocites"); } }
        public XElement DefaultGetCitedDocs { get { return DefaultPreferencesElement.Element("getciteddocs"); } }
        public XElement CaseName { get { return Section("citationformat", "casename"); } }
        public bool TableOfContents { get { return Flag("tableofcontents"); } }
        public string TableOfAuthoritiesPreferenceXml
        {
            // Takes the user's section, then the default's, as whole XML. It gives an empty string
            // when neither has one.
            get { XElement toa = UserPreferencesElement.Element("tableofauthorities") ?? DefaultPreferencesElement.Element("tableofauthorities"); return toa == null ? string.Empty : toa.ToString(); }
        }

        /// <summary>The user's entitlement; nothing is entitled until sign-in sets it.</summary>
        public UserEntitlement TelbenoUserEntitlement { get { return userEntitlement; } }

        /// <summary>The ribbon layout the entitlement gives.</summary>
        public RibbonEntitlement TelbenoRibbonEntitlement { get { return new RibbonEntitlement(userEntitlement); } }

        public string LNSessionId { get; set; }
        public string CurrentTelbenoUserId { get; private set; }
        public string LNA2TokenInBrowser { get; set; }
        public string CategoryName { get; set; }
        public string ResultsName { get; set; }
        public string LsaFappUrl { get; set; }
        public string PracticeAdviceModules { get { return Value("practiceadvice", "modules"); } }
        public string LpaFormsModules { get { return Value("forms", "modules"); } }
        public bool IsClientIdReturnValueSet { get; set; }
        public bool ClientIdReturnValue { get; set; }
        public bool IsClientIdValid { get; set; }
        public bool HasSignedOutHappened { get; set; }

        public double SignInDialogHeight { get { return Number("signindialog", "height"); } }
        public double SignInDialogWidth { get { return Number("signindialog", "width"); } }

        /// <summary>The version alert shows until the user suppressed it ("suppressalertversion").</summary>
        public bool ShowVersionAlert { get { return !Flag("suppressalertversion", UserPreferencesElement); } }
        /// <summary>
        /// A missing value reads as "True". The setter creates the element if needed and saves the
        /// file.
        /// </summary>
        public string ShowNotificationMessageBox { get { return Value("shownotificationmessagebox") ?? bool.TrueString; } set { Ensure("shownotificationmessagebox").SetAttributeValue("value", value); Save(); } }
        public bool GetSuppressRemoveMetadataReminder { get { return GetPreferencePropertyFlg("suppressRemoveMetadataReminder", UserPreferencesElement, null); } }

        public CitationFormat DefaultCitationFormat
        {
            get
            {
                XElement format = Section("citationformat", "defaultformat");
                return format == null ? null : new CitationFormat((string)format.Attribute("value"), (string)format.Attribute("title"));
            }
        }

        public Jurisdiction DefaultJurisdiction
        {
            get { XElement jurisdiction = Section("search", "jurisdiction"); return jurisdiction == null ? null : new Jurisdiction(jurisdiction); }
        }

        public SearchTabPreference SearchTab
        {
            get
            {
                XElement tab = Section("search", "searchtab");
                return tab == null ? null : new SearchTabPreference { ContentType = (string)tab.Attribute("contenttype"), HighLevelContentType = (string)tab.Attribute("highlevelcontenttype") };
            }
        }

        /// <summary>The background features the user chose ("selected" true), or all when none is chosen.</summary>
        public IEnumerable<XElement> BackgroundFeatures { get { return Features("backgroundfeatures"); } }
        public IEnumerable<XElement> EntityBackgroundFeatures { get { return Features("entitybackgroundfeatures"); } }

        /// <summary>
        /// This setter does not save. The change reaches the file only with a later Save, and
        /// ResetPreferences drops it.
        /// </summary>
        public bool ExcludeCitesinDocHeading { get { return Flag("excludecitesindocheading"); } set { SetFlag("excludecitesindocheading", value); } }
        public bool ExcludeCitationsInDocHeading { get { return Flag("excludecitationsindocheading"); } }
        public bool IncludeHyperlinkinGCD { get { return GetPreferencePropertyFlg("includehyperlinkingcd", GetCitedDocsElement, "getciteddocs"); } }
        public bool DoNotShowSignalsGCD { get { return GetPreferencePropertyFlg("donotshowsignalsgcd", GetCitedDocsElement, "getciteddocs"); } }
        public bool OnlyShowNegativeSignalsGCD { get { return GetPreferencePropertyFlg("onlyshownegativesignalsgcd", GetCitedDocsElement, "getciteddocs"); } }
        public bool SeparateParentheticalCiteinGCD { get { return GetPreferencePropertyFlg("separateparentheticalciteinGCD", GetCitedDocsElement, "getciteddocs"); } }
        public bool IncludeSignalParentheicalInGCD { get { return GetPreferencePropertyFlg("includesignalparentheicalingcd", GetCitedDocsElement, "getciteddocs"); } }
        public bool SeparateParentheticalCiteinLinkToCite { get { return GetPreferencePropertyFlg("separateparentheticalciteinlinktocite", LinkToCitesElement, "linktocites"); } }
        public bool IncludeSignalParentheicalInLinkToCites { get { return GetPreferencePropertyFlg("includesignalparentheicalinlinktocites", LinkToCitesElement, "linktocites"); } }
        public bool CreateLtcHyperlinksInToa { get { return GetPreferencePropertyFlg("createltchyperlinksintoa", LinkToCitesElement, "linktocites"); } }
        public bool CreateLinksonCaseCitations { get { return GetPreferencePropertyFlg("createlinksoncasecites", LinkToCitesElement, "linktocites"); } }
        public bool DoNotHyperlinkCitationsWithoutFullDoc { get { return GetPreferencePropertyFlg("donotlinkcitewithoutfulldoc", LinkToCitesElement, "linktocites"); } }
        public bool SeparateParentheticalCiteinAnalysis { get { return Flag("separateparentheticalciteinanalysis"); } }
        public XElement UseIdInShortFormCitation { get { return Section("citationformat", "useIdInShortFormatCitation"); } }
        public XElement MakePartyNameBold { get { return Section("citationformat", "PartyNameInBold"); } }
        public bool DoNotSuggestSpacinginBBReporter { get { return GetPreferencePropertyFlg("donotsuggestspacinginbbreporter", CitationFormatElement, "citationformat"); } }
        public bool IsCcfShepSignal { get { return Flag("isccfshepsignal"); } }
        public bool CCFShepSignalFlag { get { return Flag("ccfshepsignalflag"); } }
        public bool ExcludeCiteinQuoteFlag { get { return Flag("excludeciteinquote"); } }
        public bool AcceptQuoteWithEllipsis { get { return Flag("acceptquotewithellipsis"); } }
        public bool CaseCitationsVisible { get { return Flag("casecitationsvisible"); } }
        public bool Precedentvisible { get { return Flag("precedentvisible"); } }
        public bool Organizationvisible { get { return Flag("organizationvisible"); } }
        public bool LegislationtitlesVisible { get { return Flag("legislationtitlesvisible"); } }
        public bool LegalTermsvisible { get { return Flag("legaltermsvisible"); } }
        public bool LawFirmVisible { get { return Flag("lawfirmvisible"); } }
        public bool Judgesvisible { get { return Flag("judgesvisible"); } }
        public bool FormsVisible { get { return Flag("formsvisible"); } }
        public bool DefinedTermsvisible { get { return Flag("definedtermsvisible"); } }
        public bool Companiesvisible { get { return Flag("companiesvisible"); } }
        public bool Clausesvisible { get { return Flag("clausesvisible"); } }
        public bool AttorneyVisible { get { return Flag("attorneyvisible"); } }

        /// <summary>
        /// The "value" of the child <paramref name="name"/> of <paramref name="element"/> as a
        /// flag; when the element or the child is missing, the default preferences' (section
        /// <paramref name="parentName"/>) answer. Missing everywhere: false.
        /// </summary>
        public bool GetPreferencePropertyFlg(string name, XElement element, string parentName)
        {
            // Names match regardless of case. The defaults are consulted only when the child is
            // missing. A present but unparseable value such as "yes" gives false, not the default.
            XElement item = FindChild(element, name);
            if (item == null)
            {
                // A null or empty parentName looks at the top level of the defaults.
                XElement defaults = string.IsNullOrEmpty(parentName) ? DefaultPreferencesElement : DefaultPreferencesElement.Element(parentName);
                item = FindChild(defaults, name);
            }
            bool result;
            // A "value" attribute wins over the element text. Only "true" in any case gives true.
            return item != null && bool.TryParse((string)item.Attribute("value") ?? item.Value, out result) && result;
        }

        /// <summary>
        /// Takes the preferences the service returned: the user XML (and the defaults when sent),
        /// keeps them in the user folder; notifies OnPreferenceUpdated when <paramref name="notify"/>,
        /// OnPreferenceUpdatedSavetoDB when <paramref name="saveToDb"/>.
        /// </summary>
        public void SavePreferences(UserPreferenceDataResponse response, bool notify, bool saveToDb)
        {
            if (response == null)
            {
                return;
            }
            // Empty or whitespace XML keeps the current element. Malformed XML throws out of here;
            // if the defaults parsed first, they stay replaced and nothing is saved.
            if (!string.IsNullOrWhiteSpace(response.DefaultPreferenceXml))
            {
                DefaultPreferencesElement = XElement.Parse(response.DefaultPreferenceXml);
            }
            if (!string.IsNullOrWhiteSpace(response.UserPreferenceXml))
            {
                XElement user = XElement.Parse(response.UserPreferenceXml);
                // The service's XML does not decide the user id; the current one is stamped on.
                user.SetAttributeValue("userid", CurrentTelbenoUserId);
                UserPreferencesElement = user;
            }
            // The file is written even when neither XML came.
            Save();
            if (notify && OnPreferenceUpdated != null)
            {
                OnPreferenceUpdated(response);
            }
            if (saveToDb && OnPreferenceUpdatedSavetoDB != null)
            {
                OnPreferenceUpdatedSavetoDB(response);
            }
        }

        /// <summary>Reloads the user preferences as last saved (the defaults when none are saved), dropping unsaved changes; the user id stays.</summary>
        public void ResetPreferences()
        {
            // Re-reads the file, so unsaved changes such as those made through SetFlag are lost.
            UserPreferencesElement = Load() ?? new XElement(DefaultPreferencesElement);
            // The file or the defaults may carry another userid, or none.
            UserPreferencesElement.SetAttributeValue("userid", CurrentTelbenoUserId);
        }

        /// <summary>Records the signed-in user ("None" when signed out); OnUserIDChanged when it changes.</summary>
        public void SaveCurrentTelbenoUserId(string userId)
        {
            // The comparison is ordinal, so a change of case counts as a new user. The file is
            // saved even when the id is the same.
            bool changed = !string.Equals(CurrentTelbenoUserId, userId, StringComparison.Ordinal);
            CurrentTelbenoUserId = userId;
            UserPreferencesElement.SetAttributeValue("userid", userId);
            Save();
            if (changed)
            {
                UpdateUserID();
            }
        }

        /// <summary>Tells the listeners the user changed.</summary>
        public void UpdateUserID()
        {
            if (OnUserIDChanged != null)
            {
                OnUserIDChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Sets the signed-in user's entitlement and tells the listeners.</summary>
        public void UpdateEntitlement(UserEntitlement entitlement)
        {
            // Null resets to a new, not-entitled UserEntitlement instead of keeping the old one.
            userEntitlement = entitlement ?? new UserEntitlement();
            if (OnEntitlementUpdated != null)
            {
                OnEntitlementUpdated(userEntitlement);
            }
        }

        /// <summary>Keeps whether the firm's LSA app is on, with its URL.</summary>
        public void SaveLsaFappDetails(bool enabled)
        {
            XElement lsa = Ensure("lsafapp");
            // The bool is written through LINQ to XML as "true" or "false".
            lsa.SetAttributeValue("value", enabled);
            // The URL is kept only while the app is on.
            lsa.SetAttributeValue("url", enabled ? LsaFappUrl : string.Empty);
            Save();
        }

        public void SaveSignInDialogSize(string height, string width)
        {
            XElement dialog = Ensure("signindialog");
            dialog.SetAttributeValue("height", height);
            dialog.SetAttributeValue("width", width);
            Save();
        }

        private XElement Load()
        {
            // The folder path is joined without a separator, so it must end with one.
            string path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + UserPreferencesFileName;
            try
            {
                // Only malformed XML is absorbed; an I/O error while reading passes to the caller.
                return File.Exists(path) ? XElement.Load(path) : null;
            }
            catch (XmlException ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath);
                // I/O and access errors are logged and swallowed. The caller is not told the file
                // was not written.
                UserPreferencesElement.Save(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + UserPreferencesFileName);
            }
            catch (IOException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private static XElement FindChild(XElement element, string name)
        {
            // Returns the first child whose local name matches regardless of case. A null element
            // gives null.
            return element == null ? null : element.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        private XElement Section(string section, string name)
        {
            // A user section that lacks the item falls back to the default item, not to nothing.
            return FindChild(FindChild(UserPreferencesElement, section), name) ?? FindChild(FindChild(DefaultPreferencesElement, section), name);
        }

        private bool Flag(string name)
        {
            return GetPreferencePropertyFlg(name, UserPreferencesElement, null);
        }

        private bool Flag(string name, XElement element)
        {
            XElement item = FindChild(element, name);
            bool result;
            return item != null && bool.TryParse((string)item.Attribute("value") ?? item.Value, out result) && result;
        }

        private void SetFlag(string name, bool value)
        {
            Ensure(name).SetAttributeValue("value", value);
        }

        private string Value(string name, string attribute = "value")
        {
            // Looks only at direct children of the root, the user's first and then the default's.
            XElement item = FindChild(UserPreferencesElement, name) ?? FindChild(DefaultPreferencesElement, name);
            return item == null ? null : (string)item.Attribute(attribute);
        }

        private double Number(string name, string attribute)
        {
            double result;
            // Uses the invariant culture, so "412.5" reads the same under any locale. Missing or
            // unparseable gives 0.
            return double.TryParse(Value(name, attribute), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private IEnumerable<XElement> Features(string name)
        {
            XElement features = FindChild(UserPreferencesElement, name) ?? FindChild(DefaultPreferencesElement, name);
            if (features == null)
            {
                return Enumerable.Empty<XElement>();
            }
            // Matches selected="true" in any case. For example 3 features with 1 selected give
            // that one; with none selected all 3 come back.
            List<XElement> selected = features.Elements().Where(e => string.Equals((string)e.Attribute("selected"), "true", StringComparison.OrdinalIgnoreCase)).ToList();
            return selected.Count > 0 ? selected : features.Elements().ToList();
        }

        private XElement Ensure(string name)
        {
            XElement item = FindChild(UserPreferencesElement, name);
            if (item == null)
            {
                // Appended at the end of the user root; this step does not save it.
                item = new XElement(name);
                UserPreferencesElement.Add(item);
            }
            return item;
        }
    }

    /// <summary>The search tab the search pane opens on.</summary>
    public class SearchTabPreference
    {
        public string ContentType { get; set; }
        public string HighLevelContentType { get; set; }
    }

    /// <summary>Which ribbon the user's entitlement gives (exactly one is true for an entitled user).</summary>
    public class RibbonEntitlement
    {
        private readonly UserEntitlement entitlement;

        public RibbonEntitlement(UserEntitlement entitlement)
        {
            // Null gives a not-entitled user, for whom every property below is false.
            this.entitlement = entitlement ?? new UserEntitlement();
        }

        /// <summary>
        /// "Law School" anywhere in the entitlement text, in any case, makes a law school user.
        /// </summary>
        private bool LawSchoolUser { get { return !string.IsNullOrEmpty(entitlement.Entitlement) && entitlement.Entitlement.IndexOf("Law School", StringComparison.OrdinalIgnoreCase) >= 0; } }

        public bool LitigationOnly { get { return !LawSchoolUser && entitlement.Litigation && !entitlement.Transactional && !entitlement.DocTools; } }
        public bool LitigationAndDocTools { get { return !LawSchoolUser && entitlement.Litigation && !entitlement.Transactional && entitlement.DocTools; } }
        /// <summary>
        /// TransactionalOnly ignores DocTools. A user with neither Litigation nor Transactional
        /// gets none of the five non-law-school ribbons.
        /// </summary>
        public bool TransactionalOnly { get { return !LawSchoolUser && !entitlement.Litigation && entitlement.Transactional; } }
        public bool LitigationAndTransactional { get { return !LawSchoolUser && entitlement.Litigation && entitlement.Transactional && !entitlement.DocTools; } }
        public bool LitigationTransactionalAndDocTools { get { return !LawSchoolUser && entitlement.Litigation && entitlement.Transactional && entitlement.DocTools; } }
        public bool LawSchool { get { return LawSchoolUser && entitlement.PinEvents && !entitlement.DocTools; } }
        /// <summary>
        /// For law school users, DocTools wins over PinEvents. PinEvents without DocTools gives
        /// LawSchool, and neither gives LawSchoolWithoutPins.
        /// </summary>
        public bool LawSchoolAndDocTools { get { return LawSchoolUser && entitlement.DocTools; } }
        public bool LawSchoolWithoutPins { get { return LawSchoolUser && !entitlement.PinEvents && !entitlement.DocTools; } }
    }
}
