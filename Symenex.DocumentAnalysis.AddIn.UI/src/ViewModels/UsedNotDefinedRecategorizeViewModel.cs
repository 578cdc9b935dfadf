/*
 * Drives the dialog that re-files a term reported as "used but not defined" into a dictionary
 * category, or ignores it. On confirm, the chosen category is turned into a DictionarySetting and
 * saved through the API client. The document is re-analysed with the SettingsChanged reason, the
 * choice is logged to telemetry and the window asks to close. Category is a plain property without
 * change notification, and its default of None means that confirming without a choice ignores the
 * term.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class UsedNotDefinedRecategorizeViewModel : WindowViewModel
    {
        #region Enums
        public enum Categories
        {
            None = 0,
            Name = 1,
            Company = 2,
            Location = 3,
            Miscellaneous = 4
        }
        #endregion
        #region Fields
        private readonly ItemViewModel _item;
        private readonly IData _data;
        public readonly string ItemName;
        protected readonly IExtendedLogger Logger;
        private Categories _category;
        #endregion

        #region Localized resources
        public string ProductName => Configuration.Product.ToString();
        /// <summary>
        /// Every literal "{0}" in the localized title is replaced with the item title.
        /// </summary>
        public string Title => Resources.RecategorizeTitleText.Replace("{0}", ItemName);
        public string RecognizeStatement => Resources.RecognizeBelowText;
        /// <summary>
        /// A new dictionary is built on every read. Its values are localized display strings, and
        /// OnConfirm also uses them as the saved category names.
        /// </summary>
        public Dictionary<Categories, string> DropdownCategories =>
            new Dictionary<Categories, string> {
                { Categories.None, Resources.IgnoreDropdownText},
                { Categories.Name, Resources.SettingsMenuItemPersonsName},
                { Categories.Company, Resources.SettingsMenuItemCompanyName},
                { Categories.Location, Resources.SettingsMenuItemWorldLocation},
                { Categories.Miscellaneous, Resources.SettingsMenuItemMiscellaneous}
            };
        #endregion

        #region Constructor
        public UsedNotDefinedRecategorizeViewModel(ItemViewModel item, IData data)
        {
            _item = item;
            // The item title is captured once at construction. Later changes to the item's title
            // do not reach the saved setting.
            ItemName = _item.Title;
            _data = data;
            Logger = Loggers.AddinLogger.Instance;

            ConfirmCommand = new DelegateCommand(OnConfirm);
        }
        #endregion

        #region Commands
        public ICommand ConfirmCommand { get; private set; }
        #endregion

        public void OnConfirm()
        {
            string category;
            string resourceType;
            bool isIgnore;
            // A real category saves the term with type "Add" under that category's localized text.
            // None saves it with type "Remove" under the used-not-defined category, which is
            // logged as an ignore.
            if(_category != Categories.None)
            {
                category = DropdownCategories[_category];
                resourceType = "Add";
                isIgnore = false;
            }
            else
            {
                category = Resources.SettingsMenuItemUsedNotDefined;
                resourceType = "Remove";
                isIgnore = true;
            }

            var setting = new DictionarySetting
            {
                Category = category,
                ResourceName = ItemName,
                ResourceType = resourceType,
            };

            // The settings are saved before analysis starts, so that the new analysis sees the
            // changed dictionary term.
            _data.ApiClient.SettingsSaveTerm(setting);
            _data.Analyze(AnalysisInitiatingAction.SettingsChanged);

            var properites = new Dictionary<string, string>
            {
                {"Category", category}
            };
            Logger.RecordEvent(isIgnore ? "Ignore Item in Category" : "Recognize Item in Category", properites);

            RequestClose();
        }

        public string TipText { get; } = Resources.AdjustInSettingsMessage;

        public Categories Category
        {
            get { return _category; }
            set { _category = value; }
        }
    }
}
