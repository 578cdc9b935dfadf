/*
 * Routes Word events for one document's application: the constructor takes the Application from
 * the given Document, gets the shared ZalsatiaAPI instance and builds a CitrusHandlers from both.
 * Copy, cut and open events go to it, while undo and redo keep Word's default.
 */
using System;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Microsoft.Office.Interop.Word;

namespace Minerex.ClientFunctionality
{
    public partial class CitrusFeatures
    {
        private Application wdApp;

        public CitrusFeatures(Document doc)
        {
            wdApp = doc.Application;
            _zalsatiaApi = ZalsatiaAPI.Instance;
            handlers = new CitrusHandlers(wdApp, _zalsatiaApi);
        }

        public void HandleCopy(ref Boolean cancelDefault)
        {
            handlers.HandleCopy(ref cancelDefault);
        }

        public void HandleCut(ref Boolean cancelDefault)
        {
            handlers.HandleCut(ref cancelDefault);
        }

        public void HandleDocumentOpen(Document doc)
        {
            handlers.HandleDocumentOpen(doc);
            // Open handling runs the handlers first, then a new VBAMacros built for this document
            // handles the same event.
            IZalsatiaAPI api = ZalsatiaAPI.Instance;
            var vbaMacros = new VBAMacros(doc, api);
            vbaMacros.HandleDocumentOpen(doc);
        }

        public void HandleRedo(ref Boolean cancelDefault)
        {
            cancelDefault = false;
        }

        public void HandleUndo(ref Boolean cancelDefault)
        {
            cancelDefault = false;
        }

        public void AlanTest()
        {
            // Shades the current selection's font, setting both pattern colors to Word's gray 30%.
            var selection = wdApp.Selection;
            selection.Font.Shading.ForegroundPatternColor = WdColor.wdColorGray30;
            selection.Font.Shading.BackgroundPatternColor = WdColor.wdColorGray30;
        }
    }
}
