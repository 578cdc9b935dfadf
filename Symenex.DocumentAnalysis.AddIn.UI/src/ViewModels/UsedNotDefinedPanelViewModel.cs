/*
 * Its Ignore command opens the recategorize dialog for the item, passing the item and the shared
 * data to it.
 */
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    internal class UsedNotDefinedPanelViewModel : BaseViewModel
    {
        private readonly ItemViewModel _item;
        private readonly IData _data;

        public UsedNotDefinedPanelViewModel(ItemViewModel item, IData data)
        {
            _item = item;
            _data = data;

            IgnoreCommand = new DelegateCommand(OnIgnore);
        }

        private void OnIgnore()
        {
            var vm = new UsedNotDefinedRecategorizeViewModel(_item, _data);
            DialogService.Instance.ShowDialog(vm);
        }

        public ICommand IgnoreCommand { get; private set; }
    }
}
