/*
 * Two orders for tree dashboard items: Document and Alphabetic.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
  public enum TreeItemSortType
  {
    Document,
    Alphabetic
  }
}
