/*
 * Event payload that wraps one item tree node, kept in a public field set by the constructor.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{

    public class ItemNodeEventArgs : EventArgs
    {
        public ItemNodeViewModel ItemNode;
        public ItemNodeEventArgs(ItemNodeViewModel itemNode)
        {
            ItemNode = itemNode;
        }
    }
}
