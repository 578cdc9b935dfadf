/*
 * Menu entry that opens a nested menu of categories. On first use GetContent builds a
 * SettingsMenuViewModel from the given items, the click callback and the inherited
 * DefaultInputValue, and later calls return the cached Content.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsMenuItemCategoriesViewModel : SettingsMenuItemViewModel
    {
        private readonly Action<SettingsContentViewModel, string> _afterCategoryClickCallback;

        private readonly List<SettingsMenuItemViewModel> _categories;

        public SettingsMenuItemCategoriesViewModel(string name, List<SettingsMenuItemViewModel> categories,
            Action<SettingsContentViewModel, string> afterCategoryClickCallback)
            : base(name)
        {
            _categories = categories;
            _afterCategoryClickCallback = afterCategoryClickCallback;
        }

        public override SettingsContentViewModel GetContent()
        {
            // Created once and cached, so repeated clicks reuse the same submenu and its state.
            if (Content == null)
            {
                Content = new SettingsMenuViewModel(_categories, _afterCategoryClickCallback, DefaultInputValue);
            }
            return Content;
        }
    }
}
