/*
 * A filter with an id, a caption and a count. Accept decides for each item, and UpdateCount
 * recounts from a result list, with CaptionWithCount showing the count.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IFilterBy
    {
        bool IsEnabled { get; set; }
        string FilterId { get; }
        string Caption { get; }
        string CaptionWithCount { get; }
        int Count { get; }
        ICommand SelectCommand { get; }
        bool Accept(IFilterableItem item);
        void UpdateCount(List<IFilterableItem> results);
    }
}
