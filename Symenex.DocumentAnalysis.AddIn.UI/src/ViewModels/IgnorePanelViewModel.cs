/*
 * Lets the user ignore a result term. It saves a dictionary setting of type Remove for the item's
 * title under its category group, then reanalyzes the document and logs the category.
 */
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    internal class IgnorePanelViewModel : BaseViewModel
    {
        private readonly ItemViewModel _item;
        private readonly IData _data;
        protected readonly IExtendedLogger Logger;

        public IgnorePanelViewModel(ItemViewModel item, IData data)
        {
            _item = item;
            _data = data;

            Logger = AddinLogger.Instance;

            IgnoreCommand = new DelegateCommand(OnIgnore);
        }

        private void OnIgnore()
        {
            var category = _item.Category.GroupName;
            var resourceType = "Remove";

            var setting = new DictionarySetting()
            {
                Category = category,
                ResourceName = _item.Title,
                ResourceType = resourceType,
            };

            // Saved before Analyze runs, so the new analysis already has the stored term.
            _data.ApiClient.SettingsSaveTerm(setting);
            _data.Analyze(AnalysisInitiatingAction.SettingsChanged);

            //record custom telemetry event
            var dict = new System.Collections.Generic.Dictionary<string, string>
                       {
                           { "Category", category }
                       };
            Logger.RecordEvent("Ignore Item in Category", dict);
        }

        public ICommand IgnoreCommand { get; private set; }
    }
}
