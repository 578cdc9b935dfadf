using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.ZALSATIA.Manager.Client;


namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    /// <summary>
    /// We use this class in Advanced Search preferences 
    /// </summary>
    internal class SearchViewModel : WorkSpaceViewModel
    {

        /// <summary>
        /// Holds one entry per top-level content source shown in the search preferences; replaced
        /// as a whole by PrepareSearchList, which raises the change notification.
        /// </summary>
        private Collection<SearchEntities> _searchList;
        public Collection<SearchEntities> SearchList
        {
            get { return _searchList; }
            set
            {
                _searchList = value;
                OnPropertyChanged("SearchList");
            }
        }

        public XElement MergedConfigElement { get; set; }

        public XElement SearchPreferences { get; set; }
        private XElement _searchNode;

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mergedConfigElement"></param>
        public SearchViewModel(XElement mergedConfigElement)
        {
            OfficeConfigElement = mergedConfigElement;
            // The merged config must contain a "preferences" element, or this throws before the
            // default fallback below is reached.
            SearchPreferences = OfficeConfigElement.Element("preferences").Element("search");

            //if xml returns null, set values from DefaultPreferences
            if (SearchPreferences == null)
                SearchPreferences = Preferences.Current.DefaultPreferencesElement.Element("search");

            // Kept separately from OfficeConfigElement because GetSearchList wraps it in a new
            // XDocument and rewrites placeholder attributes in that copy.
            MergedConfigElement = mergedConfigElement;

        }

        #endregion

        /// <summary>
        /// Prepare the all content Search list based on entitlement
        /// </summary>
        public void PrepareSearchList()
        {
            //info: xml data is fetched using the DynamicUIManager and the search list is built from it.
            var xmlContent = new DynamicUIManager().GetSearchCategoryList;
            // An empty or missing category list leaves SearchList unchanged, so ToXml would then
            // run over whatever list was set before, or fail if none was set.
            if (!string.IsNullOrEmpty(xmlContent))
            {
                var data = System.Xml.Linq.XDocument.Parse(xmlContent)
                                 .Descendants("Data");

                // Only the "Data" elements are kept; a template with none leaves SearchList
                // untouched.
                if (data.Count() != 0)
                {
                    var dataXml = new XDocument(new XElement("Template", data));
                    this.SearchList = this.GetSearchList(dataXml, MergedConfigElement);
                }
            }

            return;
        }

        /// <summary>
        /// Return Search list based on entitlement
        /// </summary>
        /// <param name="duiTemplate"></param>
        /// <param name="configDocument"></param>
        /// <returns></returns>
        private Collection<SearchEntities> GetSearchList(XDocument duiTemplate, XElement configDocument)
        {
            // Any exception inside is logged and the entries built so far are returned, so the
            // caller can get a partial or empty list rather than an error.
            var content = new Collection<SearchEntities>();
            try
            {
                var defaultHighLevel = string.Empty;
                var defaultContent = string.Empty;
                if (Preferences.Current.SearchTab != null)
                {
                    defaultHighLevel = Preferences.Current.SearchTab.HighLevelContentType;
                    defaultContent = Preferences.Current.SearchTab.ContentType;
                    // Under NetDocuments the link titles differ from the saved preference names,
                    // so the saved high-level name is mapped to the NetDocuments title before
                    // matching against link titles.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.NetDocuments)
                    {
                        if (string.Equals(defaultHighLevel, "Telbeno Advance®", StringComparison.OrdinalIgnoreCase))
                            defaultHighLevel = "Telbeno®"; // set to Telbeno for Netdocs case
                        if (string.Equals(defaultHighLevel, "Telbeno Practice Advisor®", StringComparison.OrdinalIgnoreCase))
                            defaultHighLevel = ("Practical Guidance"); // set to Practical Guidance for Netdocs case
                    }
                }

                var telbenoHighLevel = string.Empty;
                var telbenoContent = string.Empty;
                var pgHighLevel = string.Empty;
                var pgContent = string.Empty;

                // Defaults take precedence over user preferences here; this node also becomes the
                // template that ToXml copies when saving, so it must be set before ToXml runs.
                _searchNode = (null != Preferences.Current.DefaultPreferencesElement) ? Preferences.Current.DefaultPreferencesElement.Element("search") : Preferences.Current.UserPreferencesElement.Element("search");
                if (null != _searchNode)
                {
                    foreach (var xele in _searchNode.Elements())
                    {
                        if (xele.Attribute("name") != null)
                        {
                            // Both the current and the older Practical Guidance name feed the
                            // Practical Guidance defaults; every other named child is treated as
                            // the Telbeno source, and the last one read wins.
                            if (xele.Attribute("name").Value.Equals("Practical Guidance", StringComparison.OrdinalIgnoreCase) || xele.Attribute("name").Value.Equals("Telbeno Practice Advisor®", StringComparison.OrdinalIgnoreCase))
                            {
                                pgContent = xele.Attribute("value").Value;
                                pgHighLevel = "Practical Guidance";
                            }
                            else
                            {
                                telbenoContent = xele.Attribute("value").Value;
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.NetDocuments)
                                {
                                    telbenoHighLevel = "Telbeno®"; // set to Telbeno for Netdocs case
                                }
                                else
                                {
                                    telbenoHighLevel = xele.Attribute("name").Value;
                                }
                                
                            }
                        }
                    }
                }
                // With the LPA entitlement, an empty saved default falls back to Practical
                // Guidance. Without it, a saved Practical Guidance default is swapped for the
                // Telbeno source and its sub-type, because that source will not be listed.
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                    defaultHighLevel = string.IsNullOrWhiteSpace(defaultHighLevel) ? pgHighLevel : defaultHighLevel;
                else
                {
                    // When no Practical Guidance default was found, pgHighLevel is empty, so an
                    // empty saved default also takes this branch and picks up the Telbeno
                    // defaults.
                    if (defaultHighLevel.Equals(pgHighLevel))
                    {
                        defaultHighLevel = telbenoHighLevel;
                        defaultContent = telbenoContent;
                    }
                    defaultHighLevel = string.IsNullOrWhiteSpace(defaultHighLevel) ? telbenoHighLevel : defaultHighLevel;
                }
                if ((null != duiTemplate))
                {
                    var searchDocument = new XDocument(configDocument);
                    // Pairs each Data block with the config Page whose Id equals its Page
                    // attribute and keeps the first pair; if nothing matches, the pair is null and
                    // the loop below throws into the catch, which leaves the list empty.
                    var pageDataPair = (from data in duiTemplate.Descendants("Data")
                                        from pageItem in searchDocument.Descendants("Page")
                                        select new
                                        {
                                            data = data,
                                            pageItem = pageItem
                                        })
                                        .Where(a => a.pageItem.Attribute("Id").Value == a.data.Attribute("Page").Value)
                                        .Select(a =>
                                        new { a.data, a.pageItem }
                                    ).FirstOrDefault();


                    // Replace every attribute value of the page that matches a datum id (for ex. %MY_FIRM%) with the value of that datum.
                    foreach (var item in (from datum in pageDataPair.data.Descendants("Datum")
                                          from attrib in pageDataPair.pageItem.DescendantsAndSelf().Attributes()
                                          where attrib.Value == datum.Attribute("Id").Value
                                          select new { attrib, datum }))
                    {
                        // Written into the copied document, so the substituted values never reach
                        // MergedConfigElement itself.
                        item.attrib.Value = item.datum.Value;
                    }




                    foreach (var item in pageDataPair.pageItem.Element("Section").Elements())
                    {

                        if (item.Name.LocalName.Equals("Link"))
                        {
                            SearchEntities entity = new SearchEntities();

                            // Practice Guidance
                            if (null != item.Attribute("practiceAdvisorVisibility"))
                            {
                                // Practice Guidance, but not licensed for LPA
                                if (!Preferences.Current.TelbenoUserEntitlement.LPA)  // use invert condition so easier to recognize future LPA entitlements/permissions
                                    continue;
                            }
                            // Work Folders, but not licensed for Work Folders
                            else if (item.Attribute("Title").Value.Equals("Work Folders", StringComparison.OrdinalIgnoreCase) && (!Preferences.Current.TelbenoUserEntitlement.WorkFolders))
                            {
                                // Unlicensed sources are skipped entirely, so they can never be
                                // marked as selected or saved.
                                continue;
                            }

                            entity.Title = item.Attribute("Title").Value;
                            // A case-insensitive title match marks this as the selected source; if
                            // two links share a title, both are marked and ToXml keeps the first.
                            if (entity.Title.Equals(defaultHighLevel, StringComparison.OrdinalIgnoreCase))
                            {
                                entity.ContentSelected = true;
                            }

                            entity.ContentVisibility = Visibility.Collapsed;

                            var subItems = item.Element("Section").Elements();

                            var contentTypes = new ObservableCollection<SearchSubEntities>();
                            foreach (var subItem in subItems)
                            {
                                if (subItem.Name.LocalName.Equals("Link"))
                                {
                                    SearchSubEntities subEntity = new SearchSubEntities();

                                    // has content
                                    if (!string.IsNullOrWhiteSpace(subItem.Attribute("Title").Value))
                                    {

                                        // handle special case where this category name (dui heading) must be replaced with a runtime value generated by Entitlements
                                        var title = subItem.Attribute("Title").Value;
                                        // The firm placeholder is shown only with the LsaFirm
                                        // entitlement and takes the entitled category name, or "My
                                        // Firm" when that name is blank.
                                        if (subItem.Attribute("Title").Value.Equals("%MY_FIRM%"))
                                        {
                                            if (!Preferences.Current.TelbenoUserEntitlement.LsaFirm)
                                                continue;
                                            title = !string.IsNullOrWhiteSpace(Preferences.Current.CategoryName) ? Preferences.Current.CategoryName : "My Firm";
                                        }

                                        subEntity.ContentTitle = title;
                                        // set the specific content type to check
                                        if (title.Equals(defaultContent, StringComparison.OrdinalIgnoreCase) && entity.SelectedContentType == null)
                                        {
                                            entity.SelectedContentType = subEntity;
                                        }

                                        // PG HighLevel Content type with or without sub-content type case
                                        if (entity.Title.Equals("Practical Guidance", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // When this source is not the selected one, or no
                                            // sub-type was saved, the sub-type from the defaults
                                            // is preselected so that switching to this source
                                            // shows a sensible choice.
                                            if ((string.IsNullOrWhiteSpace(defaultContent) || !entity.ContentSelected) && title.Equals(pgContent, StringComparison.OrdinalIgnoreCase))
                                            {
                                                entity.SelectedContentType = subEntity;
                                            }
                                        }

                                        // LA HighLevel Content type with or without sub-content type case or 
                                        else if (entity.Title.Equals("Telbeno®", StringComparison.OrdinalIgnoreCase) || entity.Title.Equals("Telbeno Advance®", StringComparison.OrdinalIgnoreCase))
                                        {
                                            if (string.IsNullOrWhiteSpace(defaultContent) || !entity.ContentSelected)
                                            {
                                                if (title.Equals(telbenoContent, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    entity.SelectedContentType = subEntity;
                                                }
                                            }
                                        }

                                        // Sub-links with a blank title are dropped, and the
                                        // sub-type panel is shown only when at least one remains.
                                        contentTypes.Add(subEntity); // only add content if it exists
                                    }
                                }

                            }

                            if (contentTypes.Count > 0)
                                entity.ContentVisibility = Visibility.Visible;

                            entity.ContentTypes = contentTypes;

                            content.Add(entity);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }

            return content;
        }

        /// <summary>
        /// Saving preferences
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                if (null == userPreferences)
                    return false;

                // If SaveSearch returns null, XElement.Parse throws and the method returns false
                // before the old "search" element is removed.
                var newSearch = XElement.Parse(SaveSearch());

                if (null != userPreferences.Element("search"))
                {
                    userPreferences.Element("search").Remove();
                }

                userPreferences.Add(newSearch);

                return true;
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                return false;
            }
        }


        #region Save setting

        /// <summary>
        /// Returns the XML required to be saved into the preferences file for Advanced Search Tab
        /// </summary>
        /// <returns></returns>
        private string SaveSearch()
        {
            try
            {
                var searchXml = ToXml();
                if (!string.IsNullOrEmpty(searchXml))
                {
                    // Kept in sync so that SearchPreferences reflects what was just saved.
                    SearchPreferences = XElement.Parse(searchXml);
                }
                return searchXml;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        public string ToXml()
        {
            string highLevelContentType = string.Empty;
            string contentType = string.Empty;


            // Only the first selected source counts; with no selection, both attributes are
            // written as empty strings.
            foreach (var entity in this.SearchList)
            {
                if (entity.ContentSelected)
                {
                    highLevelContentType = entity.Title;
                    if (null == entity.SelectedContentType)
                        break;
                    contentType = entity.SelectedContentType.ContentTitle;
                    break;
                }
            }

            // for priortization - PG then TELBENO - Perform reverse mapping to get telbeno/telbeno Advanced

            if (string.Equals(highLevelContentType, "Telbeno®"))
                highLevelContentType = "Telbeno Advance®";

            if (string.Equals(highLevelContentType, "Practical Guidance"))
                highLevelContentType = "Telbeno Practice Advisor®";

            // Copies _searchNode so the saved element keeps its default children; this throws if
            // GetSearchList never set the node or it was null.
            var element = new XElement(_searchNode);
            if (null != element)
            {
                element.SetAttributeValue("highlevelcontenttype", highLevelContentType);
                element.SetAttributeValue("contenttype", !string.IsNullOrWhiteSpace(contentType) ? contentType : string.Empty);
            }

            return element.ToString();
        }

        #endregion


    }
    /// <summary>
    /// One top-level search source together with its sub-types and selection state, bound by the
    /// settings view.
    /// </summary>
    public class SearchEntities
    {
        public string Title { get; set; }

        public ObservableCollection<SearchSubEntities> ContentTypes { get; set; }

        public Visibility ContentVisibility { get; set; }

        public bool ContentSelected { get; set; }

        public SearchSubEntities SelectedContentType { get; set; }
    }

    public class SearchSubEntities
    {
        public string ContentTitle { get; set; }
    }
}
