/*
 * Turns an analysis result, and all its nested results, into a tree of reference view items,
 * keeping the original result on each item as Source.
 */
using System.Linq;
using ApiResult = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Result;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    public class ApiResultToReferenceTreeViewItemMapper : Mapper<ApiResult, ReferenceTreeViewItem>
    {
        public override void Map(ApiResult from, ref ReferenceTreeViewItem to)
        {
            to.Source = from;
            to.Title = from.Title;
            // Two spaces separate the parts, so title "Clause 5" with message "not found" becomes
            // "Clause 5  not found".
            to.Text = $"{from.Title}  {from.Message}";
            // Recurses through the base list overload, so the depth follows the result tree; a
            // null Children list maps to null.
            to.Children = Map(from.Children);
        }
    }
}
