using Microsoft.Office.Core;

namespace Symenex.DocumentAnalysis.AddIn
{
    /// <summary>
    /// What a host add-in that embeds this one (ThisAddIn.GetApi) can ask of it; RibbonXml serves it.
    /// </summary>
    public interface ISymenexApi
    {
        void OpenTile(string tileId);

        void EnableActiveDrafting(bool enable);

        void OnRibbonAction(IRibbonControl control);
    }
}
