/*
 * Backs a governing-law preferences page. In the LN_US adaptation, the constructor calls
 * GetMergedJurisdiction to overlay the user's saved jurisdiction choices onto the office
 * configuration's "jurisdictions" tree. It keeps emptied copies of the Federal, ByCourt, ByCircuit
 * and "All States" header nodes, and spreads each group's entries across three checkbox
 * DataTables. On save, SaveSettings calls SetSelectedCourt, which reads the checked rows, fills
 * those emptied header copies, and writes the result into the user preferences as a new
 * "jurisdictions" element. Outside LN_US, only DefaultJurisdiction is kept and written back.
 * Exceptions on the load and save paths are logged through AddInTrace and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;
using System.Data;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// Data model to populate Governing law Preferences
    /// </summary>
    public class JurisdictionViewModel : WorkSpaceViewModel
    {
        #region constructor
        /// <summary>
        /// Backing field for DefaultJurisdiction. The constructor writes it directly from
        /// Preferences.Current, so that assignment skips the setter's instrumentation call.
        /// </summary>
        XElement m_defaultJurisdiction;
        /// <summary>
        /// Default Jurisdiction to reset the lecis setting
        /// </summary>
        public XElement DefaultJurisdiction
        {
            get { return m_defaultJurisdiction; }
            set
            {
                // Logs an instrumentation event before storing the value. The caller type name is
                // passed through when it is Word or Outlook, and any other caller type is reported
                // as Word.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.MSOPreferences.ToString(), InstrumentationCategory.Function.ToString(), (InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.Word.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.Outlook.ToString())) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.Word.ToString()));
                m_defaultJurisdiction = value;
            }
        }
        XElement m_defaultJurisdictionList;

        public XElement DefaultJurisdictionList
        {
            get { return m_defaultJurisdictionList; }
            set { m_defaultJurisdictionList = value; }
        }

        /// <summary>
        /// Federal by Court Element
        /// </summary>
        public IEnumerable<XElement> FederalByCourts { get; set; }

        /// <summary>
        /// Federal Circuit Element
        /// </summary>
        public IEnumerable<XElement> FederalByCircuits { get; set; }

        /// <summary>
        /// State court Element
        /// </summary>
        public IEnumerable<XElement> StateCourts { get; set; }

        /// <summary>
        /// Federal Element
        /// </summary>
        public XElement FederalElement { get; set; }

        /// <summary>
        /// By Court Element
        /// </summary>
        public XElement ByCourtElement { get; set; }

        /// <summary>
        /// By circuit element
        /// </summary>
        public XElement ByCircuitElement { get; set; }

        /// <summary>
        /// State Element
        /// </summary>
        public XElement StateElement { get; set; }

        /// <summary>
        /// State Courts DataTable
        /// </summary>
        public DataTable TblStateCourts1 { get; set; }
        /// <summary>
        /// TblStateCourts1 to 3 hold the state list split into three display columns. Each table
        /// has the name at index 0 and the selection flag at index 1, and the SelectAll methods and
        /// SetSelectedCourt address these by position.
        /// </summary>
        public DataTable TblStateCourts2 { get; set; }
        public DataTable TblStateCourts3 { get; set; }

        /// <summary>
        /// Federal By Courts
        /// </summary>
        public DataTable TblFedByCourts1 { get; set; }
        /// <summary>
        /// Same three-way split for the federal ByCourt list. A row's index-0 text must equal a
        /// config node's title exactly for SetSelectedCourt to find that node on save.
        /// </summary>
        public DataTable TblFedByCourts2 { get; set; }
        public DataTable TblFedByCourts3 { get; set; }

        /// <summary>
        /// Federal By Circuit
        /// </summary>
        public DataTable TblFedByCircuits1 { get; set; }
        /// <summary>
        /// Same three-way split for the federal ByCircuit list, filled by
        /// PopulateFederalCircuitData from FederalByCircuits.
        /// </summary>
        public DataTable TblFedByCircuits2 { get; set; }
        public DataTable TblFedByCircuits3 { get; set; }

        /// <summary>
        /// Displaying Headers
        /// </summary>
        public DataTable DataTable { get; set; }

        /// <summary>
        /// get default governing law
        /// </summary>
        private string _selectedJurisdiction;

        /// <summary>
        /// get or set Default governing law
        /// </summary>
        public string SelectedJurisdiction
        {
            get { return _selectedJurisdiction; }
            set
            {
                _selectedJurisdiction = value;
                // Raises the change notification on every assignment, including when the new value
                // equals the old one.
                OnPropertyChanged("SelectedJurisdiction");
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mergedConfigElement"></param>
        public JurisdictionViewModel(XElement mergedConfigElement)
        {
            try
            {
                // Must be set before anything else, because GetMergedJurisdiction and
                // SetSelectedCourt both read the "jurisdictions" child of OfficeConfigElement.
                OfficeConfigElement = mergedConfigElement;
                m_defaultJurisdiction = Telbeno.Zalsatia.Helper.Preferences.Current.DefaultJurisdiction.JurisdictionElement;
                // Only the LN_US adaptation builds the trees and tables. For any other adaptation
                // the constructor ends after storing the default jurisdiction, and every table
                // property stays null.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LN_US))
                {
                    // The merged tree is the config's own "jurisdictions" element with the user's
                    // selected flags written into it, so OfficeConfigElement carries those flags
                    // from here on.
                    XElement mergedjurisdiction = GetMergedJurisdiction();
                    var federalElementXelement = mergedjurisdiction.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "Federal").FirstOrDefault();
                    // The XElement copy constructor makes a deep copy. The copy keeps the Federal
                    // header's attributes, and its children are removed below, leaving a shell
                    // that SetSelectedCourt later fills with the chosen courts and circuits.
                    FederalElement = new XElement(federalElementXelement);
                    var courtElementXelement = federalElementXelement.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCourt").FirstOrDefault();
                    ByCourtElement = new XElement(courtElementXelement);
                    // FederalByCourts is a deferred query over the children of the original merged
                    // ByCourt node, not the copy. Clearing the copy therefore does not empty the
                    // list the tables are built from, and each Count or ElementAt walks those
                    // children again.
                    FederalByCourts = courtElementXelement.Elements(XName.Get("jurisdiction"));
                    var circuitElementXelement = federalElementXelement.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCircuit").FirstOrDefault();
                    ByCircuitElement = new XElement(circuitElementXelement);
                    FederalByCircuits = circuitElementXelement.Elements(XName.Get("jurisdiction"));
                    // "All States" is looked up among the top-level jurisdiction elements, as a
                    // sibling of Federal rather than inside it.
                    var stateElementXelement = mergedjurisdiction.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All States").FirstOrDefault();
                    StateElement = new XElement(stateElementXelement);
                    StateCourts = stateElementXelement.Elements(XName.Get("jurisdiction"));
                    //Remove All nodes

                    if (FederalElement != null)
                        FederalElement.RemoveNodes();
                    // RemoveNodes clears child elements but keeps attributes such as HeaderName
                    // and title, so each shell still identifies its group when it is saved.
                    if (ByCourtElement != null)
                        ByCourtElement.RemoveNodes();
                    if (ByCircuitElement != null)
                        ByCircuitElement.RemoveNodes();
                    if (StateElement != null)
                        StateElement.RemoveNodes();

                    // Each Populate call first creates its own three tables and then fills them.
                    // The three groups share no state, so their order here does not matter.
                    PopulateFederalCourtData();
                    PopulateFederalCircuitData();
                    PopulateStateCourtData();
                }

            }
            catch (Exception ex)
            {
                // A failure anywhere above is logged and swallowed, so the view model can exist
                // with some or all of its tables still null.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the config's "jurisdictions" element after copying the user's selected flags
        /// onto it, or null on an exception. A user "All" node with selected true overrides
        /// everything and returns at once; otherwise the Federal part and the "All States" part are
        /// merged independently. Only selected attributes are changed, and config entries that the
        /// user file does not mention keep whatever selected value the config already had.
        /// </summary>
        private XElement GetMergedJurisdiction()
        {
            XElement tempJurisdictionEle = null;
            try
            {
                // When there are no saved user preferences, this is null, no merge takes place,
                // and the config element is returned unchanged.
                XElement temppreferences = Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement;

                IEnumerable<XElement> tempJurisdictionNodeList = null;

                XElement userJurisdictionEle = null;
                if (temppreferences != null)
                {
                    userJurisdictionEle = temppreferences.Element(XName.Get("jurisdictions"));
                }

                // This is a reference into OfficeConfigElement, not a copy, so every
                // SetAttributeValue below edits the config tree itself.
                tempJurisdictionEle = OfficeConfigElement.Element(XName.Get("jurisdictions"));
                if (tempJurisdictionEle != null)
                {
                   // Descendants covers every level, so headers and leaf courts alike are included
                   // in the list marked by the "All" branch.
                   tempJurisdictionNodeList= tempJurisdictionEle.Descendants(); 
                }

                if (userJurisdictionEle != null)
                {
                    /*fetch the All Jusrisdiction from the preferences.xml if it is vailable fill in tempJurisdictionEle*/
                    var allXNodes = userJurisdictionEle.Descendants().Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All");
                    // check for the all Jurisdiction preferences has been set and if so copy this data in tempJurisdictionEle
                    if (allXNodes != null && allXNodes.FirstOrDefault() != null && allXNodes.FirstOrDefault().Attribute("selected").Value.ToBool())
                    {
                        // The user's raw attribute text is copied as is, so every config
                        // descendant receives exactly the same string.
                        string isAllSelected = allXNodes.FirstOrDefault().Attribute("selected").Value;

                        if ( tempJurisdictionNodeList!= null)
                        {
                            foreach (var jurisdicElement in tempJurisdictionNodeList)
                            {
                                jurisdicElement.SetAttributeValue("selected", isAllSelected);
                            }
                        }
                        // Returning here skips the state merge below, which would add nothing
                        // because every descendant, state entries included, has just been marked.
                        return tempJurisdictionEle;
                    }
                    else
                    {
                        /*fetch the federal Jusrisdiction from the preferences.xml if it is vailable fill in tempJurisdictionEle*/
                        var userFederalXnodes = userJurisdictionEle.Descendants().Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "Federal");


                        if (userFederalXnodes != null && userFederalXnodes.FirstOrDefault() != null && tempJurisdictionEle != null)
                        {
                            // Single requires exactly one top-level Federal entry in the config.
                            // Zero or several matches throw, and the catch turns that into a null
                            // result.
                            XElement tempFederalNode = tempJurisdictionEle.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "Federal").Single();
                            // A selected Federal header means every federal entry is chosen, with
                            // Tribal following its own flag. Example: a user Federal node with
                            // selected="true" and tribal="false" marks every ByCourt and ByCircuit
                            // child "true", except one titled "tribal" in any letter case, which
                            // gets false.
                            if (userFederalXnodes.FirstOrDefault().Attribute("selected") != null && userFederalXnodes.FirstOrDefault().Attribute("selected").Value.ToBool())
                            {
                                bool isTribalselected = false;
                                if (userFederalXnodes.FirstOrDefault().Attribute("tribal") != null && userFederalXnodes.FirstOrDefault().Attribute("tribal").Value.ToBool())
                                {
                                    isTribalselected = true;
                                }
                                string isFederalSelected = userFederalXnodes.FirstOrDefault().Attribute("selected").Value;
                                // Only Federal children that themselves have child elements, such
                                // as the ByCourt and ByCircuit groups, are walked. Leaf entries
                                // sitting directly under Federal keep their value.
                                foreach (var jurisdicElement in tempFederalNode.Elements(XName.Get("jurisdiction")))
                                {
                                    if (jurisdicElement.HasElements)
                                    {
                                        foreach (XElement tempsubElement in jurisdicElement.Elements(XName.Get("jurisdiction")))
                                        {
                                            if (tempsubElement.Attribute(XName.Get("title")) != null && tempsubElement.Attribute(XName.Get("title")).Value.ToLower().Equals("tribal"))
                                            {
                                                // SetAttributeValue with a bool writes its XML text
                                                // form, "true" or "false".
                                                tempsubElement.SetAttributeValue("selected", isTribalselected);
                                            }
                                            else
                                            {
                                                tempsubElement.SetAttributeValue("selected", isFederalSelected);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // Without a selected Federal header, the user's ByCourt and
                                // ByCircuit lists are merged entry by entry, each matched to a
                                // config entry by title ignoring case.
                                var userCourtXnodes = userFederalXnodes.FirstOrDefault().Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCourt");
                                if (userCourtXnodes != null && userCourtXnodes.FirstOrDefault() != null)
                                {
                                    XElement tempCourtNode = tempFederalNode.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCourt").Single();
                                    // For each user court, every config court is scanned. A user
                                    // entry with no selected attribute or no matching title
                                    // changes nothing.
                                    foreach (var jurisdicElement in userCourtXnodes.Elements(XName.Get("jurisdiction")))
                                    {
                                        foreach (XElement tempsubElement in tempCourtNode.Elements(XName.Get("jurisdiction")))
                                        {
                                            // Both title attributes are read without a null check,
                                            // so every entry in these lists needs a title. A
                                            // missing one throws and ends the merge through the
                                            // catch below.
                                            if (tempsubElement.Attribute(XName.Get("title")).Value.Equals(jurisdicElement.Attribute(XName.Get("title")).Value, StringComparison.OrdinalIgnoreCase) && jurisdicElement.Attribute("selected") != null)
                                            {
                                                string isCourtSelected = jurisdicElement.Attribute("selected").Value;
                                                tempsubElement.SetAttributeValue("selected", isCourtSelected);
                                            }
                                        }
                                    }
                                }
                                // Circuits are merged the same way as courts and independently of
                                // them, so a user file may carry either group, both, or neither.
                                var userCircuitXnodes = userFederalXnodes.FirstOrDefault().Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCircuit");
                                if (userCircuitXnodes != null && userCircuitXnodes.FirstOrDefault() != null)
                                {
                                    XElement tempCircuitNode = tempFederalNode.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCircuit").Single();
                                    foreach (var jurisdicElement in userCircuitXnodes.Elements(XName.Get("jurisdiction")))
                                    {
                                        foreach (XElement tempsubElement in tempCircuitNode.Elements(XName.Get("jurisdiction")))
                                        {
                                            if (tempsubElement.Attribute(XName.Get("title")).Value.Equals(jurisdicElement.Attribute(XName.Get("title")).Value, StringComparison.OrdinalIgnoreCase) && jurisdicElement.Attribute("selected") != null)
                                            {
                                                string isCircuitSelected = jurisdicElement.Attribute("selected").Value;
                                                tempsubElement.SetAttributeValue("selected", isCircuitSelected);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    /*fetch the Statej Jusrisdiction from the preferences.xml if it is vailable fill in tempJurisdictionEle*/
                    var userStatesXnodes = userJurisdictionEle.Descendants().Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All States");
                    // States are merged after Federal, whichever Federal branch ran. A selected
                    // "All States" header marks every config state; otherwise states are copied by
                    // title, as for courts.
                    if (userStatesXnodes != null &&userStatesXnodes.FirstOrDefault()!=null && tempJurisdictionEle!=null)
                    {
                        XElement tempStatesNode = tempJurisdictionEle.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All States").Single();
                        if (userStatesXnodes.FirstOrDefault().Attribute("selected") != null && userStatesXnodes.FirstOrDefault().Attribute("selected").Value.ToBool())
                        {
                            string isurisdictionSelected = userStatesXnodes.FirstOrDefault().Attribute("selected").Value;
                            foreach (var jurisdicElement in tempStatesNode.Elements(XName.Get("jurisdiction")))
                            {
                                jurisdicElement.SetAttributeValue("selected", isurisdictionSelected);
                            }
                        }
                        else
                        {
                            // Elements on the query reads the children of every matching user "All
                            // States" node, not only the first one.
                            foreach (var jurisdicElement in userStatesXnodes.Elements(XName.Get("jurisdiction")))
                            {
                                foreach (XElement tempsubElement in tempStatesNode.Elements(XName.Get("jurisdiction")))
                                {
                                    if (tempsubElement.Attribute(XName.Get("title")).Value.Equals(jurisdicElement.Attribute(XName.Get("title")).Value, StringComparison.OrdinalIgnoreCase) && jurisdicElement.Attribute("selected") != null)
                                    {
                                        string isStateCourtSelected = jurisdicElement.Attribute("selected").Value;
                                        tempsubElement.SetAttributeValue("selected", isStateCourtSelected);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On any exception the caller gets null, though selected attributes already
                // written to the config tree stay written.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                return null;
            }
            // Reached when there are no user preferences or after both merges. It is null only
            // when the config has no "jurisdictions" child.
            return tempJurisdictionEle;
        }

        /// <summary>
        /// Turns the checkbox tables into the "jurisdictions" element that gets saved. A full group
        /// collapses into its header with selected="true". Only if every group is full does the
        /// result reduce to the config's "All" node. On an exception it returns null.
        /// </summary>
        private XElement SetSelectedCourt()
        {
            XElement tempJurisdictionEle = null;
            try
            {
                List<string> federalCourts = new List<string>();
                List<string> federalCircuits = new List<string>();
                List<string> states = new List<string>();

                // Each group is read from tables 1, 2 and 3 in turn, taking column 0 of every row
                // whose selection column matches the filter. The list order therefore follows the
                // on-screen column layout.
                int federalCourtCount = TblFedByCourts1.Select("IsFederalCourtSelected = true").Count();
                for (int i = 0; i < federalCourtCount; i++)
                {
                    federalCourts.Add(TblFedByCourts1.Select("IsFederalCourtSelected = true")[i][0].ToString());
                }
                federalCourtCount = TblFedByCourts2.Select("IsFederalCourtSelected = true").Count();
                for (int i = 0; i < federalCourtCount; i++)
                {
                    federalCourts.Add(TblFedByCourts2.Select("IsFederalCourtSelected = true")[i][0].ToString());
                }
                federalCourtCount = TblFedByCourts3.Select("IsFederalCourtSelected = true").Count();
                for (int i = 0; i < federalCourtCount; i++)
                {
                    federalCourts.Add(TblFedByCourts3.Select("IsFederalCourtSelected = true")[i][0].ToString());
                }

                // Circuit names are gathered the same way into their own list. An empty list means
                // no circuit is checked.
                int federalCircuitsCount = TblFedByCircuits1.Select("IsFederalCircuitSelected = true").Count();
                for (int i = 0; i < federalCircuitsCount; i++)
                {
                    federalCircuits.Add(TblFedByCircuits1.Select("IsFederalCircuitSelected = true")[i][0].ToString());
                }
                federalCircuitsCount = TblFedByCircuits2.Select("IsFederalCircuitSelected = true").Count();
                for (int i = 0; i < federalCircuitsCount; i++)
                {
                    federalCircuits.Add(TblFedByCircuits2.Select("IsFederalCircuitSelected = true")[i][0].ToString());
                }
                federalCircuitsCount = TblFedByCircuits3.Select("IsFederalCircuitSelected = true").Count();
                for (int i = 0; i < federalCircuitsCount; i++)
                {
                    federalCircuits.Add(TblFedByCircuits3.Select("IsFederalCircuitSelected = true")[i][0].ToString());
                }

                // State names are gathered last. All three lists may be empty when nothing is
                // checked, which leads to an empty "jurisdictions" element.
                int stateCourtsCount = TblStateCourts1.Select("IsStateCourtSelected = true").Count();
                for (int i = 0; i < stateCourtsCount; i++)
                {
                    states.Add(TblStateCourts1.Select("IsStateCourtSelected = true")[i][0].ToString());
                }
                stateCourtsCount = TblStateCourts2.Select("IsStateCourtSelected = true").Count();
                for (int i = 0; i < stateCourtsCount; i++)
                {
                    states.Add(TblStateCourts2.Select("IsStateCourtSelected = true")[i][0].ToString());
                }
                stateCourtsCount = TblStateCourts3.Select("IsStateCourtSelected = true").Count();
                for (int i = 0; i < stateCourtsCount; i++)
                {
                    states.Add(TblStateCourts3.Select("IsStateCourtSelected = true")[i][0].ToString());
                }

                // The counts and nodes used below come from OfficeConfigElement, which by now also
                // carries the selected flags merged in at load time.
                XElement configJurisdictionNode = OfficeConfigElement.Element(XName.Get("jurisdictions"));
                tempJurisdictionEle = new XElement(XName.Get("jurisdictions"));
                // This flags will check for the jurisdiction preferences has been selected
                bool isTribalSelected = false;
                bool isFederalSelected = false;
                bool isCircuitSelected = false;
                bool isStatesSelected = false;

                /*Setting All state when all states are selected*/
                if ((states.Count > 0))
                {
                    // A group counts as full when its checked count reaches the number of entries
                    // the config lists for it. Example: with 12 config states, 12 checked sets
                    // isStatesSelected and 11 leaves it false.
                    int allStateCourtsCountInConfig = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All States").Elements(XName.Get("jurisdiction")).Count();
                    if (states.Count >= allStateCourtsCountInConfig)
                    {
                        isStatesSelected = true;
                    }
                }

                if ((federalCircuits.Count > 0))
                {
                    // Circuits are counted two levels down, at the ByCircuit header under any
                    // top-level entry.
                    int allCircuitCourtsCountInConfig = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCircuit").Elements(XName.Get("jurisdiction")).Count();
                    if (federalCircuits.Count >= allCircuitCourtsCountInConfig)
                    {
                        isCircuitSelected = true;
                    }

                }



                if ((federalCourts.Count > 0))
                {

                    // This total includes a Tribal entry whenever the config lists one under
                    // ByCourt.
                    int allFederalCourtsCountInConfig = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "ByCourt").Elements(XName.Get("jurisdiction")).Count();

                    int federalCourtsCountInConfig = allFederalCourtsCountInConfig;
                    // Tribal is judged only when every circuit is checked. If Tribal is checked it
                    // counts toward the total; otherwise the threshold drops by one so the
                    // remaining courts can still fill the group. Example: 10 ByCourt entries and
                    // full circuits, with 9 checked and Tribal left out, gives a threshold of 9,
                    // isFederalSelected true and isTribalSelected false.
                    if (isCircuitSelected)
                    {
                        if (federalCourts.Contains("Tribal"))
                        {
                            isTribalSelected = true;
                        }
                        else
                        {
                            isTribalSelected = false;
                            federalCourtsCountInConfig = allFederalCourtsCountInConfig - 1;
                        }
                    }



                    // When circuits are not full, isTribalSelected stays false and the threshold
                    // stays at the full config count.
                    if (federalCourts.Count >= federalCourtsCountInConfig)
                    {
                        isFederalSelected = true;

                    }
                }

                /*Setting All state when all Jurisdiction are selected*/
                if (isFederalSelected && isCircuitSelected && isStatesSelected && isTribalSelected)
                {
                    // Reached only when courts, circuits, states and Tribal are all checked. The
                    // config "All" node itself is marked selected, so the config tree changes too,
                    // and LINQ to XML adds a clone because that node already has a parent.
                    XElement tempStatesNode = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) != null && a.Attribute(XName.Get("HeaderName")).Value == "All").FirstOrDefault();
                    // If the config has no "All" node, the result stays an empty "jurisdictions"
                    // element.
                    if (tempStatesNode != null)
                    {
                        tempStatesNode.SetAttributeValue("selected", "true");
                        tempJurisdictionEle.Add(tempStatesNode);
                    }
                }
                else
                {

                    /*Setting Federal when any one of selected*/
                    if (isFederalSelected && isCircuitSelected)
                    {

                        // When both federal groups are full, the result is only the Federal shell
                        // with selected="true" and a tribal flag, and no court is listed.
                        // GetMergedJurisdiction reads this shape back through its selected-Federal
                        // branch.
                        if (FederalElement != null)
                        {
                            FederalElement.SetAttributeValue("selected", "true");
                            FederalElement.SetAttributeValue("tribal", isTribalSelected);
                        }
                        tempJurisdictionEle.Add(FederalElement);

                    }
                    else
                    {

                        if (federalCourts.Count > 0 || federalCircuits.Count > 0)
                        {
                            // Passing null removes the selected attribute, so the saved Federal
                            // node no longer claims the whole group.
                            FederalElement.SetAttributeValue("selected", null);

                            // all federal by court element
                            if (federalCourts.Count > 0)
                            {
                                foreach (string jurisdiction in federalCourts)
                                {
                                    // Searches three levels down, under every top-level entry, for
                                    // a non-header node whose title equals the checked name
                                    // exactly, with case counting. The first match in document
                                    // order is used.
                                    XElement tempCourtNode = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) == null && a.Attribute(XName.Get("title")) != null && a.Attribute(XName.Get("title")).Value == jurisdiction).FirstOrDefault();
                                    // The config node is marked selected in place before it is
                                    // added. Because it already has a parent, ByCourtElement
                                    // receives a clone.
                                    tempCourtNode.SetAttributeValue("selected", "true");
                                    ByCourtElement.Add(tempCourtNode);
                                }
                                FederalElement.Add(ByCourtElement);
                            }


                            // all federal by circuits
                            if (federalCircuits.Count > 0)
                            {
                                foreach (string jurisdiction in federalCircuits)
                                {
                                    // Uses the same three-level title lookup as for courts, so a
                                    // circuit is found wherever its title first appears at that
                                    // depth.
                                    XElement tempCircuitNode = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) == null && a.Attribute(XName.Get("title")) != null && a.Attribute(XName.Get("title")).Value == jurisdiction).FirstOrDefault();
                                    tempCircuitNode.SetAttributeValue("selected", "true");
                                    ByCircuitElement.Add(tempCircuitNode);
                                }

                                FederalElement.Add(ByCircuitElement);
                            }
                            // The Federal node is added only when at least one court or circuit is
                            // checked. With none checked, the saved element has no Federal entry
                            // at all.
                            tempJurisdictionEle.Add(FederalElement);
                        }
                    }
                    // Setting all States if jurisdiction Present
                    if (states.Count > 0 && StateElement != null)
                    {
                        // A full state list is saved as just the "All States" shell with
                        // selected="true". Otherwise the attribute is removed and each checked
                        // state is listed with selected="true".
                        if (isStatesSelected)
                        {
                            StateElement.SetAttributeValue("selected", "true");
                        }
                        else
                        {
                            StateElement.SetAttributeValue("selected", null);
                            foreach (string jurisdiction in states)
                            {
                                // States are found two levels down. That depth also reaches the
                                // ByCourt and ByCircuit headers, which the HeaderName filter
                                // excludes.
                                XElement tempStatesNode = configJurisdictionNode.Elements(XName.Get("jurisdiction")).Elements(XName.Get("jurisdiction")).Where(a => a.Attribute(XName.Get("HeaderName")) == null && a.Attribute(XName.Get("title")) != null && a.Attribute(XName.Get("title")).Value == jurisdiction).FirstOrDefault();
                                tempStatesNode.SetAttributeValue("selected", "true");
                                StateElement.Add(tempStatesNode);
                            }
                        }
                        // StateElement is added only when at least one state is checked.
                        tempJurisdictionEle.Add(StateElement);
                    }
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                return null;
            }
            // The result uses the shapes GetMergedJurisdiction reads back: the "All" node,
            // header-level selected flags, or entries listed by title.
            return tempJurisdictionEle;
        }

        #endregion constructor

        #region Save Governing laws

        /// <summary>
        /// Method to save Jurisdiction preferences
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            // With no preferences element there is nothing to write into, so the save reports
            // failure without touching anything.
            if (userPreferences == null)
                return false;
            try
            {
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LN_US))
                {
                    var selectedJurisdiction = SetSelectedCourt();
                    // If SetSelectedCourt returned null, the old "jurisdictions" element is
                    // kept and the save is reported as failed.
                    if (selectedJurisdiction == null)
                        return false;
                    // Remove followed by Add replaces the whole saved "jurisdictions" element;
                    // none of its old content is merged into the new one.
                    if (userPreferences.Element(XName.Get("jurisdictions")) != null)
                        userPreferences.Element(XName.Get("jurisdictions")).Remove();
                    userPreferences.Add(selectedJurisdiction);

                }
                else
                {
                    // Outside LN_US, the singular "jurisdiction" element is swapped for
                    // DefaultJurisdiction only when one already exists. When it is absent, nothing
                    // is added and true is still returned.
                    if (userPreferences.Element(XName.Get("jurisdiction")) != null)
                    { userPreferences.Element(XName.Get("jurisdiction")).Remove(); userPreferences.Add(DefaultJurisdiction); }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception during the build or the replacement is logged and reported as a
                // failed save.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Method to SelectAllFederalJurisdiction check box states
        /// </summary>
        /// <param name="isSelected"></param>
        public void SelectAllFederalJurisdiction(bool isSelected)
        {
            // Writes the selection column of every row in all six federal tables, courts and
            // circuits alike, Tribal included. SetSelectedCourt then sees the whole federal group
            // as either fully checked or empty.
            foreach (DataRow row in TblFedByCircuits1.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblFedByCircuits2.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblFedByCircuits3.Rows)
            {
                row[1] = isSelected;
            }

            foreach (DataRow row in TblFedByCourts1.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblFedByCourts2.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblFedByCourts3.Rows)
            {
                row[1] = isSelected;
            }
        }

        /// <summary>
        /// Method to SelectAllStateJurisdiction Check box states
        /// </summary>
        /// <param name="isSelected"></param>
        public void SelectAllStateJurisdiction(bool isSelected)
        {
            // Writes the selection column of every row in the three state tables only; the federal
            // tables are untouched.
            foreach (DataRow row in TblStateCourts1.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblStateCourts2.Rows)
            {
                row[1] = isSelected;
            }
            foreach (DataRow row in TblStateCourts3.Rows)
            {
                row[1] = isSelected;
            }
        }

        /// <summary>
        /// Method Initialize(Declare and set data to data table) State Courts
        /// </summary>
        private void InitializeStateCourtTables()
        {
            try
            {
                // The columns are added without a type, so they default to string columns, and the
                // flags set by the Populate methods are stored as text.
                TblStateCourts1 = new DataTable();
                TblStateCourts1.Columns.Add("StateCourtName");
                TblStateCourts1.Columns.Add("IsStateCourtSelected");
                // Every one of the nine tables, state or federal, is wired to the same
                // TblFederalCourts_RowChanged handler.
                this.TblStateCourts1.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);


                TblStateCourts2 = new DataTable();
                TblStateCourts2.Columns.Add("StateCourtName");
                TblStateCourts2.Columns.Add("IsStateCourtSelected");
                this.TblStateCourts2.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                TblStateCourts3 = new DataTable();
                TblStateCourts3.Columns.Add("StateCourtName");
                TblStateCourts3.Columns.Add("IsStateCourtSelected");
                this.TblStateCourts3.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method Initialize(Declare and set data to data table)  Federal  Circiits
        /// </summary>
        private void InitializeFederalCircuitTables()
        {
            try
            {
                // Circuit tables use their own column names, which the circuit filter in
                // SetSelectedCourt refers to.
                TblFedByCircuits1 = new DataTable();
                TblFedByCircuits1.Columns.Add("FederalCircuitName");
                TblFedByCircuits1.Columns.Add("IsFederalCircuitSelected");
                this.TblFedByCircuits1.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                TblFedByCircuits2 = new DataTable();
                TblFedByCircuits2.Columns.Add("FederalCircuitName");
                TblFedByCircuits2.Columns.Add("IsFederalCircuitSelected");
                this.TblFedByCircuits2.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                TblFedByCircuits3 = new DataTable();
                TblFedByCircuits3.Columns.Add("FederalCircuitName");
                TblFedByCircuits3.Columns.Add("IsFederalCircuitSelected");
                this.TblFedByCircuits3.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method Initialize(Declare and set data to data table) Federal Courts
        /// </summary>
        private void InitializeFederalCourtTables()
        {
            try
            {
                // Court tables use their own column names, which the court filter in
                // SetSelectedCourt refers to.
                TblFedByCourts1 = new DataTable();
                TblFedByCourts1.Columns.Add("FederalCourtName");
                TblFedByCourts1.Columns.Add("IsFederalCourtSelected");
                this.TblFedByCourts1.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                TblFedByCourts2 = new DataTable();
                TblFedByCourts2.Columns.Add("FederalCourtName");
                TblFedByCourts2.Columns.Add("IsFederalCourtSelected");
                this.TblFedByCourts2.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                TblFedByCourts3 = new DataTable();
                TblFedByCourts3.Columns.Add("FederalCourtName");
                TblFedByCourts3.Columns.Add("IsFederalCourtSelected");
                this.TblFedByCourts3.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to populate Federal By Circuits
        /// </summary>
        private void PopulateFederalCircuitData()
        {
            try
            {
                // The count is taken before InitializeFederalCircuitTables replaces the three
                // tables, so any earlier rows are dropped. With n from GetNoOfRows, the first
                // table gets indices 0 to n-1, the second n to 2n-1, and the third the rest.
                // Example: 10 circuits give n=4 and tables of 4, 4 and 2 rows.
                var noOfRows = GetNoOfRows(FederalByCircuits.Count(), 3);
                InitializeFederalCircuitTables();
                for (int i = 0; i < noOfRows; i++)
                {
                    DataRow row1 = TblFedByCircuits1.NewRow();
                    row1[0] = FederalByCircuits.ElementAt(i).Attribute(XName.Get("title")).Value;
                    // An entry with no selected attribute, or whose value ToBool maps to false, is
                    // shown unchecked.
                    if (FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row1[1] = true;
                    }
                    else
                    {
                        row1[1] = false;
                    }
                    TblFedByCircuits1.Rows.Add(row1);
                }

                // The second table continues from index n, where the first table stopped.
                for (int i = noOfRows; i < noOfRows * 2; i++)
                {
                    DataRow row2 = TblFedByCircuits2.NewRow();
                    row2[0] = FederalByCircuits.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row2[1] = true;
                    }
                    else
                    {
                        row2[1] = false;
                    }
                    TblFedByCircuits2.Rows.Add(row2);
                }

                // The third table takes the remainder up to the real count, which is fewer than n
                // rows when the count is not a multiple of 3.
                for (int i = noOfRows * 2; i < FederalByCircuits.Count(); i++)
                {
                    DataRow row3 = TblFedByCircuits3.NewRow();
                    row3[0] = FederalByCircuits.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCircuits.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row3[1] = true;
                    }
                    else
                    {
                        row3[1] = false;
                    }
                    TblFedByCircuits3.Rows.Add(row3);
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to populate Federal By Courts
        /// </summary>
        private void PopulateFederalCourtData()
        {
            try
            {
                // Courts use the same three-way layout. Example: 7 courts give n=3 and tables of
                // 3, 3 and 1 rows.
                var noOfRows = GetNoOfRows(FederalByCourts.Count(), 3);
                InitializeFederalCourtTables();
                for (int i = 0; i < noOfRows; i++)
                {
                    DataRow row1 = TblFedByCourts1.NewRow();
                    row1[0] = FederalByCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row1[1] = true;
                    }
                    else
                    {
                        row1[1] = false;
                    }
                    TblFedByCourts1.Rows.Add(row1);
                }

                for (int i = noOfRows; i < noOfRows * 2; i++)
                {
                    DataRow row2 = TblFedByCourts2.NewRow();
                    row2[0] = FederalByCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row2[1] = true;
                    }
                    else
                    {
                        row2[1] = false;
                    }
                    TblFedByCourts2.Rows.Add(row2);
                }

                for (int i = noOfRows * 2; i < FederalByCourts.Count(); i++)
                {
                    DataRow row3 = TblFedByCourts3.NewRow();
                    row3[0] = FederalByCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && FederalByCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row3[1] = true;
                    }
                    else
                    {
                        row3[1] = false;
                    }
                    TblFedByCourts3.Rows.Add(row3);
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to populate State court
        /// </summary>
        private void PopulateStateCourtData()
        {
            try
            {
                // States use the same three-way layout. A state count of 0 gives n=0 and three
                // empty tables.
                var noOfRows = GetNoOfRows(StateCourts.Count(), 3);
                InitializeStateCourtTables();
                for (int i = 0; i < noOfRows; i++)
                {
                    DataRow row1 = TblStateCourts1.NewRow();
                    row1[0] = StateCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (StateCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && StateCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row1[1] = true;
                    }
                    else
                    {
                        row1[1] = false;
                    }
                    TblStateCourts1.Rows.Add(row1);
                }

                for (int i = noOfRows; i < noOfRows * 2; i++)
                {
                    DataRow row2 = TblStateCourts2.NewRow();
                    row2[0] = StateCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (StateCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && StateCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row2[1] = true;
                    }
                    else
                    {
                        row2[1] = false;
                    }
                    TblStateCourts2.Rows.Add(row2);
                }
                for (int i = noOfRows * 2; i < StateCourts.Count(); i++)
                {
                    DataRow row3 = TblStateCourts3.NewRow();
                    row3[0] = StateCourts.ElementAt(i).Attribute(XName.Get("title")).Value;
                    if (StateCourts.ElementAt(i).Attribute(XName.Get("selected")) != null && StateCourts.ElementAt(i).Attribute(XName.Get("selected")).Value.ToBool())
                    {
                        row3[1] = true;
                    }
                    else
                    {
                        row3[1] = false;
                    }
                    TblStateCourts3.Rows.Add(row3);
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Attached as the RowChanged handler of all nine tables. Its body takes no action, so
        /// checkbox edits only change the stored row value until SetSelectedCourt reads it on save.
        /// </summary>
        private void TblFederalCourts_RowChanged(object sender, DataRowChangeEventArgs e)
        {
        }

        /// <summary>
        /// Ceiling division for spreading a list over columns. Example: 10 and 3 give 3.33, rounded
        /// up to 4; 9 and 3 give exactly 3; 0 gives 0.
        /// </summary>
        private static int GetNoOfRows(int courtsCount, int noOfColumns)
        {
            // Dividing as doubles keeps the fraction, so Math.Ceiling can round up instead of
            // integer division truncating first.
            double sampleCount = Convert.ToDouble(courtsCount) / Convert.ToDouble(noOfColumns);

            try
            {
                return (int)Math.Ceiling(sampleCount);
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                // The catch returns the same ceiling expression as the try block.
                return (int)Math.Ceiling(sampleCount);
            }


        }

        #endregion Save Governing laws
    }
}
